/*
 * Draws an editor window that checks the project's player and build settings for the WELVANO
 * target reported by WELVANOTools, rewrites them, checks that the plugin libraries are present,
 * and offers a build once all of this passes. OnGUI calls the sections in a fixed order on every
 * repaint: the key check, build settings, plugins, then start build. The build settings and
 * plugins sections store their results in the static flags bBuildSettingsDone and bPluginsDone.
 * The start build section reads those flags in the same pass, so it must run after the other two.
 * Most controls write their value straight back to PlayerSettings or EditorUserBuildSettings on
 * every repaint, so the window applies the settings as well as showing them.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WELVANO
{
    /// <summary>
    /// All state lives in static fields, so every instance of the window shares it and it outlives
    /// closing and reopening the window.
    /// </summary>
    public class WELVANOChecker : EditorWindow
    {
        // Build Settings
        private static ScriptBackend eScriptBackend = ScriptBackend.Unknown;
        private static WELVANOTarget eWELVANOTarget = WELVANOTarget.Unsupported;
        private static StrippingLevel eStrippingLevel = StrippingLevel.Disabled;
        private static bool bStripEngineCode = false;

        private static bool bDevelopmentBuild = false;

        // Plugins Settings
        private static bool bNativeLibIncluded = false;
        private static bool bManagedLibIncluded = false;

        /// <summary>
        /// Both flags are written during each OnGUI pass by CheckBuildSettingsGUI and
        /// CheckPluginsSettingsGUI, and ShowStartBuildGUI reads them later in that pass.
        /// </summary>
        private static bool bBuildSettingsDone = false;
        private static bool bPluginsDone = false;

        /// <summary>
        /// Mono2x and IL2CPP match the names looked up by reflection in
        /// UnityEditor.ScriptingImplementation. Unknown stays in place until a read matches one of
        /// those two names.
        /// </summary>
        private enum ScriptBackend
        {
            Mono2x = 0,
            IL2CPP = 1,
            Unknown = 2
        }

        /// <summary>
        /// Refreshed from PlayerPrefs each time WelvanoKeyError runs, and then shown by
        /// CheckWelvanoKey.
        /// </summary>
        private static string welvanoKey = "";


        /// <summary>
        /// Cached by CheckBuildSettingsGUI so the Auto Config button can clear the property later.
        /// It stays null until an iPhone target on a 5.x editor reaches the lookup.
        /// </summary>
        private static PropertyInfo bStripEngineCodeProperty = null;

        /// <summary>
        /// Seeds the static fields before the window opens, although OnGUI reads the same settings
        /// again on every pass.
        /// </summary>
        [MenuItem("Garsario/WELVANO")]
		private static void ShowWELVANOChecker()
        {
            eWELVANOTarget = WELVANOTools.Target;
            eStrippingLevel = PlayerSettings.strippingLevel;
            bDevelopmentBuild = EditorUserBuildSettings.development;

            //Show existing window instance. If one doesn't exist, make one
            EditorWindow.GetWindow(typeof(WELVANOChecker), false, "WELVANOTools");
        }


        /// <summary>
        /// Returns null when the key passes, or the message for the first check that fails. The
        /// checks run in order: missing or empty, then letters and digits only, then exactly 43
        /// characters. For example, a 42-character alphanumeric key passes the first two checks and
        /// fails on length, while a 43-character key containing a dash fails on characters.
        /// </summary>
        public string WelvanoKeyError()
        {

            // Also stores the key in the static field, so the caller can display it after this
            // call returns.
            welvanoKey = PlayerPrefs.HasKey("uwakey") ? PlayerPrefs.GetString("uwakey") : "";

            if (welvanoKey.Equals("")) {
                return "Please add your WELVANO Key before you submit！";
            } else if (!Regex.IsMatch(welvanoKey, "^[A-Za-z0-9]+$",RegexOptions.None)) {
                return "WELVANO Key should contains only digits and letters. Please check the welvano key.";
            } else if (welvanoKey.Length != 43) {
                return "WELVANO Key should be a string with 43 characters. Please check the welvano key.";
            }
            return null;
        }

        private void CheckWelvanoKey() {


            EditorGUILayout.BeginVertical("AS TextArea", GUILayout.MinHeight(10f));
            EditorGUILayout.LabelField("WELVANO Key", EditorStyles.boldLabel);

            // Must run before the label below, because this call is what loads welvanoKey.
            string error = WelvanoKeyError();
            
            EditorGUILayout.LabelField(welvanoKey);

            if (error != null) EditorGUILayout.HelpBox(error, MessageType.Error);

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// On each pass this reads the current settings, draws editable controls, writes the
        /// results back, and derives bBuildSettingsDone from the stripping level, the development
        /// flag and the backend.
        /// </summary>
        private void CheckBuildSettingsGUI()
        {
            eWELVANOTarget = WELVANOTools.Target;
            EditorGUILayout.BeginVertical("AS TextArea", GUILayout.MinHeight(10f));
            EditorGUILayout.LabelField("Build Settings", EditorStyles.boldLabel);

            // Script Backend
            if (eWELVANOTarget == WELVANOTarget.iPhone || eWELVANOTarget == WELVANOTarget.iPhone_SLua || eWELVANOTarget == WELVANOTarget.iPhone_ULua)
            {
                // The backend is reached by reflection through PlayerSettings.GetPropertyInt and
                // SetPropertyInt for the iOS group. If any of the three lookups returns null, the
                // control is skipped.
                if(Application.unityVersion.StartsWith("5"))
                {
                    Type scriptImplType = Assembly.GetAssembly(typeof(Editor)).GetType("UnityEditor.ScriptingImplementation");
                    MethodInfo getScriptingBackend = typeof(PlayerSettings).GetMethod("GetPropertyInt", new Type[] { typeof(string), typeof(BuildTargetGroup) });
                    MethodInfo setScriptingBackend = typeof(PlayerSettings).GetMethod("SetPropertyInt", new Type[] { typeof(string), typeof(int), typeof(BuildTargetGroup) });
                    if (scriptImplType != null && setScriptingBackend != null && getScriptingBackend != null)
                    {
                        System.Object scriptingBackend = getScriptingBackend.Invoke(null, new object[] { "ScriptingBackend", BuildTargetGroup.iOS });
                        if (scriptingBackend != null)
                        {
                            // The stored int is compared with the enum values named IL2CPP and
                            // Mono2x. Any other value leaves eScriptBackend unchanged.
                            if (int.Parse(scriptingBackend.ToString()) == (int)Enum.Parse(scriptImplType, "IL2CPP", true))
                            {
                                eScriptBackend = ScriptBackend.IL2CPP;
                            }
                            else if (int.Parse(scriptingBackend.ToString()) == (int)Enum.Parse(scriptImplType, "Mono2x", true))
                            {
                                eScriptBackend = ScriptBackend.Mono2x;
                            }
                            
                            // The chosen value is written back on every pass. If Unknown is
                            // picked, beScriptBackend stays 0 and 0 is the value written.
                            eScriptBackend = (ScriptBackend)EditorGUILayout.EnumPopup("Script Backend", eScriptBackend);
                            int beScriptBackend = 0;
                            if (eScriptBackend == ScriptBackend.IL2CPP)
                            {
                                beScriptBackend = (int)Enum.Parse(scriptImplType, "IL2CPP", true);
                            }
                            else if (eScriptBackend == ScriptBackend.Mono2x)
                            {
                                beScriptBackend = (int)Enum.Parse(scriptImplType, "Mono2x", true);
                            }
                            setScriptingBackend.Invoke(null, new object[] { "ScriptingBackend", beScriptBackend, BuildTargetGroup.iOS });
                            if (eScriptBackend != ScriptBackend.Mono2x)
                            {
                                EditorGUILayout.HelpBox("In IL2CPP mode, the GC Alloc of each function will not be recorded by Unity, so the Mono2x is highly recommended", MessageType.Info);
                            }
                        }
                    }
                }
                else if (eWELVANOTarget == WELVANOTarget.iPhone || eWELVANOTarget == WELVANOTarget.iPhone_SLua || eWELVANOTarget == WELVANOTarget.iPhone_ULua)
                {
                    EditorGUILayout.HelpBox("In IL2CPP mode, the GC Alloc of each function will not be recorded by Unity, so the Mono2x is highly recommended", MessageType.Info);
                }
            }

            // Strip engine code
            if (eWELVANOTarget == WELVANOTarget.iPhone || eWELVANOTarget == WELVANOTarget.iPhone_SLua || eWELVANOTarget == WELVANOTarget.iPhone_ULua)
            {
                if (Application.unityVersion.StartsWith("5"))
                {
                    // The toggle appears only when the backend is IL2CPP and the property exists.
                    // It reads the setting, edits it and writes it back within one pass.
                    bStripEngineCodeProperty = typeof(PlayerSettings).GetProperty("stripEngineCode");
                    if (eScriptBackend == ScriptBackend.IL2CPP && bStripEngineCodeProperty != null)
                    {
                        bStripEngineCode = (bool)bStripEngineCodeProperty.GetValue(null, null);
                        bStripEngineCode = EditorGUILayout.Toggle("Strip Engine Code", bStripEngineCode);
                        bStripEngineCodeProperty.SetValue(null, bStripEngineCode, null);

                        if (bStripEngineCode)
                        {
                            EditorGUILayout.HelpBox("Strip Engine Code should be disabled", MessageType.Info);
                        }
                    }
                }
            }

            // Stripping Level
            eStrippingLevel = PlayerSettings.strippingLevel;
            eStrippingLevel = (StrippingLevel)EditorGUILayout.EnumPopup("Stripping Disabled", eStrippingLevel);
            PlayerSettings.strippingLevel = eStrippingLevel;

            if (eStrippingLevel != StrippingLevel.Disabled)
            {
                // 开启了Strip优化的话，方法列表可能被截断，从而导致一些没被调用的C#方法在运行时没有实时编译造成 ExecutionEngineException，所以要关闭Strip优化
                // 但是目前ANDROID可以正常profiling，不受影响
                EditorGUILayout.HelpBox("Stripping level should be \"Disabled\"", MessageType.Info);
            }

            // Development Build
            bDevelopmentBuild = EditorUserBuildSettings.development;
            bDevelopmentBuild = EditorGUILayout.Toggle("Development Build", bDevelopmentBuild);
            EditorUserBuildSettings.development = bDevelopmentBuild;

            if (!bDevelopmentBuild) 
            {
                EditorGUILayout.HelpBox("Development Build should be enabled ", MessageType.Info);
            }

            // Trace of the backend term: Mono2x or Unknown makes the first half true whatever the
            // stripping setting is, while IL2CPP passes only when bStripEngineCode is false. The
            // graphics and Android steps below do not affect this result.
            bBuildSettingsDone = (eStrippingLevel == StrippingLevel.Disabled
                                && bDevelopmentBuild
                                && (!(eScriptBackend != ScriptBackend.Mono2x && eScriptBackend != ScriptBackend.Unknown) || (eScriptBackend == ScriptBackend.IL2CPP && !bStripEngineCode)) // 如果是选用mono，那么无所谓 strip engine code 是否开启了，如果选择 IL2CPP，strip engine code 必须关闭
                                );


            // metal之类
            if (eWELVANOTarget == WELVANOTarget.OSX || eWELVANOTarget == WELVANOTarget.iPhone || eWELVANOTarget == WELVANOTarget.iPhone_SLua || eWELVANOTarget == WELVANOTarget.iPhone_ULua)
            {
                // Whether these methods exist decides the path: when they are found the API list
                // is edited, and otherwise the older targetIOSGraphics property is used. Every
                // call passes the iOS build target, including when the WELVANO target is OSX.
                MethodInfo setGraphicsAPIsMethod = typeof(PlayerSettings).GetMethod("SetGraphicsAPIs");
                MethodInfo getGraphicsAPIsMethod = typeof(PlayerSettings).GetMethod("GetGraphicsAPIs");
                MethodInfo setUseDefaultGraphicsAPIsMethod = typeof(PlayerSettings).GetMethod("SetUseDefaultGraphicsAPIs");
                MethodInfo getUseDefaultGraphicsAPIsMethod = typeof(PlayerSettings).GetMethod("GetUseDefaultGraphicsAPIs");
 
                Type graphicsDeviceType = Assembly.GetAssembly(typeof(GameObject)).GetType("UnityEngine.Rendering.GraphicsDeviceType");
                if (setGraphicsAPIsMethod != null && graphicsDeviceType != null && setUseDefaultGraphicsAPIsMethod != null)
                {
                    Array graphicsAPIs = null;
                    // When default APIs are on, they are switched off and the list becomes
                    // OpenGLES3 followed by OpenGLES2. Otherwise the current list keeps its order
                    // with every Metal entry removed, so [Metal, OpenGLES3] becomes [OpenGLES3].
                    if ((bool)getUseDefaultGraphicsAPIsMethod.Invoke(null, new object[] { (BuildTarget)Enum.Parse(typeof(BuildTarget), "iOS", true) }))
                    {
                        setUseDefaultGraphicsAPIsMethod.Invoke(null, new object[] { (BuildTarget)Enum.Parse(typeof(BuildTarget), "iOS", true), false });
                        graphicsAPIs = Array.CreateInstance(graphicsDeviceType, 2);
                        graphicsAPIs.SetValue(Enum.Parse(graphicsDeviceType, "OpenGLES3", true), 0);
                        graphicsAPIs.SetValue(Enum.Parse(graphicsDeviceType, "OpenGLES2", true), 1);
                    }
                    else
                    {
                        Array currentGraphicsAPIs = getGraphicsAPIsMethod.Invoke(null, new object[] { (BuildTarget)Enum.Parse(typeof(BuildTarget), "iOS", true) }) as Array;
                        List<object> tempList = new List<object>();
                        foreach (object api in currentGraphicsAPIs)
                        {
                            if (!api.Equals(Enum.Parse(graphicsDeviceType, "Metal", true)))
                            {
                                tempList.Add(api);
                            }
                        }
                        // A typed array of graphicsDeviceType is built because the reflected
                        // setter expects that element type, and a plain object array would not
                        // convert.
                        graphicsAPIs = Array.CreateInstance(graphicsDeviceType, tempList.Count);
                        for (int i = 0; i < tempList.Count; i++)
                        {
                            graphicsAPIs.SetValue(tempList[i], i);
                        }
                    }

                    setGraphicsAPIsMethod.Invoke(null, new object[] { (BuildTarget)Enum.Parse(typeof(BuildTarget), "iOS", true), graphicsAPIs });
                    EditorGUILayout.HelpBox("Auto Graphics API is disabled.\nMetal is excluded from Graphics API list.", MessageType.Info);
                }
                else //adapt to <5.x
                {
                    // The value 2 is written only when the current value differs. The help box is
                    // shown either way.
                    PropertyInfo targetIOSGraphics = typeof(PlayerSettings).GetProperty("targetIOSGraphics");
                    if (targetIOSGraphics != null)
                    {
                        int apiValue = (int)targetIOSGraphics.GetValue(null, null);
                        if (apiValue != 2)
                        {
                            targetIOSGraphics.SetValue(null, 2, null);
                        }
                    }
                    EditorGUILayout.HelpBox("Graphics API is forced to be gles 2.0", MessageType.Info);
                }
            }

            if (eWELVANOTarget == WELVANOTarget.Android || eWELVANOTarget == WELVANOTarget.Android_GoogleCardboard || eWELVANOTarget == WELVANOTarget.Android_Oculus)
            {
                // Forced on every pass for the three Android targets, whatever the user has chosen
                // elsewhere.
                PlayerSettings.Android.forceSDCardPermission = true;
                EditorGUILayout.HelpBox("Write Access is forced to be External(SDCard)", MessageType.Warning);
            }

            if(!bBuildSettingsDone)
            {
                GUI.backgroundColor = Color.red;
                // Auto Config writes the settings directly, and the flags are recalculated from
                // them on the next repaint. The backend and graphics settings are left as they
                // are.
                if (GUILayout.Button("Auto Config"))
                {
                    PlayerSettings.strippingLevel = StrippingLevel.Disabled;
                    EditorUserBuildSettings.development = true;
                    if (bStripEngineCodeProperty != null)
                    {
                        bStripEngineCodeProperty.SetValue(null, false, null);
                    }
                }
                GUI.backgroundColor = Color.white;
            }
            else
            {
               WELVANOTools.ShowDisabledDone();
            }
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Asks WELVANOTools for the missing native and managed libraries of the current target. An
        /// empty list means every library is present.
        /// </summary>
        private void CheckPluginsSettingsGUI()
        {
            eWELVANOTarget = WELVANOTools.Target;
            EditorGUILayout.BeginVertical("AS TextArea", GUILayout.MinHeight(10f));
            EditorGUILayout.LabelField("Plugins Settings", EditorStyles.boldLabel);
            // Display only: the returned choice is discarded, so the target cannot be changed
            // here.
            EditorGUILayout.EnumPopup("Build Target", eWELVANOTarget);
            
            // An unsupported target ends this section early, with bPluginsDone cleared so that a
            // value from an earlier frame does not offer a build.
            if(eWELVANOTarget == WELVANOTarget.Unsupported)
            {
                bPluginsDone = false;
                GUI.backgroundColor = Color.red;
                GUILayout.Button("This platform is currently not supported!");
                GUI.backgroundColor = Color.white;
                EditorGUILayout.EndVertical();
                return;
            }

            // Native Plugins
            List<string> nativeLibMissingList = WELVANOTools.CheckNativePlugin(eWELVANOTarget);
            // A null list counts as not included, and so does any non-empty list.
            if (nativeLibMissingList != null && nativeLibMissingList.Count == 0)
                bNativeLibIncluded = true;
            else
                bNativeLibIncluded = false;

            // The disabled group turns both toggles into read-only status indicators.
            EditorGUI.BeginDisabledGroup(true);
            EditorGUILayout.Toggle("Native Plugins", bNativeLibIncluded);
            if (!bNativeLibIncluded)
            {
                StringBuilder libInfo = new StringBuilder("Lost native library(ies) :");
                for(int i = 0;i < nativeLibMissingList.Count;i++)
                {
                    libInfo.Append("\n").Append(nativeLibMissingList[i]);
                }
                EditorGUILayout.HelpBox(libInfo.ToString(), MessageType.Info);
            }
            List<string> managedLibMissingList = WELVANOTools.CheckManagedPlugin(eWELVANOTarget);
            if (managedLibMissingList != null && managedLibMissingList.Count == 0)
                bManagedLibIncluded = true;
            else
                bManagedLibIncluded = false;

            EditorGUILayout.Toggle("Managed Plugins", bManagedLibIncluded);
            if (!bManagedLibIncluded)
            {
                StringBuilder libInfo = new StringBuilder("Lost managed library(ies) :");
                for(int i = 0;i < managedLibMissingList.Count;i++)
                {
                    libInfo.Append("\n").Append(managedLibMissingList[i]);
                }
                EditorGUILayout.HelpBox(libInfo.ToString(), MessageType.Info);
            }
            EditorGUI.EndDisabledGroup();

            // Both libraries must be present for the plugins section to count as done.
            bPluginsDone = (bNativeLibIncluded && bManagedLibIncluded);
            if(!bPluginsDone)
            {
                // Tips
                GUI.backgroundColor = Color.red;
                // This button has no click handler; it only displays the advice.
                GUILayout.Button("Re-import the WELVANO package.");
                GUI.backgroundColor = Color.white;
            }
            else
            {
                WELVANOTools.ShowDisabledDone();
            }

            EditorGUILayout.EndVertical();
        }

        void ShowManualStepsGUI()
        {
            EditorGUILayout.BeginVertical("AS TextArea", GUILayout.MinHeight(10f));
            EditorGUILayout.LabelField("Manual Steps", EditorStyles.boldLabel);
            GUILayout.Label("Follow the steps listed in the document.");
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// canBuild comes from WELVANOTools.CanBuildWELVANOPlayer. With both flags true and
        /// canBuild false, only the manual-build text appears. With both flags true and canBuild
        /// true, the build button is offered. If either flag is false, the red not-ready button
        /// appears.
        /// </summary>
        void ShowStartBuildGUI(bool canBuild)
        {
            EditorGUILayout.BeginVertical("AS TextArea", GUILayout.MinHeight(10f));
            EditorGUILayout.LabelField("Start Build", EditorStyles.boldLabel);
            if(!canBuild && bBuildSettingsDone && bPluginsDone)
            {
                GUILayout.Label("Now, you can build the player manually.");
            }
            else if (bBuildSettingsDone && bPluginsDone)
            {
                EditorGUILayout.BeginVertical();
                EditorGUILayout.BeginHorizontal();
                GUILayout.Label("Now, you can build manually or ");
                // The button is evaluated first, so it is always drawn. A click while a player
                // build is running does nothing.
                if (GUILayout.Button("build here") && !BuildPipeline.isBuildingPlayer)
                {
                    // Queued on delayCall so the build starts after this GUI pass rather than
                    // during it.
                    EditorApplication.delayCall += WELVANOTools.BuildWELVANOPlayer;
                }
                EditorGUILayout.EndHorizontal();
                GUILayout.Label("The player can be found in WELVANO_Builds/");
                EditorGUILayout.EndVertical();
            }
            else
            {
                // Tips
                GUI.backgroundColor = Color.red;
                GUILayout.Button("Not ready to build.");
                GUI.backgroundColor = Color.white;
            }
            GUILayout.Space(5f);
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Static, so every window instance shares the same scroll position.
        /// </summary>
        private static Vector2 scrollPosition = Vector2.zero;

        /// <summary>
        /// The Begin and End layout calls must stay paired. Each section closes its own vertical
        /// group, including the early return in the plugins section, so an unmatched call in any
        /// section breaks the layout of the whole window.
        /// </summary>
        void OnGUI()
        {
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);

            EditorGUILayout.LabelField("Configuration", EditorStyles.boldLabel);

            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(5f);

            EditorGUILayout.BeginVertical();

            CheckWelvanoKey();

            GUILayout.Space(5f);

            // Build Settings
            CheckBuildSettingsGUI();

            GUILayout.Space(5f);

            // Plugins Settings
            CheckPluginsSettingsGUI();

            GUILayout.Space(5f);

            // Start build
            ShowStartBuildGUI(WELVANOTools.CanBuildWELVANOPlayer());

            EditorGUILayout.EndVertical();
            GUILayout.Space(5f);

            EditorGUILayout.EndHorizontal();


            GUILayout.EndScrollView();
        }
    }
}
