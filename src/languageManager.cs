/*
 * Keeps the current language code and applies it to SmartLocalization again after each level load.
 * Awake starts with "en", and ChangeLanguage switches to a new code and remembers it.
 */
using UnityEngine;
using SmartLocalization;

public class languageManager : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        LanguageManager.Instance.ChangeLanguage("en");
        lang = "en";
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnLevelWasLoaded()
    {
        LanguageManager.Instance.ChangeLanguage(lang);
    }

    public void ChangeLanguage(string nl)
    {
        LanguageManager.Instance.ChangeLanguage(nl);
        this.lang = nl;
    }

    private string lang;
}
