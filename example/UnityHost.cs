using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using WELVANO;

/// <summary>
/// Plays Unity's part for the editor assembly: runs its menu items and draws its open windows.
/// </summary>
public static class UnityHost
{
    /// <summary>
    /// Runs the menu item at path unless its validate method refuses, then draws a frame. Returns
    /// whether the item ran.
    /// </summary>
    public static bool RunMenu(string path)
    {
        MethodInfo item = null;
        foreach (Type type in typeof(WELVANOChecker).Assembly.GetTypes())
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (MenuItem attribute in method.GetCustomAttributes(typeof(MenuItem), false))
                {
                    if (attribute.menuItem != path)
                        continue;
                    if (attribute.validate && !(bool)method.Invoke(null, null))
                    {
                        Console.WriteLine("Menu \"" + path + "\" is disabled.");
                        return false;
                    }
                    if (!attribute.validate)
                        item = method;
                }
            }
        }
        if (item == null)
        {
            Console.WriteLine("No menu \"" + path + "\".");
            return false;
        }
        item.Invoke(null, null);
        Frame();
        return true;
    }

    /// <summary>
    /// Draws each open window through its OnGUI, then runs the calls queued on delayCall.
    /// </summary>
    public static void Frame()
    {
        foreach (EditorWindow window in EditorWindow.openWindows.ToArray())
        {
            Console.WriteLine("--- " + window.title + " ---");
            window.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(window, null);
        }
        GUILayout.clicked = null;
        EditorApplication.CallbackFunction calls = EditorApplication.delayCall;
        EditorApplication.delayCall = null;
        if (calls != null)
            calls();
    }

    /// <summary>
    /// Clicks the button with this label in the next frame, then draws again.
    /// </summary>
    public static void Click(string label)
    {
        GUILayout.clicked = label;
        Frame();
        Frame();
    }
}
