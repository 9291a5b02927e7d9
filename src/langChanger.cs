/*
 * Restores the saved language at start and remembers each new choice. ChangeLang passes the code
 * to the scene's languageManager and stores it under "lang"; an empty pref leaves the language
 * unchanged.
 */
using UnityEngine;

public class langChanger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        print("start");
        if(PlayerPrefs.GetString("lang") != string.Empty) { ChangeLang(PlayerPrefs.GetString("lang")); print("Changed to :" + PlayerPrefs.GetString("lang")); }
    }

    public void ChangeLang(string lang)
    {
        FindObjectOfType<languageManager>().ChangeLanguage(lang);
        PlayerPrefs.SetString("lang", lang);
    }
}
