using System;
using System.IO;
using UnityEngine;

// Runs the game as the player does (player/Program.cs), in this process, and collects what it prints.
public sealed class PlayerSession
{
    public readonly string DataFolder;
    readonly StringWriter output = new StringWriter();

    public PlayerSession(string dataFolder = null)
    {
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "ballhop-" + Path.GetRandomFileName());
        System.Console.SetOut(output);
        Debug.output = output;
        Player.Start(DataFolder);
    }

    // Runs commands, one a line, and returns what they printed.
    public string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string c in commands) Player.Run(c);
        return output.ToString().Substring(from);
    }

    public string Output => output.ToString();

    public void Quit() => Player.Quit();
}
