/*
 * Brings a remotely configured activity to a ready state, held entirely in static fields. Init
 * asks RemoteConfigHelper for the "activity" config. OnConfigLoaded parses it, stores the one
 * bundle's name, URL and MD5 and the validity window, and then requests an MD5 check. A failed
 * check leads to a download, failed downloads are retried, and success ends in SetConfigReady,
 * which sets isReady and raises onReadyEvent. The precheck and load methods read configJson and
 * fileNames, so they need a loaded config.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class Activity
{
    public const string CONFIG_NAME = "activity";

    /// <summary>
    /// Stays null until a config is parsed; the JSON accessors below index into it and throw
    /// NullReferenceException before then.
    /// </summary>
    private static JSONNode configJson = null;

    /// <summary>
    /// Parallel arrays that OnConfigLoaded fills with one element each, so index 0 is the only
    /// bundle.
    /// </summary>
    private static string[] fileNames;
    private static string[] urls;
    private static string[] md5;

    private static bool _isReady = false;

    private const int MAX_DOWNLOAD_RETRIES = 3;
    private static int downloadRetryCount = 0;

    public delegate void OnReady();

    public static event OnReady onReadyEvent;
    public static DateTime validSince { get; private set; }
    public static DateTime validUntil { get; private set; }

    public static bool isReady
    {
        get
        {
            return _isReady;
        }
    }

    public static bool isInValidTime
    {
        get
        {
            // Both ends are inclusive. Before any config loads, both bounds are DateTime.MinValue,
            // so now <= validUntil fails and this returns false.
            DateTime now = DateTime.Now;
            return now.CompareTo(validSince) >= 0 && now.CompareTo(validUntil) <= 0;
        }
    }

    public static float chestOnWinCoinTimes
    {
        get {
            return configJson["video_chest_on_win"].AsObject["coin_times"].AsFloat;
        }
    }

    public static void Init()
    {
        // The handler is attached before the request is queued, so the result cannot arrive with
        // no listener.
        RemoteConfigHelper.Instance.configLoadedEvent += OnConfigLoaded;
        RemoteConfigHelper.Instance.GetConfigOnlineOrFromCacheAsync(CONFIG_NAME);
    }

    private static void OnConfigLoaded(string configName, string configContent)
    {
        Debug.Log("OnConfigLoaded: " + configName);
        // The helper raises one event for every config name, so other names are ignored here.
        if (configName != CONFIG_NAME) return;
        configJson = JSON.Parse(configContent);
        if (configJson != null)
        {
            JSONClass ab = configJson["asset_bundle"].AsObject;
            fileNames = new string[] { ab["file_name"] };
            urls = new string[] { ab["url"] };
            md5 = new string[] { ab["md5"] };

            // DateTime.Parse uses the current culture; a bad date throws here, before any file
            // check is queued.
            validSince = DateTime.Parse(configJson["valid_since"]);
            validUntil = DateTime.Parse(configJson["valid_until"]);

            try
            {
                // The return values are discarded: each name is only run through the path guard.
                // An ArgumentException stops the flow and leaves isReady false.
                for (int i = 0; i < fileNames.Length; i++)
                {
                    RemoteConfigHelper.GetFilesPersistentPath(configName, fileNames[i]);
                }
            }
            catch (ArgumentException e)
            {
                Debug.Log("Invalid asset file name: " + e.Message);
                return;
            }

            RemoteConfigHelper.Instance.CheckFilesAsync(configName, fileNames, md5, OnAssetsChecked);
        }
    }

    private static void OnAssetsChecked(int[] incompletes)
    {
        Debug.Log("OnAssetsChecked imcompletes count = " + incompletes.Length);
        // Any failing index leads to downloading every listed file, not only the failing ones.
        if (incompletes.Length > 0)
        {
            RemoteConfigHelper.Instance.DownloadFilesAsync(CONFIG_NAME, fileNames, urls, OnAssetsDownloadFinish);
        }
        else
        {
            SetConfigReady();
        }
    }

    private static void OnAssetsDownloadFinish(int[] incompletes)
    {
        if (incompletes.Length > 0)
        {
            // A failed download is tried again at most MAX_DOWNLOAD_RETRIES times; after that the
            // activity stays not ready until the next start.
            if (downloadRetryCount++ < MAX_DOWNLOAD_RETRIES)
            {
                // Worked: failures seen while the count is 0, 1 and 2 retry; a fourth failure sees
                // 3 and gives up.
                RemoteConfigHelper.Instance.DownloadFilesAsync(CONFIG_NAME, fileNames, urls, OnAssetsDownloadFinish);
            }
        }
        else
        {
            SetConfigReady();
        }
    }

    private static void SetConfigReady()
    {
        // The flag is set before the event fires, so handlers that read isReady see true.
        _isReady = true;

        if (onReadyEvent != null)
        {
            onReadyEvent();
        }

        Debug.Log("SetConfigReady");
    }

    public static bool PrecheckGameMenu()
    {
        return Prechecker.RunCheck(configJson["game_menu"].AsObject["precheck"].AsObject);
    }

    public static bool PrecheckChestOnWin()
    {
        return Prechecker.RunCheck(configJson["video_chest_on_win"].AsObject["precheck"].AsObject);
    }

    public static GameObject LoadGameMenuAsset()
    {
        return LoadGameObject(configJson["game_menu"].AsObject["prefab_name"]);
    }

    public static GameObject LoadSummaryAsset()
    {
        return LoadGameObject(configJson["summary"].AsObject["prefab_name"]);
    }

    public static GameObject LoadChestOnWinAsset()
    {
        return LoadGameObject(configJson["video_chest_on_win"].AsObject["prefab_name"]);
    }

    public static GameObject LoadGameObject(string assetName)
    {
        AssetBundle assetBundle = AssetBundle.LoadFromFile(RemoteConfigHelper.GetFilesPersistentPath(CONFIG_NAME, fileNames[0]));
        GameObject ret = assetBundle.LoadAsset<GameObject>(assetName);
        // Unload(false) frees the bundle but keeps the loaded prefab, and the bundle is reopened
        // from disk on each call.
        assetBundle.Unload(false);
        return ret;
    }
}
