/*
 * Runs a timed tutorial: a Start coroutine shows a sequence of localized hints through the
 * DialogManager, then spawns an enemy bot and keeps its NavMeshAgent. Update polls that agent each
 * frame and, the first time it is disabled, starts EndTutorial, which shows a success hint, stores
 * completion in PlayerPrefs and stops recording and the host.
 */
using UnityEngine;
using System.Collections;
using TanksMP;
using NorthWind;
using UnityEngine.AI;

public class GameTutorial : MonoBehaviour {
    
    public GameObject spawnedBot;
    NavMeshAgent nma;
    bool tutorialEnd;
    
    // Use this for initialization
    IEnumerator Start () {
        DialogManager.GetInstance().gameObject.SetActive(true);
        
        // Hints passed -1 stay up until the next ShowHint replaces them, so each wait sets how
        // long a hint is visible; the bot spawns about 26 seconds after Start.
        yield return new WaitForSeconds(2);
        
        DialogManager.GetInstance().ShowHint(
            "Welcome", SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.Welcome"), -1
        );
        
        yield return new WaitForSeconds(8);
        
        DialogManager.GetInstance().ShowHint(
            "Controls", SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.Controls1"), -1
        );
        
        yield return new WaitForSeconds(8);
        
        DialogManager.GetInstance().ShowHint(
            "Controls", SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.Controls2"), -1
        );
        
        yield return new WaitForSeconds(8);
        
        DialogManager.GetInstance().ShowHint(
            "Contract", SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.Contract"), 5
        );
        
        // Create the target bot
        GameObject.Find("AIManager").GetComponent<AIManager>().SpawnBot("[Bot]Enemy", 1);
        
        // Get a reference of the bot
        spawnedBot = GameObject.Find("AI Player(Clone)");
        nma = spawnedBot.GetComponent<NavMeshAgent>();
    }
    
    void Update() {
        // spawnedBot stays null until Start finishes, so the short-circuit keeps nma from being
        // read early; tutorialEnd makes the end sequence start only once.
        if (spawnedBot != null && nma.enabled == false && tutorialEnd == false) {
            StartCoroutine(EndTutorial());
            tutorialEnd = true;
        }
    }
    
    IEnumerator EndTutorial() {
        DialogManager.GetInstance().ShowHint(
            "Success", SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.Success"), 3
        );
            
        PlayerPrefs.SetInt("tutorial", 1);
        
        yield return new WaitForSeconds(3);
        
        UnityEveryplayManager.StopRecord();
        NetworkManagerCustom.GetInstance().StopHost();
    }
}
