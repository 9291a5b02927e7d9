using UnityEngine;
using SmartLocalization;

public class localText : MonoBehaviour
{
    public string langKey;

    // Use this for initialization
    void Start()
    {
        // Change text if local change
        // Subscribing keeps the label current when the language changes; OnDestroy unsubscribes so
        // the manager does not call a destroyed label.
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;

        this.GetComponent<UnityEngine.UI.Text>().text = LanguageManager.Instance.GetTextValue(langKey);
    }

    void OnDestroy()
    {
        // The check avoids creating a new LanguageManager instance while the app is shutting down.
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    void OnEnable()
    {
        // Refreshes on enable, since a language change while disabled may not have updated this
        // label.
        this.GetComponent<UnityEngine.UI.Text>().text = LanguageManager.Instance.GetTextValue(langKey);
    }

    void OnChangeLanguage(LanguageManager tlm)
    {
        this.GetComponent<UnityEngine.UI.Text>().text = tlm.GetTextValue(langKey);
    }


}
