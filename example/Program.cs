using System;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Plays Unity's part. The current folder is the Unity project.
///   Example &lt;BuildTarget&gt; &lt;key or -&gt; [button ...]   opens Garsario/WELVANO and clicks the buttons in turn
///   Example &lt;BuildTarget&gt; &lt;key or -&gt; --menu &lt;path&gt;  runs a menu item
///   Example --game                                plays a game script
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 1 && args[0] == "--game")
        {
            Player.Play();
            return 0;
        }
        if (args.Length < 2 || (args.Length > 2 && args[2] == "--menu" && args.Length != 4))
        {
            Console.Error.WriteLine("usage: Example <BuildTarget> <key or -> [button ...] | <BuildTarget> <key or -> --menu <path> | --game");
            return 1;
        }
        EditorUserBuildSettings.activeBuildTarget = (BuildTarget)Enum.Parse(typeof(BuildTarget), args[0], true);
        if (args[1] != "-")
            PlayerPrefs.SetString("uwakey", args[1]);
        EditorBuildSettings.scenes = new EditorBuildSettingsScene[] {
            new EditorBuildSettingsScene("Assets/Scenes/Main.unity", true),
            new EditorBuildSettingsScene("Assets/Scenes/Sandbox.unity", false)
        };

        if (args.Length == 4 && args[2] == "--menu")
            return UnityHost.RunMenu(args[3]) ? 0 : 1;
        UnityHost.RunMenu("Garsario/WELVANO");
        for (int i = 2; i < args.Length; i++)
            UnityHost.Click(args[i]);
        return 0;
    }
}
