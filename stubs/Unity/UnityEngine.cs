// Stand-in for Unity 5's UnityEngine, which is the host and is not here. It holds only the members
// that WELVANO calls, keeps in memory the state that Unity keeps, and prints the editor's GUI as text,
// one control a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class GameObject
    {
    }

    public class MonoBehaviour
    {
    }

    public struct Vector2
    {
        public static Vector2 zero { get { return new Vector2(); } }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value here. Unity reports the running editor's own version.
        /// </summary>
        public static string unityVersion { get { return "5.6.7f1"; } }

        // The Unity project is the current folder.
        public static string dataPath { get { return Directory.GetCurrentDirectory().Replace('\\', '/') + "/Assets"; } }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept only in memory for this process. Unity persists PlayerPrefs between runs.
        /// </summary>
        private static Dictionary<string, string> strings = new Dictionary<string, string>();

        public static bool HasKey(string key) { return strings.ContainsKey(key); }
        public static string GetString(string key) { return strings.ContainsKey(key) ? strings[key] : ""; }
        public static void SetString(string key, string value) { strings[key] = value; }
        public static void DeleteKey(string key) { strings.Remove(key); }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class GL
    {
        public static void IssuePluginEvent(int eventID)
        {
            // Only prints the event. Unity passes the event to native rendering plugins.
            Console.WriteLine("GL.IssuePluginEvent " + eventID);
        }
    }

    public class GUIStyle
    {
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static Color backgroundColor = Color.white;
        public static bool enabled = true;
    }

    public static class GUILayout
    {
        /// <summary>
        /// Set by the host: the label of the button that the user clicks during the next draw.
        /// </summary>
        public static string clicked;

        internal static void Print(string control, string text)
        {
            Console.WriteLine(control + ": " + text.Replace("\n", " | "));
        }

        public static bool Button(string text)
        {
            Print("Button", text + " [" + GUI.backgroundColor + (GUI.enabled ? "" : ", disabled") + "]");
            if (!GUI.enabled || text != clicked)
                return false;
            clicked = null;
            return true;
        }

        public static void Label(string text) { Print("Label", text); }
        public static void Space(float pixels) { }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        OpenGLES2,
        OpenGLES3,
        Metal
    }
}
