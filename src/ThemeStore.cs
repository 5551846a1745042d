using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Store lists per ThemeConfigType: the local catalogue, plus the store list once loaded. The
/// store list of a type is the remote config "theme_store_" + type name (for example
/// "theme_store_Backdrop"), fetched by RemoteConfigHelper online or from its cache; the list it
/// saved last is read back after a restart.
/// </summary>
public class ThemeStore
{
    const string CONFIG_PREFIX = "theme_store_";

    static ThemeStore sInstance;

    Dictionary<ThemeConfigType, ThemeBeanResult> mStoreData = new Dictionary<ThemeConfigType, ThemeBeanResult>();
    Dictionary<ThemeConfigType, Action> mCallbacks = new Dictionary<ThemeConfigType, Action>();

    public static ThemeStore Instance { get { return sInstance; } }

    public static void Init()
    {
        if (sInstance == null)
        {
            sInstance = new ThemeStore();
        }
    }

    /// <summary>
    /// allList is the local catalogue followed by the store beans it lacks; hot and new stay empty
    /// until the store list is loaded.
    /// </summary>
    public ThemeBeanResult GetResourceData(ThemeConfigType type)
    {
        ThemeBeanResult result = new ThemeBeanResult();
        foreach (string id in ThemeLocalConfigReader.GetLocalResourceArray(type))
        {
            result.allList.Add(ThemeParser.GetBean(id));
        }
        // A store list loaded in an earlier run comes back from where RemoteConfigHelper saved it.
        if (!mStoreData.ContainsKey(type))
        {
            string saved = RemoteConfigHelper.GetFilesPersistentPath(CONFIG_PREFIX + type, CONFIG_PREFIX + type);
            if (File.Exists(saved))
                mStoreData[type] = ThemeStoreParaser.GetThemeBeanResult(File.ReadAllText(saved));
        }
        ThemeBeanResult store;
        if (mStoreData.TryGetValue(type, out store))
        {
            foreach (ThemeBean bean in store.allList)
            {
                if (!result.allList.Contains(bean))
                    result.allList.Add(bean);
            }
            result.hotList = store.hotList;
            result.newList = store.newList;
            result.hasLoadNetData = true;
        }
        return result;
    }

    /// <summary>
    /// Listening starts on the first request, so the helper is created in the scene that holds it.
    /// </summary>
    public void RequestRefresh(ThemeConfigType type)
    {
        RemoteConfigHelper.Instance.configLoadedEvent -= OnConfigLoaded;
        RemoteConfigHelper.Instance.configLoadedEvent += OnConfigLoaded;
        RemoteConfigHelper.Instance.GetConfigOnlineOrFromCacheAsync(CONFIG_PREFIX + type);
    }

    public void RegisterRefreshCallback(ThemeConfigType type, Action callback)
    {
        Action callbacks;
        mCallbacks.TryGetValue(type, out callbacks);
        mCallbacks[type] = callbacks + callback;
    }

    public void UnregisterRefreshCallback(ThemeConfigType type, Action callback)
    {
        Action callbacks;
        if (mCallbacks.TryGetValue(type, out callbacks))
            mCallbacks[type] = callbacks - callback;
    }

    void OnConfigLoaded(string configName, string configContent)
    {
        if (!configName.StartsWith(CONFIG_PREFIX))
            return;
        ThemeConfigType type = (ThemeConfigType)Enum.Parse(typeof(ThemeConfigType), configName.Substring(CONFIG_PREFIX.Length));
        mStoreData[type] = ThemeStoreParaser.GetThemeBeanResult(configContent);
        Action callbacks;
        if (mCallbacks.TryGetValue(type, out callbacks) && callbacks != null)
            callbacks();
    }
}
