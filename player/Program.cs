// The stand-in for the Unity player on an Android device: it registers the game's scenes and prefabs (built in
// code), starts the main scene and runs fixed 1/60 s frames, feeding the input that commands on standard input
// give. Every command is echoed and every log line printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    public static int Main(string[] args)
    {
        string data = "playerdata";
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i] == "--data") data = args[i + 1];
        Start(data);
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (!Run(line)) break;
        }
        Quit();
        return 0;
    }

    // The maker's servers (stubs/Server), started once a process on the port of the local settings' xmlUrl.
    public static MakerServer Server;

    // Starts a fresh run: the data folder, the scenes and prefabs, the main scene and its first second.
    public static void Start(string dataFolder)
    {
        Application.Configure(dataFolder, "1.0", "com.standin.ballhop", "Ball Hop");
        EngineLoop.Reset();
        if (Server == null) StartServer();
        Scenes.Register();
        SceneManager.LoadScene(LevelManager.mainSceneName);
        Frames(1f);
    }

    static void StartServer()
    {
        string settings = Resources.Load<TextAsset>("PluginManager/LocalSettings").text;
        Server = new MakerServer(new Uri(System.Xml.Linq.XElement.Parse(settings).Element("xmlUrl").Value.Trim()).Port);
        try { Server.Start(); }
        catch (Exception e) { System.Console.WriteLine("(the stand-in server did not start: " + e.Message + ")"); }
    }

    public static void Frames(float seconds)
    {
        int n = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameStep));
        for (int i = 0; i < n && !EngineLoop.quitRequested; i++) EngineLoop.Frame();
    }

    // Runs one command; false when the player should stop.
    public static bool Run(string line)
    {
        System.Console.WriteLine("> " + line);
        string[] parts = line.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait": Frames(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "tap": Tap(arg); break;
            case "swipe": Swipe(arg); break;
            case "click": Click(arg); break;
            case "type":
                if (!DeviceDialogs.Type(arg) && !GUIInput.Type(arg)) System.Console.WriteLine("(no prompt is open)");
                Frames(0.1f);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Frames(0.1f);
                break;
            case "pause": EngineLoop.SendToAll("OnApplicationPause", true); PlayerPrefs.Save(); Frames(0.1f); break;
            case "resume": EngineLoop.SendToAll("OnApplicationPause", false); Frames(0.1f); break;
            case "look": Look(); break;
            case "quit": return false;
            default: System.Console.WriteLine("(unknown command: " + parts[0] + ")"); break;
        }
        return !EngineLoop.quitRequested;
    }

    public static void Quit()
    {
        EngineLoop.SendToAll("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    static void Tap(string arg)
    {
        Vector3 p = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        if (arg.Length > 0)
        {
            string[] xy = arg.Split(' ');
            p = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
        }
        Input.SetMouse(p, true);
        EngineLoop.Frame();
        Input.SetMouse(p, false);
        Frames(0.1f);
    }

    // Presses at the first point, drags to the second over a sixth of a second and releases there.
    static void Swipe(string arg)
    {
        float[] v = arg.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        Vector3 from = new Vector3(v[0], v[1], 0), to = new Vector3(v[2], v[3], 0);
        for (int i = 0; i <= 10; i++)
        {
            Input.SetMouse(Vector3.Lerp(from, to, i / 10f), true);
            EngineLoop.Frame();
        }
        Input.SetMouse(to, false);
        Frames(0.1f);
    }

    // A UI button on an active object of that name, then an IMGUI button, then a device dialog's button.
    static void Click(string label)
    {
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (b.name != label || !b.isActiveAndEnabled || !b.interactable) continue;
            Canvas canvas = b.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.targetDisplay != 0) continue;
            b.onClick.Invoke();
            Frames(0.1f);
            return;
        }
        if (DeviceDialogs.Click(label) || GUIInput.Click(label)) { Frames(0.1f); return; }
        System.Console.WriteLine("(nothing to click named " + label + ")");
    }

    // What a person would see: the boards shown, every shown text, the IMGUI labels and an open dialog.
    static void Look()
    {
        if (BoardManager.Instance != null)
        {
            var shown = BoardManager.Instance.boards.Where(b => b != null && b.isShown).Select(b => b.name);
            System.Console.WriteLine("boards: " + string.Join(", ", shown) + " (current " + BoardManager.Instance.currentBoard + ")");
        }
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)) System.Console.WriteLine("text " + t.name + ": " + t.text);
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (!string.IsNullOrEmpty(t.text)) System.Console.WriteLine("text " + t.name + ": " + t.text);
        foreach (string l in GUIInput.LastFrameLabels) System.Console.WriteLine("gui: " + l);
        if (DeviceDialogs.IsOpen) System.Console.WriteLine("a dialog is open");
    }
}
