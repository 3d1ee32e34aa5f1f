/*
 * Works out which WELVANO build variant the editor is set up for, and builds a player for that
 * variant. Target maps Unity's active build target to a platform. It then picks a variant by
 * checking, in a fixed order, whether that variant's managed wrapper files are present in the
 * project, and the editor's VR setting separates out the Oculus variants. Three static tables key
 * native plugin paths, managed wrapper paths and output extensions by variant, and the Check
 * methods report which listed paths are missing on disk. The menu command validates through
 * CanBuildWELVANOPlayer, then builds the enabled scenes into a per-variant folder.
 */
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;
using UnityEditor;

namespace  WELVANO
{
    /// <summary>
    /// Lists every platform and plugin-variant pair that Target can report; each value except
    /// Unsupported is a key in all three path and extension tables below.
    /// </summary>
    public enum WELVANOTarget
    {
        Android,
        Android_GoogleCardboard,
        Android_Oculus,
        Windows,
        Windows_Oculus,
        Windows_Deepoon,
        Windows_ThreeGlasses,
        Windows_Vive,
        iPhone,
        iPhone_SLua,
        iPhone_SLua089,
        iPhone_ToLua,
        iPhone_ULua,
        OSX,
        OSX_SLua,
        OSX_ToLua,
        OSX_ULua,
        /// <summary>
        /// Reported for every build target not handled in Target; it has no table entries, so of
        /// the table readers only the Check methods accept it, and they return null.
        /// </summary>
        Unsupported
    }

    public static class WELVANOTools
    {
        /// <summary>
        /// Recomputed on every read: each access may test several sets of files on disk and read
        /// the VR setting, so callers that read it repeatedly repeat that work. Within a platform
        /// the first variant whose managed files are all present wins, so when files for several
        /// variants exist the earlier check decides; for example, on Windows the Vive files take
        /// precedence over the Deepoon files.
        /// </summary>
        public static WELVANOTarget Target
        {
            get
            {
                switch (EditorUserBuildSettings.activeBuildTarget)
                {
                    case BuildTarget.Android:
                        // Cardboard files are tested before the VR setting, so a project holding
                        // the Android_GoogleCardboard wrapper files reports that variant even with
                        // virtual reality support turned on; otherwise the VR setting alone
                        // selects Android_Oculus.
                        return ( CheckTargetBuild(WELVANOTarget.Android_GoogleCardboard) ) ? WELVANOTarget.Android_GoogleCardboard : ( CheckOculusBuild() ) ? WELVANOTarget.Android_Oculus : WELVANOTarget.Android;
                    case BuildTarget.iPhone:
                        if ( CheckTargetBuild(WELVANOTarget.iPhone_SLua) ) return WELVANOTarget.iPhone_SLua;
                        if ( CheckTargetBuild(WELVANOTarget.iPhone_SLua089) ) return WELVANOTarget.iPhone_SLua089;
                        if ( CheckTargetBuild(WELVANOTarget.iPhone_ULua) ) return WELVANOTarget.iPhone_ULua;
                        if ( CheckTargetBuild(WELVANOTarget.iPhone_ToLua) ) return WELVANOTarget.iPhone_ToLua;
                        return WELVANOTarget.iPhone;
                    case BuildTarget.StandaloneWindows:
                    case BuildTarget.StandaloneWindows64:
                        if ( CheckTargetBuild(WELVANOTarget.Windows_Vive) ) return WELVANOTarget.Windows_Vive;
                        if ( CheckTargetBuild(WELVANOTarget.Windows_Deepoon) ) return WELVANOTarget.Windows_Deepoon;
                        if ( CheckTargetBuild(WELVANOTarget.Windows_ThreeGlasses) ) return WELVANOTarget.Windows_ThreeGlasses;
                        // Oculus is chosen only after none of the three headset-specific wrapper
                        // sets is found, and it depends on the VR setting rather than on files.
                        return ( CheckOculusBuild() ) ? WELVANOTarget.Windows_Oculus : WELVANOTarget.Windows;
                    case BuildTarget.StandaloneOSXIntel:
                    case BuildTarget.StandaloneOSXUniversal:
                    case BuildTarget.StandaloneOSXIntel64:
                        // The OSX checks follow the iPhone order minus SLua089, which has no OSX
                        // variant, so OSX tests SLua, ULua, then ToLua.
                        if ( CheckTargetBuild(WELVANOTarget.OSX_SLua) ) return WELVANOTarget.OSX_SLua;
                        if ( CheckTargetBuild(WELVANOTarget.OSX_ULua) ) return WELVANOTarget.OSX_ULua;
                        if ( CheckTargetBuild(WELVANOTarget.OSX_ToLua) ) return WELVANOTarget.OSX_ToLua;
                        return WELVANOTarget.OSX;
                    default:
                        return WELVANOTarget.Unsupported;
                }
            }
        }

        /// <summary>
        /// Draws a green "Done" button inside a disabled group, so it shows a finished state but
        /// cannot be clicked; it must be called from GUILayout-based editor GUI code.
        /// </summary>
        public static void ShowDisabledDone()
        {
            EditorGUI.BeginDisabledGroup(true);
            GUI.backgroundColor = Color.green;
            GUILayout.Button("Done");
            // Sets the background back to white rather than to the colour in effect before the
            // call, so later controls in the same GUI pass are not tinted green.
            GUI.backgroundColor = Color.white;
            EditorGUI.EndDisabledGroup();
        }

    //-------------------------------------------------------WELVANO BUILD TOOLS-------------------------------------------------------
        private static Dictionary<WELVANOTarget, List<string>> nativeLibPath4Target = new Dictionary<WELVANOTarget, List<string>>()
        {
            { WELVANOTarget.Android,                        new List<string>() { "Assets/Plugins/Android/libs/armeabi-v7a/libuwa.so",      "Assets/Plugins/Android/libs/x86/libuwa.so" } },
            { WELVANOTarget.Android_GoogleCardboard,        new List<string>() { "Assets/Plugins/Android/libs/armeabi-v7a/libuwa.so",      "Assets/Plugins/Android/libs/x86/libuwa.so" } },
            { WELVANOTarget.Android_Oculus,                 new List<string>()   },

            { WELVANOTarget.Windows,                        new List<string>() { "Assets/Plugins/x86/welvano.dll",                             "Assets/Plugins/x86_64/welvano.dll" } },
            { WELVANOTarget.Windows_Oculus,                 new List<string>() { "Assets/Plugins/x86/welvano.dll",                             "Assets/Plugins/x86_64/welvano.dll" } },
            { WELVANOTarget.Windows_Deepoon,                new List<string>() { "Assets/Plugins/x86/welvano.dll",                             "Assets/Plugins/x86_64/welvano.dll" } },
            { WELVANOTarget.Windows_ThreeGlasses,           new List<string>() { "Assets/Plugins/x86/welvano.dll",                             "Assets/Plugins/x86_64/welvano.dll" } },
            { WELVANOTarget.Windows_Vive,                   new List<string>() { "Assets/Plugins/x86/welvano.dll",                             "Assets/Plugins/x86_64/welvano.dll" } },

            { WELVANOTarget.iPhone,                         new List<string>() { "Assets/Plugins/iOS/libuwa.a",     "Assets/Plugins/iOS/libulua.a", "Assets/Plugins/iOS/MyAppController.mm" } },
            { WELVANOTarget.iPhone_ULua,                    new List<string>() { "Assets/Plugins/iOS/libulua.a",    "Assets/Plugins/iOS/libuwa.a",  "Assets/Plugins/iOS/MyAppController.mm" } },
            { WELVANOTarget.iPhone_ToLua,                   new List<string>() { "Assets/Plugins/iOS/libuwa.a",                           "Assets/Plugins/iOS/MyAppController.mm" } },
            { WELVANOTarget.iPhone_SLua,                    new List<string>() { "Assets/Plugins/iOS/libuwa.a",                           "Assets/Plugins/iOS/MyAppController.mm" } },
            { WELVANOTarget.iPhone_SLua089,                 new List<string>() { "Assets/Plugins/iOS/libuwa.a",                           "Assets/Plugins/iOS/MyAppController.mm" } },

            { WELVANOTarget.OSX,                            new List<string>() { "Assets/Plugins/welvano.bundle",                              "Assets/Plugins/ulua.bundle" } },
            { WELVANOTarget.OSX_ULua,                       new List<string>() { "Assets/Plugins/welvano.bundle",                              "Assets/Plugins/ulua.bundle" } },
            { WELVANOTarget.OSX_ToLua,                      new List<string>() { "Assets/Plugins/welvano.bundle" } },
            { WELVANOTarget.OSX_SLua,                       new List<string>() { "Assets/Plugins/welvano.bundle" } }
        };

        /// <summary>
        /// Managed wrapper files per variant; Target uses these, through CheckTargetBuild, as the
        /// markers that identify which variant is installed. The iPhone and OSX entries list only a
        /// DLL, while the Android and Windows entries list a DLL plus its XML file.
        /// </summary>
        private static Dictionary<WELVANOTarget, List<string>> managedLibPath4Target = new Dictionary<WELVANOTarget, List<string>>()
        {
            { WELVANOTarget.Android,                        new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Android.dll",                 "Assets/WELVANO/Libs/WELVANOWrapper_Android.XML"                } },
            { WELVANOTarget.Android_GoogleCardboard,        new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Android_GoogleCardboard.dll","Assets/WELVANO/Libs/WELVANOWrapper_Android_GoogleCardboard.XML" } },
            { WELVANOTarget.Android_Oculus,                 new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Android_Oculus.dll",         "Assets/WELVANO/Libs/WELVANOWrapper_Android_Oculus.XML"         } },

            { WELVANOTarget.Windows,                        new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Windows.dll",                 "Assets/WELVANO/Libs/WELVANOWrapper_Windows.XML"                } },
            { WELVANOTarget.Windows_Oculus,                 new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Windows_Oculus.dll",          "Assets/WELVANO/Libs/WELVANOWrapper_Windows_Oculus.XML"         } },
            { WELVANOTarget.Windows_Deepoon,                new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Windows_Deepoon.dll",         "Assets/WELVANO/Libs/WELVANOWrapper_Windows_Deepoon.XML"        } },
            { WELVANOTarget.Windows_ThreeGlasses,           new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Windows_ThreeGlasses.dll",    "Assets/WELVANO/Libs/WELVANOWrapper_Windows_ThreeGlasses.XML"   } },
            { WELVANOTarget.Windows_Vive,                   new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_Windows_Vive.dll",            "Assets/WELVANO/Libs/WELVANOWrapper_Windows_Vive.XML"           } },

            { WELVANOTarget.iPhone,                         new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_All_iPhone.dll"                } },
            { WELVANOTarget.iPhone_ULua,                    new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_iPhone_ULua.dll"               } },
            { WELVANOTarget.iPhone_ToLua,                   new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_iPhone_ToLua.dll"              } },
            { WELVANOTarget.iPhone_SLua,                    new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_iPhone_SLua.dll"               } },
            { WELVANOTarget.iPhone_SLua089,                 new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_iPhone_SLua089.dll"            } },

            { WELVANOTarget.OSX,                            new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_All_OSX.dll"                   } },
            { WELVANOTarget.OSX_ULua,                       new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_OSX_ULua.dll"                  } },
            { WELVANOTarget.OSX_ToLua,                      new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_OSX_ToLua.dll"                 } },
            { WELVANOTarget.OSX_SLua,                       new List<string>() { "Assets/WELVANO/Libs/WELVANOWrapper_OSX_SLua.dll"                  } }
        };

        /// <summary>
        /// Output file extension appended to the project name by BuildWELVANOPlayer; OSX players
        /// are written as a .app bundle, and the iPhone entries are empty.
        /// </summary>
        private static Dictionary<WELVANOTarget, string> ext4Target = new Dictionary<WELVANOTarget, string>()
        {
            { WELVANOTarget.Android,                        ".apk" },
            { WELVANOTarget.Android_GoogleCardboard,        ".apk" },
            { WELVANOTarget.Android_Oculus,                 ".apk" },

            { WELVANOTarget.Windows,                        ".exe" },
            { WELVANOTarget.Windows_Oculus,                 ".exe" },
            { WELVANOTarget.Windows_Deepoon,                ".exe" },
            { WELVANOTarget.Windows_ThreeGlasses,           ".exe" },
            { WELVANOTarget.Windows_Vive,                   ".exe" },

            { WELVANOTarget.iPhone,                         "" },
            { WELVANOTarget.iPhone_SLua,                    "" },
            { WELVANOTarget.iPhone_SLua089,                 "" },
            { WELVANOTarget.iPhone_ToLua,                   "" },
            { WELVANOTarget.iPhone_ULua,                    "" },

            { WELVANOTarget.OSX,                            ".app" },
            { WELVANOTarget.OSX_SLua,                       ".app" },
            { WELVANOTarget.OSX_ToLua,                      ".app" },
            { WELVANOTarget.OSX_ULua,                       ".app" }
        };

        /// <summary>
        /// Returns a new list with the native paths first and then the managed ones, so changes to
        /// the result do not touch the tables. Reading both tables by indexer throws
        /// KeyNotFoundException for Unsupported, the one value without entries.
        /// </summary>
        public static List<string> GetNeededFile4Tartget(WELVANOTarget target)
        {
            List<string> _AllNeedLibPath = new List<string>();
            _AllNeedLibPath.AddRange(nativeLibPath4Target[target]);
            _AllNeedLibPath.AddRange(managedLibPath4Target[target]);
            return _AllNeedLibPath;
        }

        /// <summary>
        /// Returns null when the variant has no table entry, an empty list when every listed file
        /// exists, and otherwise the missing paths in table order, so callers must tell null apart
        /// from empty.
        /// </summary>
        public static List<string> CheckManagedPlugin(WELVANOTarget eWELVANOTarget)
        {
            List<string> missingLibPaths = new List<string>();

            if ( !managedLibPath4Target.ContainsKey(eWELVANOTarget) )
            {
                return null;
            }

            foreach ( string _sLibPath in managedLibPath4Target[eWELVANOTarget] )
            {
                if ( !File.Exists(_sLibPath) )
                {
                    missingLibPaths.Add(_sLibPath);
                }
            }

            return missingLibPaths;
        }

        /// <summary>
        /// Works like CheckManagedPlugin but on the native table; for Android_Oculus that list is
        /// empty, so the result is always an empty list.
        /// </summary>
        public static List<string> CheckNativePlugin(WELVANOTarget eWELVANOTarget)
        {
            List<string> missingLibPaths = new List<string>();

            if (!nativeLibPath4Target.ContainsKey(eWELVANOTarget))
            {
                return null;
            }

            foreach (string _sLibPath in nativeLibPath4Target[eWELVANOTarget])
            {
                if (!File.Exists(_sLibPath))
                {
                    // .bundle plugins on macOS are folders, and File.Exists is false for a folder,
                    // so an existing directory with that name counts as present.
                    if (_sLibPath.EndsWith(".bundle") && System.IO.Directory.Exists(_sLibPath))
                        continue;

                    missingLibPaths.Add(_sLibPath);
                }
            }

            return missingLibPaths;
        }

        /// <summary>
        /// Reads PlayerSettings.virtualRealitySupported through reflection so the code compiles on
        /// Unity versions lacking that property, where it returns false. GetValue(null, null) works
        /// because the property is static, and bool.Parse accepts the "True" or "False" text that
        /// ToString gives for a bool.
        /// </summary>
        static bool CheckOculusBuild()
        {
            bool bOculusBuild = false;
            PropertyInfo cPropertyInfo = typeof(PlayerSettings).GetProperty("virtualRealitySupported");
            
            if (cPropertyInfo != null)
            {
                bOculusBuild = bool.Parse(cPropertyInfo.GetValue(null, null).ToString());
            }
            return bOculusBuild;
        }
        /// <summary>
        /// True when every managed file for the variant exists. The variant must have a managed
        /// table entry, since a null result from CheckManagedPlugin would throw here; every variant
        /// that Target tests has one.
        /// </summary>
        static bool CheckTargetBuild(WELVANOTarget target)
        {
            return CheckManagedPlugin(target).Count == 0;
        }

        /// <summary>
        /// Validation half of the menu item: Unity greys out the command when this returns false.
        /// Unsupported is rejected, and so is any variant whose name contains "iPhone", which
        /// covers all five iPhone values.
        /// </summary>
        [MenuItem("WELVANO/Build WELVANO Player for Current Platform", true, 20)]
        public static bool CanBuildWELVANOPlayer()
        {
            return Target != WELVANOTarget.Unsupported && !Target.ToString().Contains("iPhone");
        }

        [MenuItem("WELVANO/Build WELVANO Player for Current Platform", false, 21)]
        public static void BuildWELVANOPlayer()
        {
            // Repeated here because the method is public and can be called directly, bypassing the
            // menu validation.
            if (CanBuildWELVANOPlayer() == false)
                return;

            // Each variant gets its own folder, for example "WELVANO_Builds/Windows_Vive".
            string sBuildFolder = "WELVANO_Builds/" + Target;
            if (Directory.Exists("WELVANO_Builds") == false)
                Directory.CreateDirectory("WELVANO_Builds");
            if (Directory.Exists(sBuildFolder) == false)
                Directory.CreateDirectory(sBuildFolder);
            // For example, a Windows build of project "MyGame" goes to
            // "WELVANO_Builds/Windows/MyGame.exe". The iPhone entries, with an empty extension,
            // are never reached here because CanBuildWELVANOPlayer rejects them.
            string sBundlePath = sBuildFolder + "/" + GetProjectName() + ext4Target[Target];

            // Builds only the scenes enabled in Build Settings, for the active Unity build target
            // rather than one derived from the variant, as a development build, and reveals the
            // result when done. If no scene is enabled, the array passed is empty.
            BuildPipeline.BuildPlayer(GetScenePaths(), sBundlePath, EditorUserBuildSettings.activeBuildTarget, BuildOptions.Development | BuildOptions.ShowBuiltPlayer);
        }

        /// <summary>
        /// Application.dataPath is the project's Assets folder, so the second-to-last segment is
        /// the project folder name: "/Projects/MyGame/Assets" splits into "", "Projects", "MyGame",
        /// "Assets" and yields "MyGame".
        /// </summary>
        static string GetProjectName()
        {
            string[] splitedPath = Application.dataPath.Split(new char[] { '/' });
            return splitedPath[splitedPath.Length - 2];
        }

        /// <summary>
        /// Collects enabled scene paths in Build Settings order, which BuildPlayer uses as the
        /// scene order, and skips disabled entries.
        /// </summary>
        static string[] GetScenePaths()
        {
            var scenesInEditor = new List<string>();
            for (int index = 0; index < UnityEditor.EditorBuildSettings.scenes.Length; index++ )
            {
                if ( UnityEditor.EditorBuildSettings.scenes[index].enabled == true )
                    scenesInEditor.Add(UnityEditor.EditorBuildSettings.scenes[index].path);
            }
            return scenesInEditor.ToArray();
        }
    }
}
