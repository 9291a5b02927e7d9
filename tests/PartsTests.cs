/*
 * Collects tests for smaller parts: the tutorial with its timed hints and enemy bot, the Encryptor
 * switch, particle colours keeping their alpha, and the single kept settings objects after leaving
 * a match.
 */
using System.Linq;
using TanksMP;
using UnityEngine;
using Xunit;

public class PartsTests : GameTest
{
    [Fact]
    public void TutorialHintsEnemyAndEnd()
    {
        SignUpAndIn();
        // The tutorial hints change every 8 seconds, and the last one closes about 5 seconds
        // later.
        Run("send menuManager PlayTutorial", "wait 2.1");
        Assert.Equal("Tutorial", Scene);
        Assert.Equal("Welcome to the training ground!", Dialog("HintBox"));
        Run("wait 8");
        Assert.Equal("Move with W, A, S and D.", Dialog("HintBox"));
        Run("wait 8");
        Assert.Equal("Aim with the mouse and fire with the left button.", Dialog("HintBox"));
        Run("wait 8");
        Assert.Equal("Destroy the enemy tank!", Dialog("HintBox"));
        // The tutorial spawns one enemy bot on team 1, named with the bot prefix.
        AIPlayer enemy = GameObject.Find("GameTutorial").GetComponent<GameTutorial>().spawnedBot.GetComponent<AIPlayer>();
        Assert.Equal("[Bot]Enemy", enemy.Name);
        Assert.Equal(1, enemy.TeamIndex);
        Run("wait 5.1");
        Assert.Null(Dialog("HintBox"));

        // Disabling the bot's NavMeshAgent is expected to end the tutorial and store the tutorial
        // flag in PlayerPrefs. About 3 seconds later recording stops and the menu returns without
        // the tutorial button.
        Run("disable \"AI Player(Clone)\" NavMeshAgent", "wait 0.1");
        Assert.Equal("Well done! The tutorial is complete.", Dialog("HintBox"));
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        Run("wait 3.1");
        Assert.Contains("Recording stopped", output.ToString());
        Assert.Equal("Menu", Scene);
        Assert.Null(GameObject.Find("TutorialButton"));
    }

    [Fact]
    public void EncryptorRoundTripAndOff()
    {
        // With encrypt on, the text round-trips through a different cipher. With it off, both
        // calls return their input unchanged, so old cipher text stays as it is.
        Encryptor.GetInstance().encrypt = true;
        string cipher = Encryptor.Encrypt("tank_gold");
        Assert.NotEqual("tank_gold", cipher);
        Assert.Equal("tank_gold", Encryptor.Decrypt(cipher));
        Encryptor.GetInstance().encrypt = false;
        Assert.Equal("tank_gold", Encryptor.Encrypt("tank_gold"));
        Assert.Equal(cipher, Encryptor.Decrypt(cipher));
    }

    [Fact]
    public void ParticleColorKeepsEachAlpha()
    {
        Run("click Button_playOffline", "wait 1");
        ParticleColor colors = GameManager.GetInstance().localPlayer.GetComponent<ParticleColor>();
        // Only the colour is taken from the new value; each particle system keeps its own alpha,
        // here 0.4 and 1.
        colors.SetColor(new Color(1, 0, 0, 1));
        Assert.Equal(new[] { new Color(1, 0, 0, 0.4f), new Color(1, 0, 0, 1) }, colors.particles.Select(p => p.startColor));
    }

    [Fact]
    public void OnlyOneKeptSettingsObject()
    {
        // After playing and quitting, exactly one DontDestroyManager and one gameSettingManager
        // may exist.
        Run("click Button_playOffline", "wait 1", "send ingameManager Quit", "wait 0.2");
        Assert.Equal("Login", Scene);
        Assert.Single(Resources.FindObjectsOfTypeAll<DontDestroyManager>());
        Assert.Single(Resources.FindObjectsOfTypeAll<NorthWind.gameSettingManager>());
    }
}
