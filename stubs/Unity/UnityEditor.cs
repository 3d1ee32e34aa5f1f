// Stand-in for Unity 5's UnityEditor, which is the host and is not here. It holds only the members
// that WELVANO calls, some of them through reflection, and keeps in memory the editor state that Unity
// keeps: build target, build settings, player settings and build scenes. Its GUI prints as text.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem;
        public bool validate;

        public MenuItem(string itemName) : this(itemName, false, 1000)
        {
        }

        /// <summary>
        /// The priority is ignored here. Unity uses it to order menu items.
        /// </summary>
        public MenuItem(string itemName, bool isValidateFunction, int priority)
        {
            menuItem = itemName;
            validate = isValidateFunction;
        }
    }

    public class Editor
    {
    }

    public class EditorWindow
    {
        /// <summary>
        /// The windows that are open, which the host draws.
        /// </summary>
        public static List<EditorWindow> openWindows = new List<EditorWindow>();

        public string title;

        /// <summary>
        /// Only finds or creates the window and sets its title. Unity's GetWindow also shows and
        /// focuses it.
        /// </summary>
        public static EditorWindow GetWindow(Type t, bool utility, string title)
        {
            EditorWindow window = openWindows.Find(delegate(EditorWindow w) { return w.GetType() == t; });
            if (window == null)
            {
                window = (EditorWindow)Activator.CreateInstance(t);
                openWindows.Add(window);
            }
            window.title = title;
            return window;
        }
    }

    public enum ScriptingImplementation
    {
        Mono2x,
        IL2CPP
    }

    public enum BuildTarget
    {
        StandaloneOSXUniversal,
        StandaloneOSXIntel,
        StandaloneWindows,
        iOS,
        iPhone = iOS,
        Android,
        StandaloneWindows64,
        WebGL,
        StandaloneOSXIntel64
    }

    public enum BuildTargetGroup
    {
        iOS
    }

    public enum StrippingLevel
    {
        Disabled,
        StripAssemblies,
        StripByteCode,
        UseMicroMSCorlib
    }

    [Flags]
    public enum BuildOptions
    {
        Development = 1,
        ShowBuiltPlayer = 2
    }

    public enum MessageType
    {
        Info,
        Warning,
        Error
    }

    public static class PlayerSettings
    {
        private static Dictionary<string, int> intProperties = new Dictionary<string, int>();
        private static Dictionary<BuildTarget, bool> useDefaultGraphicsAPIs = new Dictionary<BuildTarget, bool>();
        private static Dictionary<BuildTarget, GraphicsDeviceType[]> graphicsAPIs = new Dictionary<BuildTarget, GraphicsDeviceType[]>();

        public static StrippingLevel strippingLevel { get; set; }
        public static bool stripEngineCode { get; set; } = true;
        public static bool virtualRealitySupported { get; set; }

        public static int GetPropertyInt(string name, BuildTargetGroup target)
        {
            int value;
            return intProperties.TryGetValue(target + "." + name, out value) ? value : 0;
        }

        public static void SetPropertyInt(string name, int value, BuildTargetGroup target)
        {
            intProperties[target + "." + name] = value;
        }

        public static bool GetUseDefaultGraphicsAPIs(BuildTarget platform)
        {
            return !useDefaultGraphicsAPIs.ContainsKey(platform) || useDefaultGraphicsAPIs[platform];
        }

        public static void SetUseDefaultGraphicsAPIs(BuildTarget platform, bool automatic)
        {
            useDefaultGraphicsAPIs[platform] = automatic;
        }

        /// <summary>
        /// An unset platform gets this same fixed list, whatever the platform. Unity's default list
        /// depends on the platform.
        /// </summary>
        public static GraphicsDeviceType[] GetGraphicsAPIs(BuildTarget platform)
        {
            GraphicsDeviceType[] apis;
            return graphicsAPIs.TryGetValue(platform, out apis) ? apis : new GraphicsDeviceType[] { GraphicsDeviceType.Metal, GraphicsDeviceType.OpenGLES3, GraphicsDeviceType.OpenGLES2 };
        }

        public static void SetGraphicsAPIs(BuildTarget platform, GraphicsDeviceType[] apis)
        {
            graphicsAPIs[platform] = apis;
        }

        public static class Android
        {
            public static bool forceSDCardPermission { get; set; }
        }
    }

    public static class EditorUserBuildSettings
    {
        public static BuildTarget activeBuildTarget = BuildTarget.StandaloneWindows;
        public static bool development;
    }

    public class EditorBuildSettingsScene
    {
        public string path;
        public bool enabled;

        public EditorBuildSettingsScene(string path, bool enabled)
        {
            this.path = path;
            this.enabled = enabled;
        }
    }

    public static class EditorBuildSettings
    {
        public static EditorBuildSettingsScene[] scenes = new EditorBuildSettingsScene[0];
    }

    public static class BuildPipeline
    {
        public static bool isBuildingPlayer { get; private set; }

        /// <summary>
        /// Writes a player file at locationPathName that lists the scenes it holds. Returns an empty
        /// string on success, as Unity 5 does.
        /// </summary>
        public static string BuildPlayer(string[] levels, string locationPathName, BuildTarget target, BuildOptions options)
        {
            isBuildingPlayer = true;
            // Writes the scene paths as lines of a text file where Unity would build a player. The
            // options are only printed.
            File.WriteAllLines(locationPathName, levels);
            Console.WriteLine("Built " + target + " player (" + options + ") at " + locationPathName + " with scenes: " + string.Join(", ", levels));
            isBuildingPlayer = false;
            return "";
        }
    }

    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction delayCall;
    }

    public static class EditorStyles
    {
        public static GUIStyle boldLabel = new GUIStyle();
    }

    public static class EditorGUI
    {
        private static Stack<bool> enabledBefore = new Stack<bool>();

        public static void BeginDisabledGroup(bool disabled)
        {
            enabledBefore.Push(GUI.enabled);
            GUI.enabled = GUI.enabled && !disabled;
        }

        public static void EndDisabledGroup()
        {
            GUI.enabled = enabledBefore.Pop();
        }
    }

    public static class EditorGUILayout
    {
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }

        public static void LabelField(string label) { GUILayout.Print("Label", label); }
        public static void LabelField(string label, GUIStyle style) { GUILayout.Print("Label", label); }

        public static void HelpBox(string message, MessageType type)
        {
            GUILayout.Print("HelpBox(" + type + ")", message);
        }

        /// <summary>
        /// Returns selected unchanged, so no other value can ever be picked. Unity returns the
        /// user's choice, and Toggle below does the same as this stub.
        /// </summary>
        public static Enum EnumPopup(string label, Enum selected)
        {
            GUILayout.Print("Popup", label + " = " + selected);
            return selected;
        }

        public static bool Toggle(string label, bool value)
        {
            GUILayout.Print("Toggle", label + " = " + value);
            return value;
        }
    }
}
