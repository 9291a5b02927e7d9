using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.UI;
using TanksMP;
using NorthWind;

/* Hier kann das Spiel gestartet und beendet werden. Außerdem können die Menüs geöffnet und geschlossen werden.
 * Weiterhin wird der Login verwaltet (Logout).
 */
public partial class menuManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        mm = this;
        Setup();

        // Matchmaking must be started before ListMatches or StartMatch can use
        // NetworkManager.matchMaker.
        NetworkManager.singleton.StartMatchMaker();

        NetworkManagerCustom.GetInstance().onlineScene = "Game";
        // Leaving a match returns to the menu, not the login screen.
        NetworkManagerCustom.GetInstance().offlineScene = "Menu";
    }

    public static menuManager GetInstance()
    {
        return mm;
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Setup UI Menu
    void Setup()
    {
        playerName = GameObject.Find("PName").GetComponent<Text>();
        playerLevel = GameObject.Find("PLevel").GetComponent<Text>();
        playerXP = GameObject.Find("PXP").GetComponent<Text>();
        
        playerTitle = GameObject.Find("PRanking").GetComponent<Text>();
        playerTitleIcon = GameObject.Find("AvatarTexture").GetComponent<Image>();

        GoldString = GameObject.Find("Gold_string").GetComponent<Text>();
        
        playerName.text = "Name: " + NorthWind.accountManager.logged_player.player_name;
        playerLevel.text = "Level: " + NorthWind.accountManager.logged_player.m_playerLevel;

        // max exp
        string maxExp;
        // At or beyond the last level there is no next threshold, so the last entry is shown.
        // Example: 10 levels, level 10 uses index 9.
        if(NorthWind.accountManager.logged_player.m_playerLevel >= NorthWind.accountManager.logged_player.m_playerLevelExp.Length)
            maxExp = NorthWind.accountManager.logged_player.m_playerLevelExp[NorthWind.accountManager.logged_player.m_playerLevel - 1];
        else
            maxExp = NorthWind.accountManager.logged_player.m_playerLevelExp[NorthWind.accountManager.logged_player.m_playerLevel];


        playerXP.text = "Experience: " + NorthWind.accountManager.logged_player.m_playerXP + "/" + maxExp;

        // Level Title
        playerTitle.text = "Rank: " + NorthWind.accountManager.logged_player.m_playerLevelTitles[NorthWind.accountManager.logged_player.m_playerLevel - 1];

        // Level Icon
        playerTitleIcon.sprite = accountManager.GetInstance().m_playerLevelIcons[NorthWind.accountManager.logged_player.m_playerLevel - 1];

        // tutorial
        if (PlayerPrefs.GetInt("tutorial") == 1) { GameObject.Find("TutorialButton").SetActive(false); }

        UpdateGold(accountManager.logged_player.player_gold);
    }

    public void SetTexture(int id)
    {
        tankManager.GetInstance().SelectTex(id);
    }

    // listed all available servers ( match maker )
    private void ListServer(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
    {
        // A failed request leaves the old list as it was.
        if (!success) return;

        // setup height of each server object
        float height = 0;

        // clear server list
        if (matchList != null)
        {
            // Each row takes its height plus 5 px spacing; rows are stacked downward. Example: 40
            // px rows place the third at -90 and make the content 135 px tall.
            float scrollHeight = 0f;

            foreach (GameObject g in serverList)
                Destroy(g.gameObject);
            serverList.Clear();

            foreach (MatchInfoSnapshot match in matchList)
            {
                GameObject g = Instantiate(joinGamePrefab);
                g.transform.SetParent(ServerListContent.transform, false);

                // setup scroll height
                scrollHeight = g.GetComponent<RectTransform>().rect.height + 5f;

                // server list object position
                g.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, height * -scrollHeight);
                height++;

                // setup server list object
                g.transform.FindChild("roomName").GetComponent<Text>().text = match.name;
                g.transform.FindChild("roomPlayer").GetComponent<Text>().text = match.currentSize + "/" + match.maxSize;
                // Each row gets its own match in the closure, so each button joins its own room.
                g.transform.FindChild("joinButton").GetComponent<Button>().onClick.AddListener(() => { JoinMatchRoom(match.networkId); });
                // add to server list
                serverList.Add(g);
            }

            // set scroll height
            ServerListContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height * scrollHeight);
        }
    }

    // join the match of a server list row; the client starts once the matchmaker lets it in
    void JoinMatchRoom(UnityEngine.Networking.Types.NetworkID networkId)
    {
        NetworkManager.singleton.matchMaker.JoinMatch(networkId, string.Empty, string.Empty, string.Empty, 0, 0, NetworkManager.singleton.OnMatchJoined);
    }

    // change menu (panel)
    public void SwitchToPanel(string name)
    {
        // disable all panels
        foreach (GameObject g in menus)
            g.SetActive(false);

        // reset button colors
        foreach (Button b in buttons)
            b.GetComponent<Image>().color = Color.white;

        // switch to asked panel
        FindMenu(name).SetActive(true);
        // The active tab is marked black and the rest reset to white; the panel and button must
        // share a name.
        FindButton(name).GetComponent<Image>().color = Color.black;

        // auto-request matches
        if(name == "JoinMenu")
        {
            // Asks for page 0 with up to 20 matches, no name filter, including private ones;
            // results arrive later in ListServer.
            NetworkManager.singleton.matchMaker.ListMatches(0, 20, string.Empty, false, 0, 0, ListServer);
        }

        if (name == "TankMenu")
        {
            // The tank preview runs only while the tank menu is open.
            NorthWind.tankViewer.GetInstance().isEnabled = true;
        }
        else
        {
            NorthWind.tankViewer.GetInstance().isEnabled = false;
        }

    }

    // show one time setting menu
    public void ShowOneTimeMenu(string panel)
    {
        oneTimeMenu.SetActive(true);

        // Only children whose name matches the panel change; the others keep their state.
        foreach(GameObject g in oneTimeMenuC)
        {
            if(g.name == panel)
            {
                g.SetActive(true);
            }
        }
    }


    // hide one time setting menu
    public void HideOneTimeMenu(string panel)
    {
        foreach (GameObject g in oneTimeMenuC)
        {
            if (g.name == panel)
            {
                g.SetActive(false);
            }
        }

        oneTimeMenu.SetActive(false);
    }

    // find button by name
    Button FindButton(string name)
    {
        foreach (Button b in buttons)
        {
            if (b.gameObject.name == name) return b;
        }
        return null;
    }

    // find menu by name ( panel )
    GameObject FindMenu(string name)
    {
        foreach (GameObject g in menus)
        {
            if (g.gameObject.name == name) return g;
        }
        return null;
    }

    // change/setup username
    public void ChangeUsername()
    {

    }

    // start player-binded match
    public void Play()
    {
        // open load-Dialog
        DialogManager.GetInstance().ShowLoad("Quick Match", "Suche ein Raum für dich..");
        NetworkManagerCustom.StartMatch();

    }

    // log out of brainCloud
    public void Logout()
    {
        accountManager.GetInstance().Logout();
    }


    public void SetScene(string name, string uiname)
    {
        NetworkManagerCustom.GetInstance().onlineScene = name;
        // Needs an object named "MapName" in the active scene.
        GameObject.Find("MapName").GetComponent<Text>().text = uiname;
    }

    public void PlayTutorial()
    {
        // Changes the online scene; a later Play without picking a map would load the tutorial
        // again.
        NetworkManagerCustom.GetInstance().onlineScene = "Tutorial";
        NetworkManager.singleton.StartHost();
    }

    public void CancelBuy()
    {
        BuyMenu.SetActive(false);
    }

    public void UpdateGold(int val)
    {
        GoldString.text = val.ToString();
    }

    public GameObject BuyMenu;

    // zuständig für die zwischenmenüs
    public Button[] buttons;
    public GameObject[] menus;

    public GameObject oneTimeMenu;
    public GameObject[] oneTimeMenuC;

    // for join a match
    public GameObject joinGamePrefab;
    public GameObject ServerListContent;

    // player data
    UnityEngine.UI.Text playerName;
    UnityEngine.UI.Text playerLevel;
    UnityEngine.UI.Text playerXP;

    UnityEngine.UI.Text playerTitle;
    UnityEngine.UI.Image playerTitleIcon;

    Text GoldString;

    static menuManager mm;

    // list of available servers
    List<GameObject> serverList = new List<GameObject>();
}
