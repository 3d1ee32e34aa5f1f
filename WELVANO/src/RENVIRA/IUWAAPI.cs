/*
 * Declares, without implementing them, the calls a profiling reporter must accept: a sample push
 * and pop, four value-logging overloads, and two ways to register a field with an update interval.
 */
using System;
using UnityEngine;

namespace RENVIRA
{
    /// <summary>
    /// The profiling calls that a reporter installed in WELVANOEngine receives.
    /// </summary>
    public interface IUWAAPI
    {
        void PushSample(string sampleName);
        void PopSample();
        void LogValue(string valueName, float value);
        void LogValue(string valueName, bool value);
        void LogValue(string valueName, int value);
        void LogValue(string valueName, Vector3 value);
        void Register(Type classType, string fieldName, float updateInterval);
        /// <summary>
        /// This overload names a field on a given object with an instance name, where the one above
        /// names a field on a type.
        /// </summary>
        void Register(object classObj, string instanceName, string fieldName, float updateInterval);
    }
}
