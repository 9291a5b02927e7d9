/*
 * Each method opens a fixed external web page in the browser through Application.OpenURL.
 */
using UnityEngine;

public class socialManager : MonoBehaviour
{
    // open facebook
    public void OpenFacebook()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio");
    }

    // open youtube
    public void OpenYoutube()
    {
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
    }

    // open google
    public void OpenGoogle()
    {
        Application.OpenURL("https://plus.google.com/b/000000000000000000000/");
    }
}
