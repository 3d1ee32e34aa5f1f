/*
 * Hides the LuaInterface LuaState and LuaFunction behind two small interfaces, so callers can
 * create one Lua state, run code and call named functions without LuaInterface types. The shared
 * Instance builds its state in Init; GetLuaFunction, Start and DoString use LuaMgr directly and so
 * need Init to have run first.
 */
using LuaInterface;

namespace WELVANO
{
    public class WelvanoLuaMgrAdapter : IWelvanoLuaMgr {
        public static readonly WelvanoLuaMgrAdapter Instance = new WelvanoLuaMgrAdapter();
        
        private LuaState LuaMgr;
        
        public WelvanoLuaMgrAdapter(){
        }

        public void Init(){
            // Only the first call builds the state: GC logging is turned off, the state is
            // started, then LuaBinder.Bind registers the bindings.
            if (LuaMgr == null){
                LuaMgr = new LuaState();
                LuaMgr.LogGC = false;
                LuaMgr.Start();

                LuaBinder.Bind(LuaMgr);
            }
        }

        /// <summary>
        /// Wraps a new adapter around each lookup, passing true as GetFunction's second argument;
        /// nothing is cached.
        /// </summary>
        public IWelvanoLuaFunc GetLuaFunction(string funcName){
            return new WelvanoLuaFuncAdapter(LuaMgr.GetFunction(funcName, true));
        }

        /// <summary>
        /// Starts the existing state again; Init has already started it once.
        /// </summary>
        public void Start(){
            LuaMgr.Start();
        }

        public void DoString(string content){
            LuaMgr.DoString(content, "LuaState.DoString");
        }
    }

    public interface IWelvanoLuaMgr{
        // Init state
        void Init();
        void Start();
        void DoString(string content);
        IWelvanoLuaFunc GetLuaFunction(string funcName);
    }

    public class WelvanoLuaFuncAdapter : IWelvanoLuaFunc {
        private LuaFunction LuaFunc;

        public WelvanoLuaFuncAdapter(LuaFunction luaFunc){
            LuaFunc = luaFunc;
        }

        /// <summary>
        /// Each argument goes to the Lua function as its own parameter.
        /// </summary>
        public void Call(params object[] args){
            LuaFunc.Call(args);
        }
    }

    public interface IWelvanoLuaFunc{
        void Call(params object[] args);
    }
}
