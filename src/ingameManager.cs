/*
 * Toggle shows or hides the panel by flipping its active state; Quit stops the host through the
 * NetworkManager singleton.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ingameManager : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public void Toggle()
    {
        Panel.SetActive(!Panel.activeInHierarchy);
    }

    public void Quit()
    {
        NetworkManager.singleton.StopHost();
    }

    public GameObject Panel;
}
