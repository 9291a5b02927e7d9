/*
 * Keeps one persistent set of UI panels (info, loading and hint boxes) and shows one at a time.
 * The first instance to run Start becomes the static DM returned by GetInstance and survives scene
 * loads; later instances destroy themselves. Each Show method hides the other two boxes, activates
 * its own and writes the title and message into its "Title/Text" and "MessageText" children.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace NorthWind{
    
    public class DialogManager: MonoBehaviour {
        
        public static DialogManager DM;
        
        public GameObject InfoBox, LoadBox, HintBox, OneTimeChangeName;
        
        void Start () {
            // DM is set here, in Start, so GetInstance returns null to any caller that runs before
            // this method.
            if (DM != null)
            {
                Destroy(gameObject);
            }
            else
            {
                DM = this;
                DontDestroyOnLoad(this);
            }
        }
        
        public void ShowDialog(string title, string text) {
            LoadBox.SetActive(false);
            HintBox.SetActive(false);
            InfoBox.SetActive(true);
            InfoBox.transform.Find("Title/Text").GetComponent<Text>().text = title;
            InfoBox.transform.FindChild("MessageText").GetComponent<Text>().text = text;
        }
        
        public void Hide() {
            InfoBox.SetActive(false);
            HintBox.SetActive(false);
            LoadBox.SetActive(false);
        }
        
        public void ShowLoad(string title, string text) {
            InfoBox.SetActive(false);
            HintBox.SetActive(false);
            LoadBox.SetActive(true);
            LoadBox.transform.Find("Title/Text").GetComponent<Text>().text = title;
            LoadBox.transform.FindChild("MessageText").GetComponent<Text>().text = text;
        }
        
        public void ShowHint(string title, string text, int autoHide = -1) {
            InfoBox.SetActive(false);
            HintBox.SetActive(true);
            LoadBox.SetActive(false);
            HintBox.transform.Find("Title/Text").GetComponent<Text>().text = title;
            HintBox.transform.FindChild("MessageText").GetComponent<Text>().text = text;

            // -1 keeps the hint until another call hides it; any other value is a delay in
            // seconds, so 5 hides the box five seconds later.
            if (autoHide != -1)
            {
                StartCoroutine(HideHint(autoHide));
            }
        }

        IEnumerator HideHint (int time)
        {
            yield return new WaitForSeconds(time);
            HintBox.SetActive(false);
        }
        
        public static DialogManager GetInstance() {
            return DM;
        }
    }

}
