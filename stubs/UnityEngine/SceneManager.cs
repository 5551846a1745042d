// Stand-in for the Unity engine: scene loading. A scene is a builder the start registers by name; loading
// happens at the start of the next frame: every object not kept by DontDestroyOnLoad is destroyed, then the
// builder runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> sPending = new List<KeyValuePair<string, AsyncOperation>>();

        /// Stand-in extra: the builder that creates the scene's objects.
        public static void RegisterScene(string name, Action build)
        {
            sBuilders[name] = build;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!sBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = new AsyncOperation();
            sPending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        internal static void LoadPending()
        {
            var pending = sPending.ToArray();
            sPending.Clear();
            foreach (KeyValuePair<string, AsyncOperation> load in pending)
            {
                foreach (GameObject go in EngineLoop.AllObjects().ToArray())
                {
                    if (go.transform.parent == null && !go.mDontDestroy)
                    {
                        EngineLoop.DestroyNow(go);
                    }
                }
                sBuilders[load.Key]();
                load.Value.mDone = true;
            }
        }

        internal static void Clear()
        {
            sBuilders.Clear();
            sPending.Clear();
        }
    }
}
