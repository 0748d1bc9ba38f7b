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
            case "hold": Hold(arg); break;
            case "click": Click(arg); break;
            case "call": Call(arg); break;
            case "type":
                if (!DeviceDialogs.Type(arg) && !GUIInput.Type(arg)) System.Console.WriteLine("(no prompt is open)");
                Frames(0.1f);
                break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                if (key != KeyCode.Escape || !DeviceDialogs.Cancel()) Input.PressKey(key);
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

    // Presses at the first point, drags through the others in order, a sixth of a second each, and releases at the last.
    static void Swipe(string arg)
    {
        float[] v = arg.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        Vector3 to = new Vector3(v[0], v[1], 0);
        for (int k = 2; k + 1 < v.Length; k += 2)
        {
            Vector3 from = to;
            to = new Vector3(v[k], v[k + 1], 0);
            for (int i = k == 2 ? 0 : 1; i <= 10; i++)
            {
                Input.SetMouse(Vector3.Lerp(from, to, i / 10f), true);
                EngineLoop.Frame();
            }
        }
        Input.SetMouse(to, false);
        Frames(0.1f);
    }

    // Holds N fingers still across the middle of the screen for S seconds, then lifts them.
    static void Hold(string arg)
    {
        string[] a = arg.Split(' ');
        int n = int.Parse(a[0]);
        var fingers = new Touch[n];
        for (int i = 0; i < n; i++)
            fingers[i] = new Touch { fingerId = i, position = new Vector2(Screen.width * (i + 1f) / (n + 1), Screen.height / 2f), phase = TouchPhase.Began };
        int frames = Math.Max(1, (int)Math.Round(float.Parse(a[1], CultureInfo.InvariantCulture) / EngineLoop.FrameStep));
        for (int f = 0; f <= frames && !EngineLoop.quitRequested; f++)
        {
            for (int i = 0; i < n; i++) fingers[i].phase = f == 0 ? TouchPhase.Began : f == frames ? TouchPhase.Ended : TouchPhase.Stationary;
            Input.SetTouches((Touch[])fingers.Clone());
            EngineLoop.Frame();
        }
        Frames(0.1f);
    }

    // Calls a public method of the game's code, static or on the live object of its class, with each argument
    // converted from its text ("quoted" for text with spaces) to the parameter's type, and prints what it returns.
    static void Call(string arg)
    {
        string[] args = System.Text.RegularExpressions.Regex.Matches(arg, "\"([^\"]*)\"|(\\S+)")
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
        int dot = args.Length > 0 ? args[0].LastIndexOf('.') : -1;
        Type type = dot < 0 ? null : typeof(GameManager).Assembly.GetTypes()
            .FirstOrDefault(t => t.FullName == args[0].Substring(0, dot) || t.Name == args[0].Substring(0, dot));
        var method = type?.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance)
            .Where(m => m.Name == args[0].Substring(dot + 1) && Texts(m).Count(p => !p.IsOptional) <= args.Length - 1 && Texts(m).Count() >= args.Length - 1)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null) { System.Console.WriteLine("(no public method " + arg + ")"); return; }
        object target = null;
        if (!method.IsStatic)
        {
            target = typeof(Component).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectOfType(type)
                : type.GetProperty("Instance")?.GetValue(null) ?? type.GetField("Instance")?.GetValue(null);
            if (target == null) { System.Console.WriteLine("(no live " + type.Name + ")"); return; }
        }
        var parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        try
        {
            for (int i = 0, a = 1; i < values.Length; i++)
            {
                Type pt = parameters[i].ParameterType;
                values[i] = typeof(Delegate).IsAssignableFrom(pt) ? Printer(pt, parameters[i].Name)
                    : a >= args.Length ? parameters[i].DefaultValue
                    : args[a] == "null" && !pt.IsValueType ? null
                    : pt.IsEnum ? Enum.Parse(pt, args[a], true)
                    : pt == typeof(object) ? args[a]
                    : pt == typeof(byte[]) ? System.Text.Encoding.UTF8.GetBytes(args[a])
                    : pt == typeof(string[]) ? args[a].Split(',')
                    : Convert.ChangeType(args[a], Nullable.GetUnderlyingType(pt) ?? pt, CultureInfo.InvariantCulture);
                if (!typeof(Delegate).IsAssignableFrom(pt) && a < args.Length) a++;
            }
            object result = method.Invoke(target, values);
            if (method.ReturnType != typeof(void)) System.Console.WriteLine("= " + (result ?? "null"));
        }
        catch (Exception e)
        {
            System.Console.WriteLine("(the call failed: " + (e.InnerException ?? e).Message + ")");
        }
        Frames(0.1f);
    }

    // The parameters that take a text; a callback is made by the call itself.
    static IEnumerable<System.Reflection.ParameterInfo> Texts(System.Reflection.MethodInfo m) =>
        m.GetParameters().Where(p => !typeof(Delegate).IsAssignableFrom(p.ParameterType));

    // A callback parameter of a call: it prints what it is handed.
    static Delegate Printer(Type type, string name)
    {
        var ps = type.GetMethod("Invoke").GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        var items = ps.Select(p => (System.Linq.Expressions.Expression)System.Linq.Expressions.Expression.Convert(p, typeof(object)));
        var print = typeof(Player).GetMethod(nameof(PrintCallback), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        return System.Linq.Expressions.Expression.Lambda(type, System.Linq.Expressions.Expression.Call(print, System.Linq.Expressions.Expression.Constant(name),
            System.Linq.Expressions.Expression.NewArrayInit(typeof(object), items)), ps).Compile();
    }

    static void PrintCallback(string name, object[] values) =>
        System.Console.WriteLine(name + ": " + string.Join(", ", values.Select(v => v is byte[] b ? System.Text.Encoding.UTF8.GetString(b)
            : v is System.Collections.IDictionary d ? string.Join(" ", d.Keys.Cast<object>().Select(k => k + "=" + d[k])) : v ?? "null")));

    // An open device dialog covers the game and takes the click; else a UI button on an active object of that name,
    // then an IMGUI button.
    static void Click(string label)
    {
        if (DeviceDialogs.IsOpen)
        {
            if (DeviceDialogs.Click(label)) Frames(0.1f);
            else System.Console.WriteLine("(the open dialog has no button " + label + ")");
            return;
        }
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (b.name != label || !b.isActiveAndEnabled || !b.interactable) continue;
            Canvas canvas = b.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.targetDisplay != 0) continue;
            b.onClick.Invoke();
            Frames(0.1f);
            return;
        }
        if (GUIInput.Click(label)) { Frames(0.1f); return; }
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
