using System.Collections.Generic;
using System.IO;
using WELVANO;

namespace RENVIRA
{
    /// <summary>
    /// Loads the profiler's Lua API (WELVANOAPI.lua, shipped in this assembly) into the shared Lua
    /// state and keeps each API function under its name.
    /// </summary>
    static class LuaManager
    {
        static readonly string[] APINames = new string[] { "APIInit", "APIPushSample", "APIPopSample", "APILogValue", "APILogValueV", "APIRegister" };

        public static readonly Dictionary<string, IWelvanoLuaFunc> LuaFunc = new Dictionary<string, IWelvanoLuaFunc>();

        /// <summary>
        /// Repeated calls do nothing once the functions are loaded.
        /// </summary>
        public static void Init(){
            if (LuaFunc.Count > 0)
                return;
            IWelvanoLuaMgr luaMgr = WelvanoLuaMgrAdapter.Instance;
            luaMgr.Init();
            using (StreamReader reader = new StreamReader(typeof(LuaManager).Assembly.GetManifestResourceStream("WELVANOAPI.lua"))){
                luaMgr.DoString(reader.ReadToEnd());
            }
            foreach (string name in APINames){
                LuaFunc[name] = luaMgr.GetLuaFunction(name);
            }
        }
    }
}
