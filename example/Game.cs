/*
 * Runs one profiling session, then calls each NativeProxy function once; Program runs this for its
 * --game argument. Enable comes first and Disable last, so the WELVANOEngine calls between them
 * reach the proxy's reporter. The sample wraps four logged values, one for each LogValue overload.
 * Registration asks for the static score every second and for player1's health every half second.
 */
using System;
using RENVIRA;
using UnityEngine;
using WELVANO;

/// <summary>
/// A game script that reports to the profiler and calls the native plugin.
/// </summary>
public class Player : MonoBehaviour
{
    public static int score = 42;
    public float health = 87.5f;

    public static void Play()
    {
        WELVANOEngineProxy.Instance.Enable();
        Player player = new Player();
        WELVANOEngine.PushSample("Player.Update");
        WELVANOEngine.LogValue("speed", 3.5f);
        WELVANOEngine.LogValue("grounded", true);
        WELVANOEngine.LogValue("coins", 12);
        WELVANOEngine.LogValue("position", new Vector3(1f, 2f, 3f));
        WELVANOEngine.PopSample();
        WELVANOEngine.Register(typeof(Player), "score", 1f);
        WELVANOEngine.Register(player, "player1", "health", 0.5f);
        WELVANOEngineProxy.Instance.Disable();

        NativeProxy.Sfunc(1, 2, 3, 4, 5, "session");
        NativeProxy.Nfunc();
        NativeProxy.Bfunc();
        NativeProxy.Efunc();
        NativeProxy.Dfunc("device");
        NativeProxy.Ifunc("info");
        NativeProxy.STfunc(1234567890123L);
        // SFfunc and LTfunc return bools, and RuntimeTests expects true from both; they are
        // printed here.
        Console.WriteLine("SFfunc: " + NativeProxy.SFfunc("save"));
        Console.WriteLine("LTfunc: " + NativeProxy.LTfunc(7));
        NativeProxy.SendPluginEvent(1);
    }
}
