/*
 * Sets up a map button at start: it shows the map sprite and display name. A click hands the scene
 * name and display name to menuManager.SetScene, which makes that scene the host's onlineScene.
 */
using UnityEngine;
using UnityEngine.UI;

public class mapSelect : MonoBehaviour
{
    public string MapNameUI;
    public string MapNameSystem;
    public Sprite MapTexture;

    // Use this for initialization
    void Start()
    {
        print("Setup");
        transform.GetComponent<UnityEngine.UI.Image>().sprite = MapTexture;
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            menuManager.GetInstance().SetScene(MapNameSystem, MapNameUI);
        });

        transform.FindChild("Text").GetComponent<Text>().text = MapNameUI;
    }
}
