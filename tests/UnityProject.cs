using System;
using System.IO;
using UnityEditor;
using Xunit;

// The tests share the Unity stand-in's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh Unity project folder as the current folder, with the console captured.
/// </summary>
public class UnityProject : IDisposable
{
    readonly string previousFolder = Directory.GetCurrentDirectory();
    readonly TextWriter previousOut = Console.Out;
    readonly TextWriter previousError = Console.Error;
    readonly StringWriter output = new StringWriter();
    readonly StringWriter errors = new StringWriter();
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "WelvanoTests", Guid.NewGuid().ToString("N"), "MyGame");

    public UnityProject()
    {
        Directory.CreateDirectory(Path.Combine(folder, "Assets"));
        Directory.SetCurrentDirectory(folder);
        Console.SetOut(output);
        Console.SetError(errors);
        PlayerSettings.virtualRealitySupported = false;
        EditorBuildSettings.scenes = new EditorBuildSettingsScene[0];
    }

    protected string Output { get { return output.ToString(); } }
    protected string Errors { get { return errors.ToString(); } }

    protected void ClearOutput()
    {
        output.GetStringBuilder().Clear();
        errors.GetStringBuilder().Clear();
    }

    protected static void AddFiles(params string[] paths)
    {
        foreach (string path in paths)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
        }
    }

    /// <summary>
    /// Opens the window on target, after one draw on iPhone with Mono2x that resets
    /// the window's remembered script backend.
    /// </summary>
    protected void OpenWindow(BuildTarget target)
    {
        PlayerSettings.SetPropertyInt("ScriptingBackend", 0, BuildTargetGroup.iOS);
        EditorUserBuildSettings.activeBuildTarget = BuildTarget.iPhone;
        UnityHost.RunMenu("Garsario/WELVANO");
        EditorUserBuildSettings.activeBuildTarget = target;
        UnityHost.Frame();
    }

    public void Dispose()
    {
        Console.SetOut(previousOut);
        Console.SetError(previousError);
        Directory.SetCurrentDirectory(previousFolder);
        Directory.Delete(Path.GetDirectoryName(folder), true);
    }
}
