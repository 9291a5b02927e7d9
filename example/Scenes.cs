/*
 * Builds the objects of each scene in code and registers a builder for each scene under its name
 * with Engine. Make is the base of every helper: it always adds a RectTransform first, then the
 * listed components, and optionally sets a parent. Label, Button, Box, Tank and Product compose
 * Make into recurring shapes. Scene builders fill the scripts' public fields with the objects they
 * create. Objects meant to stay hidden until a script shows them, and prefab templates, are
 * switched off with Inactive.
 */
using System;
using System.Linq;
using NorthWind;
using TanksMP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

// The scenes, as the engine's editor would hold them: the objects that the scripts look up or are
// handed, with the names they use. Registered in build order: Login 0, Menu 1, Game 2, Tutorial 3.
public static class Scenes
{
    /// <summary>
    /// Game and Tutorial share one builder; the flag decides bots, powerups and the pause menu.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Login", Login);
        Engine.AddScene("Menu", Menu);
        Engine.AddScene("Game", () => Match(false));
        Engine.AddScene("Tutorial", () => Match(true));
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        // Prepend puts RectTransform ahead of the given components, so every object built here has
        // a RectTransform as its transform.
        var go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        // With a null parent the object stays at the scene root.
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    static Text Label(string name, GameObject parent, string text = "", string langKey = null)
    {
        Text label = Make(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        // A localText is added only when a key is given, and it gets that key.
        if (langKey != null) label.gameObject.AddComponent<localText>().langKey = langKey;
        return label;
    }

    static Button Button(string name, GameObject parent, UnityAction onClick = null)
    {
        // Image comes before Button so the button has its graphic; the click listener is optional.
        Button button = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static GameObject Inactive(GameObject go)
    {
        // Returns the same object so it can be nested inside other calls, as in Make(...,
        // Inactive(Make(...))).
        go.SetActive(false);
        return go;
    }

    static GameObject Box(string name, GameObject parent)
    {
        // Dialog boxes start hidden, each with a Title/Text label and a MessageText label under
        // it.
        GameObject box = Inactive(Make(name, parent));
        Label("Text", Make("Title", box));
        Label("MessageText", box);
        return box;
    }

    /// <summary>
    /// Sets the Player stats and gives the four renderer parts materials named from the tank and
    /// the part, e.g. Tank Free TankChassis.
    /// </summary>
    static GameObject Tank(string name, GameObject parent, int health, float speed, float fire)
    {
        GameObject tank = Make(name, parent, typeof(Player));
        Player p = tank.GetComponent<Player>();
        p.health = health;
        p.moveSpeed = speed;
        p.fireRate = fire;
        GameObject renderers = Make("TankRenderers", tank);
        foreach (string part in new[] { "TankChassis", "TankTracksLeft", "TankTracksRight", "TankTurret" })
            Make(part, renderers, typeof(Renderer)).GetComponent<Renderer>().material.name = name + " " + part;
        return tank;
    }

    static GameObject[] Tanks(GameObject parent, string prefix)
    {
        // The order Free, Silver, Gold is the index used everywhere. It is the spawnPrefabs index
        // that OnServerAddPlayer reads from prefabId, the garage model index, and the order of the
        // shop's tank ids. Free's 10, 8 and 0.75 equal Player's field defaults.
        return new[] { Tank(prefix + "Free", parent, 10, 8, 0.75f), Tank(prefix + "Silver", parent, 14, 10, 1f), Tank(prefix + "Gold", parent, 18, 12, 1.5f) };
    }

    static void Login()
    {
        GameObject canvas = Make("Canvas", null);
        GameObject login = Make("LoginPanel", canvas, typeof(Animation));
        Label("LoginTitle", login, "", "Login.Title");
        Make("L_User_Input", login, typeof(InputField));
        Make("L_Pass_Input", login, typeof(InputField));
        Button("Login_Button", login);
        Button("OrRegister_Button", login);
        Button("Button_playOffline", login);
        Make("Toggle_keepMe", login, typeof(Toggle));
        GameObject register = Make("RegisterPanel", canvas, typeof(Animation));
        Make("R_User_Input", register, typeof(InputField));
        Make("R_Pass_Input", register, typeof(InputField));
        Make("R_Re_Pass_Input", register, typeof(InputField));
        Button("Register_Button", register);
        Button("Back_Button", register);

        GameObject dialogs = Make("DialogManager", null, typeof(DialogManager));
        DialogManager dm = dialogs.GetComponent<DialogManager>();
        // Each box is assigned to its DialogManager field and placed under the DialogManager
        // object.
        dm.InfoBox = Box("InfoBox", dialogs);
        // The InfoBox OK button hides the dialogs through DialogManager.Hide.
        Button("Button_OK", dm.InfoBox, dm.Hide);
        dm.LoadBox = Box("LoadBox", dialogs);
        dm.HintBox = Box("HintBox", dialogs);
        dm.OneTimeChangeName = Inactive(Make("OneTimeChangeName", dialogs));
        GameObject select = Make("SelectUserName", dm.OneTimeChangeName);
        Make("NewUsernameInput", select, typeof(InputField));
        Button("Button_Set", select);

        Make("accountManager", null, typeof(accountManager)).GetComponent<accountManager>().m_playerLevelIcons =
            Enumerable.Range(1, 10).Select(i => new Sprite { name = "Rank" + i }).ToArray();

        GameObject network = Make("NetworkManager", null, typeof(NetworkManagerCustom));
        // The prefabs sit under an inactive Prefabs object, so they exist and are active
        // themselves but are not active in the hierarchy. Commands that need active objects ignore
        // them.
        network.GetComponent<NetworkManagerCustom>().spawnPrefabs = Tanks(Inactive(Make("Prefabs", network)), "Tank ").ToList();
        foreach (GameObject tank in network.GetComponent<NetworkManagerCustom>().spawnPrefabs)
        {
            ParticleColor colors = tank.AddComponent<ParticleColor>();
            // Smoke is particles[0] and Sparks particles[1]; only the smoke gets a start colour.
            colors.particles = new[] { Make("Smoke", tank, typeof(ParticleSystem)), Make("Sparks", tank, typeof(ParticleSystem)) }.Select(g => g.GetComponent<ParticleSystem>()).ToArray();
            colors.particles[0].startColor = new Color(0.5f, 0.5f, 0.5f, 0.4f);
        }

        Make("Encryptor", null, typeof(Encryptor));
        // One object carries the settings, language and DontDestroyManager components together.
        Make("Settings", null, typeof(DontDestroyManager), typeof(gameSettingManager), typeof(languageManager), typeof(langChanger));
    }

    static IAPProduct Product(GameObject group, string id, int category, int value, int price)
    {
        // An item has four children: Buy, Sold (hidden), Select (a Toggle) and Selected (hidden).
        GameObject item = Make("Item_" + id, group, typeof(IAPProduct));
        IAPProduct product = item.GetComponent<IAPProduct>();
        product.id = id;
        product.category = category;
        product.value = value;
        product.priceInCoin = price;
        product.buyButton = Button("Buy", item).gameObject;
        product.sold = Inactive(Make("Sold", item));
        product.selectButton = Make("Select", item, typeof(Toggle));
        // The group must already carry a ToggleGroup, so only one item per group can be selected.
        product.selectButton.GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
        product.selected = Inactive(Make("Selected", item));
        return product;
    }

    static Scrollbar Bar(string name, GameObject parent)
    {
        Scrollbar bar = Make(name, parent, typeof(Scrollbar)).GetComponent<Scrollbar>();
        // Each bar gets a Value label under it.
        Label("Value", bar.gameObject);
        return bar;
    }

    static void Menu()
    {
        GameObject canvas = Make("Canvas", null);
        // Empty labels for the player profile, gold and map name.
        foreach (string name in new[] { "PName", "PLevel", "PXP", "PRanking", "Gold_string", "MapName" }) Label(name, canvas);
        Make("AvatarTexture", canvas, typeof(Image));

        // the garage: tankManager and tankViewer start before the shop items
        GameObject tm = Make("tankManager", null, typeof(tankManager));
        tankManager textures = tm.GetComponent<tankManager>();
        // Six camouflage textures, Camouflage1 to Camouflage6.
        textures.camouflag = new Texture { name = "Camouflage1" };
        textures.camouflag2 = new Texture { name = "Camouflage2" };
        textures.camouflag3 = new Texture { name = "Camouflage3" };
        textures.camouflag4 = new Texture { name = "Camouflage4" };
        textures.camouflag5 = new Texture { name = "Camouflage5" };
        textures.camouflag6 = new Texture { name = "Camouflage6" };
        GameObject garage = Make("Garage", null, typeof(tankViewer));
        tankViewer tv = garage.GetComponent<tankViewer>();
        // The garage camera stands 2 up and 6 back from the origin.
        tv.CameraModel = Make("GarageCamera", garage, typeof(Camera)).transform;
        tv.CameraModel.position = new Vector3(0, 2, -6);
        tv.tankModels = Tanks(garage, "Garage Tank ");
        tv.tankModels[1].SetActive(false);
        // Only the Free model starts visible.
        tv.tankModels[2].SetActive(false);

        GameObject mmObject = Make("menuManager", null, typeof(menuManager));
        menuManager mm = mmObject.GetComponent<menuManager>();
        GameObject tabs = Make("Tabs", canvas);
        string[] panels = { "PlayMenu", "JoinMenu", "TankMenu", "SettingsMenu" };
        // Each tab button passes its own panel name to SwitchToPanel. The buttons and menus arrays
        // share the same panel order.
        mm.buttons = panels.Select(p => Button(p, tabs, () => mm.SwitchToPanel(p))).ToArray();
        mm.menus = panels.Select(p => Make(p, canvas)).ToArray();
        // Only PlayMenu, index 0, starts active.
        for (int i = 1; i < panels.Length; i++) mm.menus[i].SetActive(false);

        GameObject play = mm.menus[0];
        Label("PlayLabel", play, "", "Menu.Play");
        Button("Play", play, mm.Play);
        Button("TutorialButton", play, mm.PlayTutorial);
        Button("Logout", play, mm.Logout);
        // Each map has its UI name and a scene name that matches a name registered in Register,
        // Game or Tutorial.
        foreach (var map in new[] { ("Map_Desert", "Desert", "Game"), ("Map_Training", "Training Ground", "Tutorial") })
        {
            GameObject tile = Make(map.Item1, play, typeof(Image), typeof(Button), typeof(mapSelect));
            mapSelect ms = tile.GetComponent<mapSelect>();
            ms.MapNameUI = map.Item2;
            ms.MapNameSystem = map.Item3;
            ms.MapTexture = new Sprite { name = map.Item2 };
            Label("Text", tile);
        }

        mm.ServerListContent = Make("ServerListContent", mm.menus[1]);
        // The match row is a template under an inactive Prefabs child of menuManager, sized 300 by
        // 40.
        GameObject row = Make("MatchRow", Inactive(Make("Prefabs", mmObject)));
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        Label("roomName", row);
        Label("roomPlayer", row);
        Button("joinButton", row);
        mm.joinGamePrefab = row;

        GameObject shop = mm.menus[2];
        // The IAP manager sits on TankMenu, so its GetComponentsInChildren call finds every tank
        // and texture product built below.
        shop.AddComponent<UnityIAPManager>();
        Button("NextTank", shop, tv.NextTank);
        Button("PreviousTank", shop, tv.PreviousTank);
        GameObject tankGroup = Make("TankGroup", shop, typeof(ToggleGroup));
        string[] tankIds = { "tank_free", "tank_silv", "tank_gold" };
        // Tank items are category 0 with value 0 to 2. Prices are 0, 80 and 500, in the same order
        // as the ids.
        int[] tankPrices = { 0, 80, 500 };
        tv.uiObject = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            IAPProduct item = Product(tankGroup, tankIds[i], 0, i, tankPrices[i]);
            tankStats stats = Make("Stats", item.gameObject, typeof(tankStats)).GetComponent<tankStats>();
            // Item i is linked to garage model i and stored as the viewer's uiObject i.
            stats.tankModel = tv.tankModels[i];
            stats.healthbar = Bar("Health", stats.gameObject);
            stats.speedbar = Bar("Speed", stats.gameObject);
            stats.firebar = Bar("Fire", stats.gameObject);
            tv.uiObject[i] = item.gameObject;
        }
        GameObject texGroup = Make("TexGroup", shop, typeof(ToggleGroup));
        // Seven texture items, tex_0 to tex_6, category 1, value i. tex_0 is free and the others
        // cost 30.
        for (int i = 0; i < 7; i++) Product(texGroup, "tex_" + i, 1, i, i == 0 ? 0 : 30);
        IAPProductRestore restore = Make("Restore", shop, typeof(IAPProductRestore)).GetComponent<IAPProductRestore>();
        // Restore has no Button of its own from Make, so one is added here and wired to Restore.
        restore.gameObject.AddComponent<Button>().onClick.AddListener(restore.Restore);

        foreach (var setting in new[] { ("BotsSetting", "3", 5), ("ScoreSetting", "30", 50), ("RespawnSetting", "5", 10) })
        {
            // Bots start at 3 with a maximum of 5, Score at 30 with 50, and Respawn at 5 with 10.
            menuSetting ms = Make(setting.Item1, mm.menus[3], typeof(menuSetting)).GetComponent<menuSetting>();
            ms.counter = Label("Counter", ms.gameObject, setting.Item2);
            ms.increaseButton = Button("Increase", ms.gameObject);
            ms.decreaseButton = Button("Decrease", ms.gameObject);
            ms.maxVal = setting.Item3;
        }

        mm.oneTimeMenu = Inactive(Make("OneTimeMenu", canvas));
        // ChangeName is index 0 and Credits index 1, both hidden.
        mm.oneTimeMenuC = new[] { Inactive(Make("ChangeName", mm.oneTimeMenu)), Inactive(Make("Credits", mm.oneTimeMenu)) };

        mm.BuyMenu = Inactive(Make("BuyMenu", canvas));
        // The two buy buttons each get a Text child.
        Label("Text", Button("Button_buyCoins", mm.BuyMenu).gameObject);
        Label("Text", Button("Button_buyCash", mm.BuyMenu).gameObject);
        Button("Button_cancel", mm.BuyMenu, mm.CancelBuy);

        Make("socialManager", null, typeof(socialManager));
    }

    static void Match(bool tutorial)
    {
        GameObject prefabs = Inactive(Make("Prefabs", null));
        // The bot template needs a NavMeshAgent, which AIPlayer sets destinations on.
        GameObject bot = Make("AI Player", prefabs, typeof(AIPlayer), typeof(NavMeshAgent));

        GameObject canvas = Make("Canvas", null);
        UIGame ui = Make("UIGame", canvas, typeof(UIGame)).GetComponent<UIGame>();
        // Four labels in each array; the index is the team index that UIGame's change callbacks
        // use.
        ui.teamSize = Enumerable.Range(0, 4).Select(i => Label("TeamSize" + i, ui.gameObject)).ToArray();
        ui.teamScore = Enumerable.Range(0, 4).Select(i => Label("TeamScore" + i, ui.gameObject)).ToArray();
        ui.deathPanel = Inactive(Make("DeathPanel", canvas));
        ui.deathText = Label("DeathText", ui.deathPanel);
        ui.spawnDelayText = Label("SpawnDelay", ui.deathPanel);
        ui.gameOverMenu = Inactive(Make("GameOverPanel", canvas));
        ui.gameOverText = Label("GameOverText", ui.gameOverMenu);
        Button("Quit", ui.gameOverMenu, ui.Quit);

        GameManager gm = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        gm.ui = ui;
        string[] names = { "Red", "Blue", "Green", "Yellow" };
        Color[] colors = { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0) };
        gm.teams = new Team[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject spawn = Make("TeamSpawn" + i, null, typeof(BoxCollider));
            // Spawns sit at the four corners: team 0 at (-40, 0, -40), 1 at (40, 0, -40), 2 at
            // (-40, 0, 40) and 3 at (40, 0, 40). Each spawn area is 10 by 10.
            spawn.transform.position = new Vector3(i % 2 == 0 ? -40 : 40, 0, i < 2 ? -40 : 40);
            spawn.GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            // The team colour is what UIGame later uses to colour the death and game-over texts.
            gm.teams[i] = new Team { name = names[i], material = new Material { name = names[i], color = colors[i] }, spawn = spawn.transform };
        }
        // DoubleXP is on the game-over panel, so it only shows with that panel.
        Button("DoubleXP", ui.gameOverMenu, gm.DoubleXP);

        AIManager ai = Make("AIManager", null, typeof(AIManager)).GetComponent<AIManager>();
        ai.BotPrefab = bot;
        ai.autoSpawnBots = !tutorial;
        for (int i = 0; i < 4; i++)
            if (!tutorial || i == 1) Make("BotSpawn" + i, null).transform.position = new Vector3(i % 2 == 0 ? -30 : 30, 0, i < 2 ? -30 : 30);

        GameObject camera = Make("MainCamera", null, typeof(Camera), typeof(FollowTarget));
        // Player.OnStartLocalPlayer finds this FollowTarget and sets its target, so the camera
        // then stays 20 up and 10 behind the local tank.
        camera.GetComponent<FollowTarget>().offset = new Vector3(0, 20, -10);
        camera.GetComponent<FollowTarget>().mask = Make("Mask", camera, typeof(Image));

        if (tutorial)
        {
            // The tutorial returns here, so it has no powerup spawner and no pause menu.
            Make("GameTutorial", null, typeof(GameTutorial));
            return;
        }

        ObjectSpawner spawner = Make("PowerupSpawner", null, typeof(ObjectSpawner)).GetComponent<ObjectSpawner>();
        // The powerup template is placed under the same inactive Prefabs object as the bot, and
        // spawns again 10 seconds after it is gone.
        spawner.prefab = Make("Powerup", prefabs, typeof(Powerup));
        spawner.respawn = true;
        spawner.respawnTime = 10;

        ingameManager pause = Make("ingameManager", null, typeof(ingameManager)).GetComponent<ingameManager>();
        pause.Panel = Inactive(Make("PausePanel", canvas));
        // Resume and Leave call the pause manager's Toggle and Quit.
        Button("Resume", pause.Panel, pause.Toggle);
        Button("Leave", pause.Panel, pause.Quit);
    }
}
