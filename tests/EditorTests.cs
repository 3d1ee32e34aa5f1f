/*
 * Drives the WELVANO editor window through UnityHost and the Unity stubs, then checks the text
 * that each drawn frame prints. Each test first sets the stubbed editor state: build target,
 * player settings, the key and files under Assets. It then draws with Frame or Click and asserts
 * on Output or on the changed settings. ClearOutput before a Frame keeps earlier frames' text out
 * of an assertion. The tests cover the menu opening a single window, key validation, Auto Config
 * fixing settings, plugin file checks, target choice from the installed wrappers, and building.
 */
using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using WELVANO;
using Xunit;

public class EditorTests : UnityProject
{
    /// <summary>
    /// The last theory shows this menu's validate method allows it only on Android of the targets
    /// tried, and that running it writes WELVANO_Builds/Android/MyGame.apk.
    /// </summary>
    const string BuildMenu = "WELVANO/Build WELVANO Player for Current Platform";

    /// <summary>
    /// Native and managed files for a Windows build. The build test adds all four before it clicks
    /// build here.
    /// </summary>
    static readonly string[] WindowsFiles = new string[] {
        "Assets/Plugins/x86/welvano.dll", "Assets/Plugins/x86_64/welvano.dll",
        "Assets/WELVANO/Libs/WELVANOWrapper_Windows.dll", "Assets/WELVANO/Libs/WELVANOWrapper_Windows.XML"
    };

    /// <summary>
    /// Stripping is always set to Disabled, so done only decides the Development Build flag. With
    /// true, the Windows settings that Auto Config fixes are already in their fixed state; with
    /// false, Start Build shows Not ready to build.
    /// </summary>
    void SettingsDone(bool done)
    {
        PlayerSettings.strippingLevel = StrippingLevel.Disabled;
        EditorUserBuildSettings.development = done;
    }

    /// <summary>
    /// Returns the text from the named section's label to the end of Output, so a following
    /// Contains matches only that section or later ones. It throws if the label was never printed,
    /// because IndexOf then gives -1.
    /// </summary>
    string Section(string name)
    {
        return Output.Substring(Output.IndexOf("Label: " + name + "\n"));
    }

    [Fact]
    public void MenuOpensOneWindowAndDrawsItsSections()
    {
        EditorUserBuildSettings.activeBuildTarget = BuildTarget.StandaloneWindows;
        // Running the menu a second time must reuse the window; Single below counts the
        // WELVANOChecker windows.
        Assert.True(UnityHost.RunMenu("Garsario/WELVANO"));
        Assert.True(UnityHost.RunMenu("Garsario/WELVANO"));

        Assert.Single(EditorWindow.openWindows.FindAll(delegate(EditorWindow w) { return w is WELVANOChecker; }));
        foreach (string section in new string[] { "WELVANO Key", "Build Settings", "Plugins Settings", "Start Build" })
            Assert.Contains("Label: " + section + "\n", Output);
    }

    [Theory]
    [InlineData(null, "Please add your WELVANO Key before you submit！")]
    [InlineData("abc-123", "WELVANO Key should contains only digits and letters. Please check the welvano key.")]
    [InlineData("abc123", "WELVANO Key should be a string with 43 characters. Please check the welvano key.")]
    public void KeyErrorsShowInAnErrorBox(string key, string message)
    {
        // A null key deletes uwakey, so the empty-key message shows. The key format is checked
        // before its length: abc-123 fails on the hyphen, while abc123 has only letters and digits
        // but just 6 of the 43 characters needed.
        OpenWindow(BuildTarget.StandaloneWindows);
        if (key == null)
            PlayerPrefs.DeleteKey("uwakey");
        else
            PlayerPrefs.SetString("uwakey", key);
        // OpenWindow has already printed a frame, so clearing first leaves only this frame's text.
        ClearOutput();
        UnityHost.Frame();

        Assert.Contains("HelpBox(Error): " + message + "\n", Output);
    }

    [Fact]
    public void AutoConfigDisablesStrippingAndEnablesDevelopmentBuild()
    {
        OpenWindow(BuildTarget.StandaloneWindows);
        PlayerSettings.strippingLevel = StrippingLevel.StripByteCode;
        EditorUserBuildSettings.development = false;
        ClearOutput();
        UnityHost.Frame();
        // Before the click, the popup and toggle show the unfixed values and Auto Config is red.
        Assert.Contains("Popup: Stripping Disabled = StripByteCode", Output);
        Assert.Contains("Toggle: Development Build = False", Output);
        Assert.Contains("Button: Auto Config [" + Color.red + "]", Output);

        // Click draws twice: the first frame handles the button, and the second shows Done in
        // green and disabled.
        UnityHost.Click("Auto Config");
        Assert.Equal(StrippingLevel.Disabled, PlayerSettings.strippingLevel);
        Assert.True(EditorUserBuildSettings.development);
        Assert.Contains("Button: Done [" + Color.green + ", disabled]", Output);
    }

    [Fact]
    public void IPhoneShowsBackendAndStripEngineCodeAndDropsMetal()
    {
        // IL2CPP with strip engine code on and Metal listed. One frame drops Metal with no click,
        // and Auto Config then turns stripEngineCode off.
        OpenWindow(BuildTarget.iPhone);
        SettingsDone(true);
        PlayerSettings.SetPropertyInt("ScriptingBackend", (int)ScriptingImplementation.IL2CPP, BuildTargetGroup.iOS);
        PlayerSettings.stripEngineCode = true;
        PlayerSettings.SetUseDefaultGraphicsAPIs(BuildTarget.iOS, false);
        PlayerSettings.SetGraphicsAPIs(BuildTarget.iOS, new GraphicsDeviceType[] { GraphicsDeviceType.Metal, GraphicsDeviceType.OpenGLES2 });
        ClearOutput();
        UnityHost.Frame();
        Assert.Contains("Popup: Script Backend = IL2CPP", Output);
        Assert.Contains("HelpBox(Info): In IL2CPP mode", Output);
        Assert.Contains("Toggle: Strip Engine Code = True", Output);
        Assert.Contains("Button: Auto Config", Output);
        // The backend is only shown, not changed: it still reads IL2CPP after the frame.
        Assert.Equal((int)ScriptingImplementation.IL2CPP, PlayerSettings.GetPropertyInt("ScriptingBackend", BuildTargetGroup.iOS));
        Assert.Equal(new GraphicsDeviceType[] { GraphicsDeviceType.OpenGLES2 }, PlayerSettings.GetGraphicsAPIs(BuildTarget.iOS));

        UnityHost.Click("Auto Config");
        Assert.False(PlayerSettings.stripEngineCode);
        Assert.Contains("Button: Done", Section("Build Settings"));
    }

    [Fact]
    public void OsxAndAndroidForceTheirPlayerSettings()
    {
        OpenWindow(BuildTarget.StandaloneOSXIntel64);
        // With an OSX target the frame still rewrites the iOS graphics settings. Use defaults
        // becomes false, and the list becomes OpenGLES3, OpenGLES2.
        PlayerSettings.SetUseDefaultGraphicsAPIs(BuildTarget.iOS, true);
        UnityHost.Frame();
        Assert.False(PlayerSettings.GetUseDefaultGraphicsAPIs(BuildTarget.iOS));
        Assert.Equal(new GraphicsDeviceType[] { GraphicsDeviceType.OpenGLES3, GraphicsDeviceType.OpenGLES2 }, PlayerSettings.GetGraphicsAPIs(BuildTarget.iOS));

        PlayerSettings.Android.forceSDCardPermission = false;
        // The target is switched without reopening the window. The next frame forces Android's SD
        // card permission and shows a warning.
        EditorUserBuildSettings.activeBuildTarget = BuildTarget.Android;
        UnityHost.Frame();
        Assert.True(PlayerSettings.Android.forceSDCardPermission);
        Assert.Contains("HelpBox(Warning): Write Access is forced to be External(SDCard)", Output);
    }

    [Fact]
    public void PluginsListMissingFilesUntilAllArePresent()
    {
        OpenWindow(BuildTarget.StandaloneOSXIntel64);
        // A fresh project has none of OSX's two native bundles or its managed DLL, so all three
        // are listed. Their newlines print as " | " through the stub.
        Assert.Contains("HelpBox(Info): Lost native library(ies) : | Assets/Plugins/welvano.bundle | Assets/Plugins/ulua.bundle\n", Output);
        Assert.Contains("HelpBox(Info): Lost managed library(ies) : | Assets/WELVANO/Libs/WELVANOWrapper_All_OSX.dll\n", Output);
        Assert.Contains("Button: Re-import the WELVANO package. [" + Color.red + "]", Output);

        // Creating the two bundles as directories is enough to clear them from the list.
        Directory.CreateDirectory("Assets/Plugins/welvano.bundle");
        Directory.CreateDirectory("Assets/Plugins/ulua.bundle");
        AddFiles("Assets/WELVANO/Libs/WELVANOWrapper_All_OSX.dll");
        ClearOutput();
        UnityHost.Frame();
        Assert.DoesNotContain("Lost", Output);
        Assert.Contains("Toggle: Native Plugins = True", Output);
        Assert.Contains("Button: Done", Section("Plugins Settings"));

        SettingsDone(true);
        // With plugins and settings done, WebGL still cannot build. Its target is unsupported and
        // shown in red, and Start Build says not ready.
        EditorUserBuildSettings.activeBuildTarget = BuildTarget.WebGL;
        ClearOutput();
        UnityHost.Frame();
        Assert.Contains("Button: This platform is currently not supported! [" + Color.red + "]", Output);
        Assert.Contains("Button: Not ready to build.", Section("Start Build"));
    }

    [Theory]
    [InlineData(BuildTarget.iPhone, false, WELVANOTarget.iPhone_SLua, "WELVANOWrapper_iPhone_ToLua.dll", "WELVANOWrapper_iPhone_SLua.dll")]
    [InlineData(BuildTarget.Android, true, WELVANOTarget.Android_GoogleCardboard, "WELVANOWrapper_Android_GoogleCardboard.dll", "WELVANOWrapper_Android_GoogleCardboard.XML")]
    [InlineData(BuildTarget.Android, true, WELVANOTarget.Android_Oculus)]
    [InlineData(BuildTarget.StandaloneWindows64, true, WELVANOTarget.Windows_Vive, "WELVANOWrapper_Windows_Vive.dll", "WELVANOWrapper_Windows_Vive.XML")]
    [InlineData(BuildTarget.StandaloneWindows, false, WELVANOTarget.Windows, "WELVANOWrapper_Windows_Vive.dll")]
    [InlineData(BuildTarget.StandaloneOSXUniversal, false, WELVANOTarget.OSX_ULua, "WELVANOWrapper_OSX_ToLua.dll", "WELVANOWrapper_OSX_ULua.dll")]
    [InlineData(BuildTarget.WebGL, false, WELVANOTarget.Unsupported)]
    public void TargetFollowsTheInstalledWrappers(BuildTarget buildTarget, bool vr, WELVANOTarget expected, params string[] wrappers)
    {
        // The target depends on the build target, the VR flag and which wrapper DLLs exist. For
        // example, iPhone with both the ToLua and SLua wrappers gives iPhone_SLua, Android with VR
        // and no wrappers gives Android_Oculus, and StandaloneWindows without VR but with a Vive
        // wrapper gives plain Windows.
        foreach (string wrapper in wrappers)
            AddFiles("Assets/WELVANO/Libs/" + wrapper);
        EditorUserBuildSettings.activeBuildTarget = buildTarget;
        PlayerSettings.virtualRealitySupported = vr;

        Assert.Equal(expected, WELVANOTools.Target);
    }

    [Fact]
    public void BuildHereBuildsThePlayerWithTheEnabledScenes()
    {
        AddFiles(WindowsFiles);
        EditorBuildSettings.scenes = new EditorBuildSettingsScene[] {
            new EditorBuildSettingsScene("Assets/Main.unity", true), new EditorBuildSettingsScene("Assets/Off.unity", false)
        };
        OpenWindow(BuildTarget.StandaloneWindows);
        SettingsDone(true);
        // The stub BuildPlayer writes the scene list to WELVANO_Builds/Windows/MyGame.exe. Reading
        // it back shows that the disabled Off.unity was left out.
        UnityHost.Click("build here");

        Assert.Equal(new string[] { "Assets/Main.unity" }, File.ReadAllLines("WELVANO_Builds/Windows/MyGame.exe"));
    }

    [Fact]
    public void StartBuildSaysManualOnIPhoneAndNotReadyOtherwise()
    {
        AddFiles("Assets/Plugins/iOS/libuwa.a", "Assets/Plugins/iOS/libulua.a", "Assets/Plugins/iOS/MyAppController.mm", "Assets/WELVANO/Libs/WELVANOWrapper_All_iPhone.dll");
        OpenWindow(BuildTarget.iPhone);
        SettingsDone(true);
        ClearOutput();
        UnityHost.Frame();
        // On iPhone with all files present and settings done, the window offers no build and tells
        // the user to build manually.
        Assert.Contains("Label: Now, you can build the player manually.", Output);

        SettingsDone(false);
        UnityHost.Frame();
        Assert.Contains("Button: Not ready to build. [" + Color.red + "]", Output);
    }

    [Theory]
    [InlineData(BuildTarget.iPhone, false)]
    [InlineData(BuildTarget.WebGL, false)]
    [InlineData(BuildTarget.Android, true)]
    public void BuildMenuRunsOnlyWhereItsValidateAllows(BuildTarget target, bool runs)
    {
        EditorUserBuildSettings.activeBuildTarget = target;

        // RunMenu returns false when validate refuses, so the build file exists only where the
        // menu ran.
        Assert.Equal(runs, UnityHost.RunMenu(BuildMenu));
        Assert.Equal(runs, File.Exists("WELVANO_Builds/Android/MyGame.apk"));
    }

    [Fact]
    public void NeededFilesAreTheNativeThenTheManagedOnes()
    {
        // For OSX_ToLua the list holds one native bundle, then its wrapper DLL, and the order is
        // part of the expected result.
        Assert.Equal(new string[] { "Assets/Plugins/welvano.bundle", "Assets/WELVANO/Libs/WELVANOWrapper_OSX_ToLua.dll" },
            WELVANOTools.GetNeededFile4Tartget(WELVANOTarget.OSX_ToLua));
    }
}
