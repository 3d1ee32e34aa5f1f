using System;
using System.Runtime.CompilerServices;
using RENVIRA;
using UnityEngine;
using WELVANO;
using Xunit;

public class RuntimeTests : UnityProject
{
    /// <summary>
    /// Fields of several kinds: the int, float and Vector3 fields register, the double is refused,
    /// and health, an instance field, is not found through the type alone.
    /// </summary>
    class Target : MonoBehaviour
    {
        public static int level = 7;
        public static double ratio = 0.5;
        public float health = 87.5f;
        public Vector3 position = new Vector3(1f, 2f, 3f);
    }

    public RuntimeTests()
    {
        WELVANOEngineProxy.Instance.Enable();
        ClearOutput();
    }

    [Fact]
    public void EnableInitsOnceAndInstallsTheProxyUntilDisable()
    {
        WELVANOEngineProxy proxy = new WELVANOEngineProxy();
        proxy.Enable();
        proxy.Enable();
        // Two Enable calls on a new proxy print the init line only once.
        Assert.Single(Output.Split('\n'), "WELVANO init, supported types: System.Int32, UnityEngine.Vector3, System.Boolean, System.Single");

        WELVANOEngine.LogValue("on", 1);
        proxy.Disable();
        WELVANOEngine.LogValue("off", 1);
        Assert.Contains("WELVANO value int on = 1\n", Output);
        Assert.DoesNotContain("off", Output);
    }

    [Fact]
    public void PoppedSampleIsRecordedUnderItsName()
    {
        WELVANOEngine.PushSample("Outer");
        WELVANOEngine.PushSample("Inner");
        WELVANOEngine.PopSample();
        WELVANOEngine.PopSample();

        string[] lines = Output.Split('\n');
        // Inner is popped first, so its line comes first.
        Assert.StartsWith("WELVANO sample Inner ", lines[0]);
        Assert.StartsWith("WELVANO sample Outer ", lines[1]);
    }

    [Fact]
    public void ValuesReachLuaWithTheirKind()
    {
        WELVANOEngine.LogValue("speed", 3.5f);
        WELVANOEngine.LogValue("grounded", true);
        WELVANOEngine.LogValue("coins", 12);
        WELVANOEngine.LogValue("position", new Vector3(1f, 2f, 3f));
        // The empty name produces no line; the expected Output holds only the four named values.
        WELVANOEngine.LogValue("", 5);

        Assert.Equal("WELVANO value float speed = 3.5\nWELVANO value bool grounded = true\nWELVANO value int coins = 12\n"
            + "WELVANO value vector3 position = (1.0, 2.0, 3.0)\n", Output);
    }

    [Fact]
    public void RegisterSendsStaticAndInstanceFieldsWithTheirValue()
    {
        WELVANOEngine.Register(typeof(Target), "level", 1f);
        WELVANOEngine.Register(new Target(), "hero", "health", 0.5f);

        Assert.Contains("WELVANO register RuntimeTests+Target.level every 1.0s = 7\n", Output);
        Assert.Contains("WELVANO register RuntimeTests+Target.health (hero) every 0.5s = 87.5\n", Output);
    }

    [Theory]
    [InlineData("missing", "Field not found")]
    [InlineData("health", "Field not found")]
    [InlineData("ratio", "unsupported FieldType <System.Double>")]
    public void RegisterRefusesWhatItCannotRead(string field, string error)
    {
        // Each case sends nothing to Output: missing does not exist, health needs an instance, and
        // ratio is a double.
        WELVANOEngine.Register(typeof(Target), field, 1f);

        Assert.Contains(error, Errors);
        Assert.Equal("", Output);
    }

    /// <summary>
    /// NoInlining keeps the new Target local to this frame. After the return only the RegisterValue
    /// refers to it, and GetValue returning null after a collection shows that reference does not
    /// keep it alive.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static RegisterValue RegisterOnGarbage()
    {
        RegisterValue value = new RegisterValue();
        value.Init(new Target(), null, "health", "gone", 1f);
        return value;
    }

    [Fact]
    public void GetValueReadsTheFieldUntilItsObjectIsCollected()
    {
        RegisterValue value = new RegisterValue();
        Assert.True(value.Init(new Target(), null, "position", "hero", 1f));
        // A Vector3 reads back as its three floats.
        Assert.Equal(new object[] { 1f, 2f, 3f }, value.GetValue());

        RegisterValue collected = RegisterOnGarbage();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.Null(collected.GetValue());
    }

    [Fact]
    public void LuaStateIsMadeOnceAndRunsStrings()
    {
        WelvanoLuaMgrAdapter.Instance.Init();
        WelvanoLuaMgrAdapter.Instance.DoString("kept = 'yes' function Echo(a, b) print(kept, a, b) end");
        // The second Init keeps the state, since kept is still defined when Echo runs; print joins
        // its arguments with tabs.
        WelvanoLuaMgrAdapter.Instance.Init();
        WelvanoLuaMgrAdapter.Instance.GetLuaFunction("Echo").Call("one", 2);

        Assert.Equal("yes\tone\t2\n", Output);
    }

    [Fact]
    public void NativeProxyReachesThePluginStandIn()
    {
        NativeProxy.Sfunc(1, 2, 3, 4, 5, "f");
        NativeProxy.Nfunc();
        NativeProxy.Bfunc();
        NativeProxy.Efunc();
        NativeProxy.Dfunc("d");
        NativeProxy.Ifunc("i");
        NativeProxy.STfunc(1234567890123L);
        Assert.True(NativeProxy.SFfunc("sf"));
        Assert.True(NativeProxy.LTfunc(7));
        NativeProxy.SendPluginEvent(3);
        // Only SendPluginEvent prints, through GL.IssuePluginEvent, so the other calls leave
        // Output empty.
        Assert.Equal("GL.IssuePluginEvent 3\n", Output);
    }
}
