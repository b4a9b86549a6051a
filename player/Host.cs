// The host's commands: what a player does to the running game, one command a line.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    /// <summary>
    /// One frame at 60 frames a second: a tap spends one such frame pressed and one released, and
    /// Settle spends two.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>Registers the scenes and prefabs, sets the phone's screen and loads TITLE.</summary>
    public static void Boot()
    {
        // The scene builders must be registered before LoadScene so that TITLE can be built;
        // Settle then runs two frames, so the first command meets a started title screen.
        Scenes.Register();
        Screen.width = 720;
        Screen.height = 1280;
        SceneManager.LoadScene("TITLE");
        Settle();
    }

    /// <summary>Two frames: a scene that the command loads is built, then started.</summary>
    static void Settle() => Engine.Run(2 * FrameTime);

    /// <summary>A scene object by name, an active one first.</summary>
    public static GameObject Find(string name) =>
        GameObject.Find(name) ?? Engine.SceneObjects.FirstOrDefault(g => g.name == name);

    /// <summary>Runs one command; false when the run ends.</summary>
    public static bool Exec(string line, TextWriter output)
    {
        // A quoted run becomes one word without its quotes, and anything else splits on
        // whitespace: send "Game Manager" gameOver gives send, Game Manager and gameOver. An empty
        // pair of quotes gives an empty word.
        string[] words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        // A blank or all-space line does nothing and keeps the run going.
        if (words.Length == 0) return true;
        // With no argument, arg is empty, so wait, tap and key then throw when they parse it.
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(arg));
                break;
            case "tap":
                // The touch is held for one frame and released, with one more frame so the release
                // is seen; tap needs both x and y, or words[2] is out of range.
                Input.SetTouch(float.Parse(arg), float.Parse(words[2]), true);
                Engine.Frame(FrameTime);
                Input.SetTouch(float.Parse(arg), float.Parse(words[2]), false);
                Engine.Frame(FrameTime);
                break;
            case "key":
                // The argument must be a KeyCode member name; Enum.Parse<T> without an ignoreCase
                // flag matches case exactly.
                Input.PressKey(Enum.Parse<KeyCode>(arg));
                Settle();
                break;
            case "send":
                GameObject target = Find(arg);
                // A missing object and a missing message name give the same reply.
                if (target == null || words.Length < 3)
                {
                    output.WriteLine("no object " + arg);
                    break;
                }
                // These two message names are refused here, so a command cannot stand in for the
                // store's answer.
                if (words[2] == "puchaseComplete" || words[2] == "puchaseCallBack")
                {
                    output.WriteLine("only the store sends " + words[2]);
                    break;
                }
                // A fourth word is passed as the scene object of that name if there is one, else
                // as the plain string; with only three words the message carries null.
                target.SendMessage(words[2], words.Length > 3 ? (object)Find(words[3]) ?? words[3] : null);
                Settle();
                break;
            case "background":
                // Pausing and resuming at once acts as a trip to the background and back, before
                // any frame runs.
                Engine.ApplicationPause(true);
                Engine.ApplicationPause(false);
                Settle();
                break;
            case "scene":
                SceneManager.LoadScene(arg);
                Settle();
                break;
            case "peer":
                GooglePlayRTM room = SA.Common.Pattern.Singleton<GooglePlayRTM>.Instance;
                if (arg == "join") room.PeerJoin();
                else if (arg == "leave") room.PeerLeave();
                else room.PeerSend(line.Substring(line.IndexOf("peer", StringComparison.Ordinal) + 4).Trim());
                Settle();
                break;
            case "show":
                Show(output);
                break;
            case "prefs":
                foreach (string pref in PlayerPrefs.Dump()) output.WriteLine(pref);
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        // A command that was handled still ends the run if the game set Engine.quit during its
        // frames.
        return !Engine.quit;
    }

    /// <summary>The screen as text: the scene, the active labels, the brick grid, coins and items.</summary>
    static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Engine.sceneName);
        // Labels under a brick are left out, because the grid below shows bricks; each label
        // prints as parent/name: text, with line breaks shown as " / ".
        foreach (var label in Engine.SceneObjects.Where(g => g.activeInHierarchy && g.transform.parent?.GetComponent<BRICK>() == null)
                     .Select(g => g.GetComponent<UILabel>()).Where(l => l != null && l.enabled && l.text != ""))
            output.WriteLine("  " + label.transform.parent.name + "/" + label.name + ": " + label.text.Replace("\n", " / "));
        // The grid is printed only while a mode manager is set, one row per y. A cell prints
        // type*1000+hp padded to six, so type 2 with hp 15 shows "  2015", and an empty cell shows
        // a dot.
        if (BallScript.mode())
            for (int y = 0; y < Vars.bricksArr.GetLength(1); y++)
                output.WriteLine("  " + string.Concat(Enumerable.Range(0, Vars.bricksArr.GetLength(0))
                    .Select(x => Vars.bricksArr[x, y] ? (Vars.bricksArr[x, y].type * 1000 + Vars.bricksArr[x, y].hp).ToString().PadLeft(6) : "     .")));
        output.WriteLine($"coins {Vars.coin}  addBall {Vars.addBall}  powerUp {Vars.powerUp}  hpDown {Vars.hpDown}  undo {Vars.undo}");
    }
}
