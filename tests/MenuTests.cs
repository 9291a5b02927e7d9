/*
 * Covers the main menu for an account that the constructor signs up and signs in. It checks tab
 * switching and the garage camera, the one-time menu, and tank and camouflage choice in the
 * garage. It also checks the limits of the settings counters, the social links and the map choice.
 * The last two tests cover quick match hosting and the match list read from matches.txt in the
 * persistent data folder.
 */
using System;
using System.IO;
using System.Linq;
using NorthWind;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts signed in through
    /// SignUpAndIn.
    /// </summary>
    public MenuTests() { SignUpAndIn(); }

    static bool Active(string path) { return Find(path).activeSelf; }

    [Fact]
    public void PanelsAndTheOneTimeMenu()
    {
        // Opening a tab shows only its panel and paints its tab black and the others white. The
        // garage camera renders only while the tank tab is open.
        Run("click TankMenu");
        Assert.Equal(new[] { false, false, true, false }, new[] { "PlayMenu", "JoinMenu", "TankMenu", "SettingsMenu" }.Select(p => Active("Canvas/" + p)));
        Assert.Equal(Color.black, Find("Canvas/Tabs/TankMenu").GetComponent<Image>().color);
        Assert.Equal(Color.white, Find("Canvas/Tabs/PlayMenu").GetComponent<Image>().color);
        Assert.True(Find("Garage/GarageCamera").GetComponent<Camera>().enabled);
        Run("click PlayMenu");
        Assert.False(Find("Garage/GarageCamera").GetComponent<Camera>().enabled);

        // Credits opens inside the one-time menu without the name-change page, and hiding it
        // closes both.
        Run("send menuManager ShowOneTimeMenu Credits");
        Assert.True(Active("Canvas/OneTimeMenu") && Active("Canvas/OneTimeMenu/Credits") && !Active("Canvas/OneTimeMenu/ChangeName"));
        Run("send menuManager HideOneTimeMenu Credits");
        Assert.False(Active("Canvas/OneTimeMenu") || Active("Canvas/OneTimeMenu/Credits"));
    }

    [Fact]
    public void GarageTanksCameraCamouflageAndStats()
    {
        Run("click TankMenu", "wait 0.1");
        tankViewer garage = tankViewer.GetInstance();
        Vector3 camera = garage.CameraModel.position;
        // Stepping back from tank 0 wraps to index 2, the gold tank, whose health bar reads 0.90
        // and fire value 1.5/2; stepping forward wraps back to 0.
        Run("click PreviousTank");
        Assert.Equal(2, garage.currentTank);
        Assert.True(Active("Garage/Garage Tank Gold") && !Active("Garage/Garage Tank Free"));
        Assert.True(Active("Canvas/TankMenu/TankGroup/Item_tank_gold"));
        Assert.Equal("0.90", Find("Canvas/TankMenu/TankGroup/Item_tank_gold/Stats/Health").GetComponent<Scrollbar>().size.ToString("0.00"));
        Assert.Equal("1.5/2", Text("Canvas/TankMenu/TankGroup/Item_tank_gold/Stats/Fire/Value"));
        Run("click NextTank");
        Assert.Equal(0, garage.currentTank);
        Assert.False(Active("Canvas/TankMenu/TankGroup/Item_tank_gold"));
        // The camera moves between tanks but keeps its distance to the garage, compared to three
        // decimal places.
        Assert.NotEqual(camera, garage.CameraModel.position);
        Assert.Equal(Vector3.Distance(camera, garage.transform.position), Vector3.Distance(garage.CameraModel.position, garage.transform.position), 3);

        // Texture 3 is stored on the player. All of the free tank's renderers then share one
        // material, with Camouflage3 as the detail albedo and the detail keyword on.
        Run("send menuManager SetTexture 3", "send Garage ChangeTexture 3");
        Assert.Equal(3, accountManager.logged_player.tank_tex);
        Material[] materials = Find("Garage/Garage Tank Free/TankRenderers").GetComponentsInChildren<Renderer>().Select(r => r.material).Distinct().ToArray();
        Assert.Single(materials);
        Assert.Equal("Camouflage3", materials[0].GetTexture("_DetailAlbedoMap").name);
        Assert.True(materials[0].IsKeywordEnabled("_DETAIL_MULX2"));
    }

    [Fact]
    public void SettingsCountersStayWithinTheirRange()
    {
        Run("click SettingsMenu");
        // Four increases end at 5 and seven decreases end at 0, so the bot counter cannot go below
        // zero.
        for (int i = 0; i < 4; i++) Run("click Increase");
        Assert.Equal("5", Text("Canvas/SettingsMenu/BotsSetting/Counter"));
        for (int i = 0; i < 7; i++) Run("click Decrease");
        Assert.Equal("0", Text("Canvas/SettingsMenu/BotsSetting/Counter"));
    }

    [Fact]
    public void SocialLinksPrintTheirAddresses()
    {
        // Each of the three links is expected to print exactly one Open URL line with an https
        // address.
        Run("send socialManager OpenFacebook", "send socialManager OpenYoutube", "send socialManager OpenGoogle");
        Assert.Equal(3, output.ToString().Split('\n').Count(l => l.StartsWith("Open URL: https://")));
    }

    [Fact]
    public void MapTileSetsTheNextMatchScene()
    {
        // The Training Ground tile sets Tutorial as the online scene and shows the map name.
        Assert.Equal("Training Ground", Text("Canvas/PlayMenu/Map_Training/Text"));
        Assert.Equal("Training Ground", Find("Canvas/PlayMenu/Map_Training").GetComponent<Image>().sprite.name);
        Run("click Map_Training");
        Assert.Equal("Tutorial", NetworkManagerCustom.GetInstance().onlineScene);
        Assert.Equal("Training Ground", Text("Canvas/MapName"));
    }

    [Fact]
    public void QuickMatchHostsANewMatchAndComesBackToMenu()
    {
        // Quick match first shows a loading dialog and then hosts. While the match runs,
        // matches.txt holds one line; quitting returns to the menu and empties the file.
        Run("click Map_Desert", "click Play");
        Assert.Equal("Quick Match", Text("DialogManager/LoadBox/Title/Text"));
        Run("wait 0.5");
        Assert.Equal("Game", Scene);
        Assert.Null(Dialog("LoadBox"));
        Assert.Single(File.ReadAllLines(Path.Combine(Application.persistentDataPath, "matches.txt")));
        Run("send UIGame Quit", "wait 0.2");
        Assert.Equal("Menu", Scene);
        Assert.Empty(File.ReadAllLines(Path.Combine(Application.persistentDataPath, "matches.txt")));
    }

    [Fact]
    public void MatchListShowsRowsThatJoin()
    {
        string matches = Path.Combine(Application.persistentDataPath, "matches.txt");
        // Rows are tab separated as id, name, players, capacity and process id. The row whose
        // process id is int.MaxValue is left out, while the full room is still listed.
        File.WriteAllLines(matches, new[] { "7\tBob's room\t1\t4\t" + Environment.ProcessId, "8\tFull room\t4\t4\t" + Environment.ProcessId, "9\tOld room\t1\t4\t" + int.MaxValue });
        Run("click JoinMenu", "wait 0.2");
        Assert.Equal(new[] { "Bob's room", "Full room" }, Resources.FindObjectsOfTypeAll<Text>().Where(t => t.name == "roomName" && t.gameObject.activeInHierarchy).Select(t => t.text));
        Assert.Equal("4/4", Resources.FindObjectsOfTypeAll<Text>().Last(t => t.name == "roomPlayer").text);
        // The second row sits at -45 on the y axis below the first.
        Assert.Equal(-45, Find("Canvas/JoinMenu/ServerListContent").transform.Find("MatchRow(Clone)").parent.GetComponentsInChildren<RectTransform>().Last(r => r.name == "MatchRow(Clone)").anchoredPosition.y);

        // A file that does not parse still leaves two rows listed.
        File.WriteAllText(matches, "not a match");
        Run("click JoinMenu", "wait 0.2");
        Assert.Equal(2, Resources.FindObjectsOfTypeAll<Text>().Count(t => t.name == "roomName" && t.gameObject.activeInHierarchy));

        File.WriteAllLines(matches, new[] { "7\tBob's room\t1\t4\t" + Environment.ProcessId });
        // Joining match 7 fails, logs the failure and stays in the menu. Play then logs the same
        // failure again, so it appears twice, and no loading dialog is left open.
        Run("click joinButton", "wait 0.3");
        Assert.Contains("Connection to match 7 failed", output.ToString());
        Assert.Equal("Menu", Scene);
        Run("click Play", "wait 0.3");
        Assert.Equal(2, output.ToString().Split("Connection to match 7 failed").Length - 1);
        Assert.Null(Dialog("LoadBox"));
    }
}
