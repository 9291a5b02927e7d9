/*
 * Exercises the match scene: offline play with bots, a second client joining and leaving, and
 * death and respawn. It also covers round-end rewards, the powerup pool and bot targeting. The
 * tests reach the running game through the GameManager and AIManager instances. The Bots list
 * gathers AIPlayer objects and is rebuilt on every read, so each assert sees the bots live at that
 * moment.
 */
using System.Linq;
using NorthWind;
using TanksMP;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class MatchTests : GameTest
{
    static GameManager Game { get { return GameManager.GetInstance(); } }
    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive and non-scene objects, so only bots
    /// active in the hierarchy are kept.
    /// </summary>
    static GameObject[] Bots { get { return Resources.FindObjectsOfTypeAll<AIPlayer>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.gameObject).ToArray(); } }

    [Fact]
    public void PlayOfflineSpawnsPlayerAndBotsAndQuitsToLogin()
    {
        // Offline play is expected to put the local player in team 0 inside that team's spawn box
        // and make the camera follow it. It fills the match with twelve bots, three of them on
        // team 2. The team size labels count only players, so they read 1, 0, 0, 0.
        Run("click Button_playOffline", "wait 2");
        Assert.Equal("Game", Scene);
        Player player = Game.localPlayer;
        Assert.Equal(0, player.teamIndex);
        Assert.True(GameObject.Find("TeamSpawn0").GetComponent<BoxCollider>().bounds.Contains(player.transform.position));
        Assert.Equal(player.transform, GameObject.Find("MainCamera").GetComponent<FollowTarget>().target);
        Assert.Equal(12, Bots.Length);
        Assert.Equal(3, Bots.Count(b => b.GetComponent<AIPlayer>().TeamIndex == 2));
        Assert.Equal(new[] { "1", "0", "0", "0" }, Enumerable.Range(0, 4).Select(i => Text("Canvas/UIGame/TeamSize" + i)));
        // No session-end message is expected when playing offline.
        Assert.DoesNotContain("Session ended!", output.ToString());

        // Both quit paths, through the in-game manager and through the game UI, lead back to
        // login, since nobody is signed in here.
        Run("send ingameManager Quit", "wait 0.2");
        Assert.Equal("Login", Scene);
        Run("click Button_playOffline", "wait 1", "send UIGame Quit", "wait 0.2");
        Assert.Equal("Login", Scene);
    }

    [Fact]
    public void TheSecondPlayerJoinsTheLeastFilledTeam()
    {
        Run("click Button_playOffline", "wait 1");
        // A new NetworkConnection is passed straight to the client-connect callback, and the last
        // Player found is taken as the one it spawned.
        var connection = new UnityEngine.Networking.NetworkConnection();
        NetworkManagerCustom.GetInstance().OnClientConnect(connection);
        Player second = Resources.FindObjectsOfTypeAll<Player>().Last();
        // Team 0 already holds the local player, so the least filled team is 1; the new player
        // also becomes a bot target.
        Assert.Equal(1, second.teamIndex);
        Assert.Equal("1", Text("Canvas/UIGame/TeamSize1"));
        Assert.Contains(second.gameObject, AIManager.GetInstance().targetList);

        // Disconnecting the same connection undoes all three effects and destroys the player
        // object, which Unity's overloaded == then reports as null.
        NetworkManagerCustom.GetInstance().OnServerDisconnect(connection);
        Assert.Equal("0", Text("Canvas/UIGame/TeamSize1"));
        Assert.DoesNotContain(second.gameObject, AIManager.GetInstance().targetList);
        Assert.True(second == null);
    }

    [Fact]
    public void DeathShowsTheKillerCountsDownAndRespawns()
    {
        Run("click Button_playOffline", "wait 1");
        // Without a killer set, DisplayDeath marks the player dead but keeps the death panel
        // hidden.
        Run("send GameManager DisplayDeath");
        Assert.True(Game.isDead);
        Assert.False(GameObject.Find("Canvas").transform.Find("DeathPanel").gameObject.activeSelf);

        // With a team 3 bot as killer, the panel shows its name in team 3's material colour and
        // reads 3 for the spawn delay after 2.5 seconds. After 2.6 more seconds the player is
        // alive again at the team 0 spawn.
        GameObject killer = Bots.First(b => b.GetComponent<AIPlayer>().TeamIndex == 3);
        Game.localPlayer.killedBy = killer;
        Game.localPlayer.transform.position = new Vector3(0, 0, 0);
        Run("send GameManager DisplayDeath", "wait 2.5");
        Assert.Equal(killer.GetComponent<AIPlayer>().Name, Text("Canvas/DeathPanel/DeathText"));
        Assert.Equal(Game.teams[3].material.color, Find("Canvas/DeathPanel/DeathText").GetComponent<UnityEngine.UI.Text>().color);
        Assert.Equal("3", Text("Canvas/DeathPanel/SpawnDelay"));
        Run("wait 2.6");
        Assert.False(Game.isDead);
        Assert.Null(GameObject.Find("DeathPanel"));
        Assert.True(GameObject.Find("TeamSpawn0").GetComponent<BoxCollider>().bounds.Contains(Game.localPlayer.transform.position));

        // Tab turns watching all players on; pressing it again while dead turns it off and clears
        // the dead flag.
        Run("key Tab");
        Assert.True(Game.spectateAll);
        Game.isDead = true;
        Run("key Tab");
        Assert.False(Game.spectateAll);
        Assert.False(Game.isDead);

        // The same message opens and closes the pause panel.
        Run("send ingameManager Toggle");
        Assert.NotNull(GameObject.Find("PausePanel"));
        Run("send ingameManager Toggle");
        Assert.Null(GameObject.Find("PausePanel"));
    }

    [Fact]
    public void RoundEndAwardsGoldAndExperienceWhenSignedIn()
    {
        // Hosting after sign-in carries the account's display name into the match.
        SignUpAndIn();
        Run("send NetworkManager StartHost", "wait 1");
        Assert.Equal("Game", Scene);
        Assert.Equal("Annie", Game.localPlayer.myName);
        // A team 2 win reads Green, and the signed-in player gets 150 gold and 150 experience.
        Run("send GameManager DisplayGameOver 2", "wait 0.3");
        Assert.Equal("Green", Text("Canvas/GameOverPanel/GameOverText"));
        Assert.Equal(150, accountManager.logged_player.player_gold);
        Assert.Equal(150, accountManager.logged_player.m_playerXP);
        Assert.Equal("Great Game!", Text("DialogManager/HintBox/Title/Text"));

        // DoubleXP takes the 150 to 300, which reaches level 2, in line with the 0/300 bar shown
        // at level 1.
        Run("click DoubleXP", "wait 0.3");
        Assert.Equal(300, accountManager.logged_player.m_playerXP);
        Assert.Equal(2, accountManager.logged_player.m_playerLevel);
        Assert.Equal("Thanks!", Text("DialogManager/HintBox/Title/Text"));

        // Logging out of the brainCloud session leaves the next award unsaved, and the info dialog
        // reports it.
        BrainCloudWrapper.GetBC().PlayerStateService.Logout();
        Run("send GameManager DisplayGameOver 1", "wait 0.1");
        Assert.Equal("The experience could not be saved.", Dialog("InfoBox"));
    }

    [Fact]
    public void OfflineRoundEndAsksForNoAward()
    {
        // Without a signed-in player, a team 0 win reads Red, and neither a loading dialog nor the
        // camera mask appears.
        Run("click Button_playOffline", "wait 1", "send GameManager DisplayGameOver 0", "wait 0.3");
        Assert.Equal("Red", Text("Canvas/GameOverPanel/GameOverText"));
        Assert.Null(Dialog("LoadBox"));
        Assert.False(Find("MainCamera/Mask").activeSelf);
    }

    [Fact]
    public void PowerupsRespawnThroughThePool()
    {
        Run("click Button_playOffline", "wait 1");
        // The pooled powerup stores its spawner's network id as its parent id.
        GameObject powerup = GameObject.Find("Powerup(Clone)");
        Assert.NotNull(powerup);
        Assert.Equal(GameObject.Find("PowerupSpawner").GetComponent<UnityEngine.Networking.NetworkIdentity>().netId.Value, powerup.GetComponent<Powerup>().parentId.Value);

        // After SetRespawn and Destroy, the powerup is still hidden at 9 seconds and active again
        // by 10.1. It is the same object the spawner holds.
        Run("send PowerupSpawner SetRespawn", "send PowerupSpawner Destroy", "wait 9");
        Assert.False(powerup.activeSelf);
        Run("wait 1.1");
        Assert.True(powerup.activeSelf);
        Assert.Same(powerup, GameObject.Find("PowerupSpawner").GetComponent<ObjectSpawner>().obj);
    }

    [Fact]
    public void BotsChooseTargetsAndAreRemoved()
    {
        Run("click Button_playOffline", "wait 1");
        AIManager ai = AIManager.GetInstance();
        // A team 0 bot must pick a target from another team and set its NavMeshAgent destination
        // to that target's position.
        GameObject bot = Bots.First(b => b.GetComponent<AIPlayer>().TeamIndex == 0);
        GameObject target = bot.GetComponent<AIPlayer>().target;
        Assert.NotEqual(0, target.GetComponent<AIPlayer>().TeamIndex);
        Assert.Equal(target.transform.position, bot.GetComponent<NavMeshAgent>().destination);

        // Removing a destroyed bot, the local player, an added-then-destroyed object and null is
        // expected to leave AIManager's Player list empty.
        Object.Destroy(Bots[5]);
        ai.RemovePlayer(Game.localPlayer.gameObject);
        Assert.DoesNotContain(Game.localPlayer.gameObject, ai.targetList);
        GameObject gone = new GameObject("gone");
        ai.AddPlayer(gone);
        Object.Destroy(gone);
        ai.RemovePlayer(null);
        Assert.Empty(ai.Player);

        // RpcDestroyAllBots must leave no active bot.
        Run("send AIManager RpcDestroyAllBots");
        Assert.Empty(Bots);
    }
}
