/*
 * Forwards sample push/pop, named value logging and field registration to named Lua functions
 * through LuaManager, and serves as the IUWAAPI object handed to WELVANOEngine. Init must succeed
 * before anything reaches Lua: every other forwarding method checks _inited and silently does
 * nothing until it is set. Enable runs Init if needed and then installs the shared Instance, while
 * Disable clears it.
 */
using System;
using UnityEngine;

namespace RENVIRA
{
    class WELVANOEngineProxy : IUWAAPI
    {
        public static readonly WELVANOEngineProxy Instance = new WELVANOEngineProxy();

        /// <summary>
        /// Set only after APIInit returns, so no forwarding method reaches Lua before the Lua side
        /// has been given the supported types.
        /// </summary>
        bool _inited = false;

        public WELVANOEngineProxy(){
        }

        /// <summary>
        /// A second call returns at once, so LuaManager.Init and APIInit run at most once; because
        /// _inited is set last, an exception from either leaves it false and a later call tries
        /// again.
        /// </summary>
        public void Init(){
            if (_inited)
                return;
            LuaManager.Init();
            LuaManager.LuaFunc["APIInit"].Call(RegisterValue.SupportedTypes);
            _inited = true;
        }
        
        /// <summary>
        /// Installs the static Instance rather than this object.
        /// </summary>
        public void Enable(){
            if (!_inited)
                Init();
            if (_inited)
                WELVANOEngine.Set(Instance);
        }
        
        public void Disable(){
            if (_inited)
                WELVANOEngine.Set(null);
        }
        
        public void PushSample(string sampleName){

            if (_inited){
                LuaManager.LuaFunc["APIPushSample"].Call(sampleName);
            }
        }
        
        public void PopSample(){
            if (_inited){
                LuaManager.LuaFunc["APIPopSample"].Call();
            }
        }

        /// <summary>
        /// The trailing code tells APILogValue the value's type: float is 1, bool 2, int 3; a null
        /// or empty name is dropped.
        /// </summary>
        public void LogValue(string valueName, float value){
            if (_inited && !string.IsNullOrEmpty(valueName)){
                LuaManager.LuaFunc["APILogValue"].Call(valueName,value,1);
            } 
        }

        public void LogValue(string valueName, bool value){
            if (_inited && !string.IsNullOrEmpty(valueName)){
                LuaManager.LuaFunc["APILogValue"].Call(valueName,value,2);
            } 
        }

        public void LogValue(string valueName, int value){
            if (_inited && !string.IsNullOrEmpty(valueName)){
                LuaManager.LuaFunc["APILogValue"].Call(valueName,value,3);
            } 
        }

        /// <summary>
        /// A Vector3 goes to a separate Lua function as three floats, so (1, 2, 3) arrives as name,
        /// 1, 2, 3.
        /// </summary>
        public void LogValue(string valueName, Vector3 value){
            if (_inited && !string.IsNullOrEmpty(valueName)){
                LuaManager.LuaFunc["APILogValueV"].Call(valueName,value.x,value.y,value.z);
            } 
        }

        /// <summary>
        /// Registers a field by type with no object or instance name; it is forwarded only when
        /// RegisterValue.Init returns true.
        /// </summary>
        public void Register(Type classType, string fieldName, float updateInterval){
            if (!_inited)
                return;
            RegisterValue registerValue = new RegisterValue ();
            if (registerValue.Init (null, classType, fieldName, null, updateInterval))
				LuaManager.LuaFunc["APIRegister"].Call(registerValue);
        }

        /// <summary>
        /// Registers a field on a given object under instanceName, passing no type; again forwarded
        /// only if RegisterValue.Init accepts it.
        /// </summary>
        public void Register(object classObj, string instanceName, string fieldName, float updateInterval){
            if (!_inited)
                return;
            RegisterValue registerValue = new RegisterValue ();
            if (registerValue.Init (classObj, null, fieldName, instanceName, updateInterval))
            LuaManager.LuaFunc["APIRegister"].Call(registerValue);
        }
    }
}
