/*
 * Runs the game without a window. Start registers the scenes and builds Login, then Main passes
 * each input line to Execute until input ends or Execute returns false. Execute splits the line
 * into words and looks up objects by name among all loaded objects with
 * Resources.FindObjectsOfTypeAll. Most commands only act on objects that are active in the
 * hierarchy. Find, Path and Show are its helpers for lookup, hierarchy paths and printing the
 * visible state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Does the engine's part: builds the Login scene, then reads commands, one a line, and runs one
// frame after each.
public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        // The loop stops at end of input, where ReadLine gives null, or after quit.
        while ((line = Console.ReadLine()) != null && Execute(line)) { }
    }

    public static void Start()
    {
        Scenes.Register();
        Engine.Load("Login");
        Engine.Frame();
    }

    // false once the command is quit
    public static bool Execute(string line)
    {
        // A quoted word keeps its spaces and loses its quotes, so type L_User_Input "a b" gives
        // the words type, L_User_Input and a b. A pair of quotes with nothing between them gives
        // an empty word.
        List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        if (words.Count == 0) return true;
        // Commands without a second word get an empty name, which matches no object, so they print
        // their not-found message.
        string name = words.Count > 1 ? words[1] : "";
        switch (words[0])
        {
            case "quit":
                return false;
            case "click":
                Find<Button>(name, b => b.onClick.Invoke());
                break;
            case "type":
                Find<InputField>(name, f => f.text = words.Count > 2 ? words[2] : "");
                break;
            case "toggle":
                Find<Toggle>(name, t => t.isOn = !t.isOn);
                break;
            case "send":
                // OrderBy on !activeInHierarchy puts active objects first, because false sorts
                // before true. An active object therefore wins over an inactive one of the same
                // name, but an inactive one can still be reached when it is the only match.
                GameObject target = Resources.FindObjectsOfTypeAll<GameObject>().OrderBy(g => !g.activeInHierarchy).FirstOrDefault(g => g.name == name);
                if (target == null) Console.WriteLine("No object " + name);
                else if (words.Count < 3) Console.WriteLine("send needs a method");
                else target.SendMessage(words[2], words.Count < 4 ? null : int.TryParse(words[3], out int n) ? n : (object)words[3]);
                break;
            case "disable":
                // The component is matched by its exact runtime type name, as in disable Garage
                // tankViewer.
                Behaviour behaviour = Resources.FindObjectsOfTypeAll<Behaviour>().FirstOrDefault(b => b.gameObject.name == name && b.gameObject.activeInHierarchy && b.GetType().Name == (words.Count > 2 ? words[2] : ""));
                if (behaviour == null) Console.WriteLine("No " + (words.Count > 2 ? words[2] : "component") + " on " + name);
                else behaviour.enabled = false;
                break;
            case "key":
                // Enum.TryParse accepts a KeyCode name such as Escape, and also a numeric string.
                if (Enum.TryParse(name, out KeyCode key)) Engine.PressKey(key);
                else Console.WriteLine("No key " + name);
                break;
            case "wait":
                if (!float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { Console.WriteLine("wait needs seconds"); return true; }
                // The frame count is the seconds divided by Time.deltaTime, rounded. With
                // deltaTime 0.02, wait 1 runs 50 frames and wait 0 runs none. The early return
                // skips the extra frame that other commands get.
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Frame();
                return true;
            case "show":
                Show();
                break;
            case "find":
                List<GameObject> found = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.name == name && g.activeInHierarchy).ToList();
                if (found.Count == 0) Console.WriteLine("No active object " + name);
                foreach (GameObject g in found)
                    Console.WriteLine(Path(g.transform) + string.Format(CultureInfo.InvariantCulture, " ({0:0.00}, {1:0.00}, {2:0.00})", g.transform.position.x, g.transform.position.y, g.transform.position.z));
                break;
            default:
                Console.WriteLine("Unknown command " + words[0] + "; commands: click, type, toggle, send, disable, key, wait, show, find, quit");
                // Unknown commands return before Engine.Frame, so they do not advance the game.
                return true;
        }
        // Each recognized command except quit and wait ends with one frame, even when its lookup
        // failed, so listeners and Update calls run before the next line is read.
        Engine.Frame();
        return true;
    }

    /// <summary>
    /// Takes the first component of type T whose object has this name and is active in the
    /// hierarchy; inactive copies, such as prefabs under an inactive parent, are skipped.
    /// </summary>
    static void Find<T>(string name, Action<T> use) where T : Behaviour
    {
        T found = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(b => b.gameObject.name == name && b.gameObject.activeInHierarchy);
        if (found == null) Console.WriteLine("No active " + typeof(T).Name + " " + name);
        else use(found);
    }

    /// <summary>
    /// Builds a path from the root down by recursing to the parent first, e.g.
    /// Canvas/LoginPanel/Login_Button.
    /// </summary>
    static string Path(Transform t) { return t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name; }

    static void Show()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name);
        foreach (Behaviour b in Resources.FindObjectsOfTypeAll<Behaviour>().Where(b => b.gameObject.activeInHierarchy))
        {
            // Only these component kinds print a value; every other Behaviour gives null and is
            // left out. Buttons show up through their Image.
            string value = b switch
            {
                Text t => t.text,
                InputField f => f.text,
                Toggle t => t.isOn.ToString(),
                Scrollbar s => s.size.ToString("0.00", CultureInfo.InvariantCulture),
                Image i => (i.sprite == null ? "no sprite" : i.sprite.name) + " " + i.color,
                _ => null
            };
            if (value != null) Console.WriteLine(b.GetType().Name + " " + Path(b.transform) + ": " + value);
        }
    }
}
