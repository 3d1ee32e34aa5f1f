/*
 * Forwards the game's profiling calls (sample push and pop, value logging and field registration)
 * to the IUWAAPI reporter last passed to Set. That reporter is kept in one static field that every
 * method reads. Each method checks that field for null first, so a call made before Set, or after
 * Set(null), does nothing and raises no error. This class keeps no sample stack of its own, so
 * pairing each PushSample with a PopSample is left to the caller and the reporter.
 */
using System;
using UnityEngine;

namespace RENVIRA
{
    /// <summary>
    /// The game's entry to the profiler. Each call goes to the active reporter, and does nothing
    /// while none is set.
    /// </summary>
    public static class WELVANOEngine
    {
        static IUWAAPI _api = null;

        /// <summary>
        /// Installs the active reporter; null removes it.
        /// </summary>
        public static void Set(IUWAAPI api){
            _api = api;
        }

        /// <summary>
        /// Opens a named sample that the next PopSample closes. In RuntimeTests, pushing Outer then
        /// Inner and popping twice records Inner first, then Outer.
        /// </summary>
        public static void PushSample(string sampleName){
            if (_api != null)
                _api.PushSample(sampleName);
        }

        public static void PopSample(){
            if (_api != null)
                _api.PopSample();
        }

        public static void LogValue(string valueName, float value){
            if (_api != null)
                _api.LogValue(valueName, value);
        }

        public static void LogValue(string valueName, bool value){
            if (_api != null)
                _api.LogValue(valueName, value);
        }

        public static void LogValue(string valueName, int value){
            if (_api != null)
                _api.LogValue(valueName, value);
        }

        public static void LogValue(string valueName, Vector3 value){
            if (_api != null)
                _api.LogValue(valueName, value);
        }

        public static void Register(Type classType, string fieldName, float updateInterval){
            if (_api != null)
                _api.Register(classType, fieldName, updateInterval);
        }

        /// <summary>
        /// Unlike the Type overload, this one reads the field from one object and labels it with
        /// instanceName.
        /// </summary>
        public static void Register(object classObj, string instanceName, string fieldName, float updateInterval){
            if (_api != null)
                _api.Register(classObj, instanceName, fieldName, updateInterval);
        }
    }
}
