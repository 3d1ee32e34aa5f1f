// Replaces tolua's LuaInterface (LuaState, LuaFunction and the generated LuaBinder) with a small
// layer over the NLua package, holding only the members that WELVANO calls.
using System;
using UnityEngine;

namespace LuaInterface
{
    public class LuaState
    {
        internal NLua.Lua lua = new NLua.Lua();

        private bool started = false;

        public bool LogGC { get; set; }

        /// <summary>
        /// Routes Lua's print to the console, one line a call. Later calls do nothing.
        /// </summary>
        public void Start()
        {
            if (started)
                return;
            lua.RegisterFunction("__WriteLine", null, typeof(Console).GetMethod("WriteLine", new Type[] { typeof(string) }));
            lua.DoString("print = function(...) local t = {} for i = 1, select('#', ...) do t[i] = tostring((select(i, ...))) end __WriteLine(table.concat(t, '\\t')) end", "LuaState.Start");
            started = true;
        }

        public void DoString(string chunk, string chunkName)
        {
            lua.DoString(chunk, chunkName);
        }

        /// <summary>
        /// Null when no function has that name; beLogMiss logs the miss.
        /// </summary>
        public LuaFunction GetFunction(string name, bool beLogMiss)
        {
            NLua.LuaFunction func = lua[name] as NLua.LuaFunction;
            if (func == null)
            {
                if (beLogMiss)
                    Debug.LogError("Lua function " + name + " not exists");
                return null;
            }
            return new LuaFunction(func);
        }
    }

    public class LuaFunction
    {
        private NLua.LuaFunction func;

        public LuaFunction(NLua.LuaFunction func)
        {
            this.func = func;
        }

        public object[] Call(params object[] args)
        {
            return func.Call(args);
        }
    }

    public static class LuaBinder
    {
        /// <summary>
        /// NLua reaches C# by reflection, so binding opens the CLR package to Lua.
        /// </summary>
        public static void Bind(LuaState state)
        {
            state.lua.LoadCLRPackage();
        }
    }
}
