/*
 * Runs each test against its own temporary data folder and catches everything the program writes
 * to the console in output, so tests can check both the printed text and the objects in the scene.
 * The constructor points GAME_DATA_PATH at that folder, resets Engine and starts the program; Run
 * feeds the program its text commands one after another. Dispose puts the console back, resets
 * Engine again and deletes the folder. Parallel runs are turned off because the console writer and
 * Engine are shared by the whole process.
 */
using System;
using System.IO;
using NorthWind;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example on a fresh data folder and drives it with the example's commands.
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string data = Directory.CreateTempSubdirectory("tanks").FullName;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Console.SetOut(output);
        StartProgram();
    }

    // a new start of the program on the same data
    protected void StartProgram()
    {
        Engine.Reset();
        // Gives each start a new logged player, so no signed-in player is carried over from an
        // earlier start.
        accountManager.logged_player = new PlayerData();
        Program.Start();
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Execute(line);
    }

    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    protected static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject root = GameObject.Find(parts[0]);
        // Only the first '/' splits the path: "DialogManager/Box/MessageText" looks up
        // DialogManager among active objects, then walks "Box/MessageText" through children,
        // inactive ones included. A missing root throws; a missing child gives null.
        return parts.Length == 1 ? root : root.transform.Find(parts[1])?.gameObject;
    }

    protected static string Text(string path) { return Find(path).GetComponent<Text>().text; }

    // the message of the dialog box shown, or null
    protected static string Dialog(string box)
    {
        GameObject b = Find("DialogManager/" + box);
        // Only the box's own active flag is checked, not whether its parents are active.
        return b.activeSelf ? b.transform.Find("MessageText").GetComponent<Text>().text : null;
    }

    protected void Register(string email, string password, string name)
    {
        // The same password goes into both the password and the repeat field, so the repeat always
        // matches.
        Run("click OrRegister_Button", "type R_User_Input " + email, "type R_Pass_Input " + password, "type R_Re_Pass_Input " + password,
            "click Register_Button", "wait 0.3", "type NewUsernameInput " + name, "click Button_Set");
    }

    protected void SignIn(string email, string password)
    {
        Run("type L_User_Input " + email, "type L_Pass_Input " + password, "click Login_Button", "wait 0.5");
    }

    protected void SignUpAndIn(string email = "ann@example.com")
    {
        Register(email, "secret", "Annie");
        SignIn(email, "secret");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Directory.Delete(data, true);
    }
}
