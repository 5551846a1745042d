// Stand-in for the Unity engine: Application, its enums, and PlayerPrefs kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Application serves paths from static fields that SetPaths replaces and maps APK-style paths
    /// into the StreamingAssets folder. PlayerPrefs keeps ints and strings in a Store loaded from
    /// prefs.json and rewritten whole, under one lock.
    /// </summary>
    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        private static string sDataPath = Directory.GetCurrentDirectory();
        private static string sStreamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        private static string sPersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");

        /// Android when the host's com.unity3d.player.UnityPlayer is loaded.
        public static RuntimePlatform platform
        {
            get
            {
                return AndroidJavaObject.ResolveType("com.unity3d.player.UnityPlayer") != null
                    ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>
        /// Unity gives false in the Editor outside Play mode; here it is always true.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string dataPath { get { return sDataPath; } }
        public static string streamingAssetsPath { get { return sStreamingAssetsPath; } }
        public static string persistentDataPath { get { return sPersistentDataPath; } }
        /// <summary>
        /// Unity reports the device's actual connection state; this value is fixed.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }


        /// Stand-in extra: set once Quit was called; the start watches it.
        public static bool quitRequested { get; set; }

        public static void Quit()
        {
            quitRequested = true;
        }

        /// Stand-in extra (EngineLoop.Init): streamingAssetsPath is a plain folder; "<dataPath>!assets/<p>"
        /// (the APK form) maps into it.
        public static void SetPaths(string dataPath, string streamingAssetsPath, string persistentDataPath)
        {
            sDataPath = dataPath;
            sStreamingAssetsPath = streamingAssetsPath;
            sPersistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
        }

        /// Maps the APK forms "<dataPath>!assets/<p>", "<dataPath>!/assets/<p>" and "jar:file://<dataPath>!/assets/<p>"
        /// to the StreamingAssets folder; other paths come back as they are.
        internal static string MapApkPath(string path)
        {
            string rest = path.StartsWith("jar:file://", StringComparison.Ordinal) ? path.Substring(11) : path;
            foreach (string prefix in new[] { sDataPath + "!assets", sDataPath + "!/assets" })
            {
                if (rest.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return Path.Combine(sStreamingAssetsPath, rest.Substring(prefix.Length).TrimStart('/', '\\'));
                }
            }
            return path;
        }
    }

    /// Saved as JSON in <persistentDataPath>/prefs.json on every change, read lazily.
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly object sLock = new object();
        private static Store sStore;
        private static string sFile;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        private static Store Values
        {
            get
            {
                // Loaded again when dropped (Reload) or when the folder changed.
                if (sStore == null || sFile != FilePath)
                {
                    sFile = FilePath;
                    sStore = File.Exists(sFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(sFile)) : new Store();
                }
                return sStore;
            }
        }

        /// Stand-in extra: drops the values in memory; the next read loads the file again.
        public static void Reload()
        {
            lock (sLock)
            {
                sStore = null;
            }
        }

        public static bool HasKey(string key)
        {
            lock (sLock)
            {
                Store s = Values;
                return s.ints.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (sLock)
            {
                int v;
                return Values.ints.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (sLock)
            {
                string v;
                return Values.strings.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (sLock)
            {
                DeleteKeyInMemory(key);
                Values.ints[key] = value;
                // Unity writes prefs to disk at Save or on quit, not at every Set as here.
                Write();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (sLock)
            {
                DeleteKeyInMemory(key);
                Values.strings[key] = value;
                Write();
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sLock)
            {
                DeleteKeyInMemory(key);
                Write();
            }
        }

        public static void Save()
        {
            lock (sLock)
            {
                Write();
            }
        }

        // A key holds one value of one type, as in Unity.
        private static void DeleteKeyInMemory(string key)
        {
            Store s = Values;
            s.ints.Remove(key);
            s.strings.Remove(key);
        }

        private static void Write()
        {
            Store s = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            File.WriteAllText(sFile, JsonSerializer.Serialize(s));
        }
    }
}
