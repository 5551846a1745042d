/*
 * Loads and caches asset bundles by file path, downloads theme bundles, and keeps a persisted list
 * of downloaded theme ids. DownloadThemeAsset queues a download task. On success, the task appends
 * the theme id to a JSON array stored in Prefs, and it reports a stat event whether the download
 * succeeded or failed. GetDownloadedAssetArr later prunes that array of ids whose bundle file is
 * gone or that the player no longer owns, and saves only when something was removed. The bundle
 * cache is a static dictionary shared by LoadFromLocalFile and Unload, so a path stays cached
 * until Unload is called for it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.IO;
public class AssetBundleUtils
{

    /// <summary>
    /// Keyed by the path string passed in; an entry can hold null when a load returned nothing.
    /// </summary>
    private static Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();
    
    public static AssetBundle LoadFromLocalFile(string path)
    {
        // A null cached entry is treated as a miss, so a path whose earlier load returned null is
        // loaded again and its entry is overwritten.
        if (bundleDic.ContainsKey(path) && bundleDic[path] != null)
        {
            return bundleDic[path];
        }
        AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
        bundleDic[path] = assetBundle;
        return assetBundle;
    }

    public static void Unload(string path, bool unloadAllLoadedObject)
    {
        if (bundleDic.ContainsKey(path) && bundleDic[path] != null)
        {
            bundleDic[path].Unload(unloadAllLoadedObject);
            // Removing the entry after unloading makes the next LoadFromLocalFile for this path
            // load from disk again.
            bundleDic.Remove(path);
        }
    }

    private const string TAG = "[AssetBundleUtils] ->";
    private const string KEY_DOWNLOADED_ASSET = "local_asset";
    private const string JSON_KEY_ASSET_ARRAY = "arr";
    public static WWWExecutor.Task DownloadThemeAsset(ThemeBean bean, Action<float> progressCallback = null, System.Action completeCallback = null)
    {
        // The bundle is saved to the same id-derived path that CheckIfAssetDownloaded and
        // GetDownloadedAssetArr test for.
        string savePath = ThemePathUtils.GetBundlePath(bean.id + string.Empty);

        // Handle Upload 101 event
        WWWExecutor.Task task = new DownloadTask(bean.downUrl, savePath, progressCallback, (responseCode, error) => {

            string eventType = string.Empty;
            // A type not listed here leaves eventType empty, and the stat is still uploaded with
            // it.
            switch (bean.type)
            {
                case ThemeConfigType.Backdrop:
                    eventType = "solitaire_background_download";
                    break;
                case ThemeConfigType.CardBack:
                    eventType = "solitaire_cardback_download";
                    break;
                case ThemeConfigType.CardFace:
                    eventType = "solitaire_cardface_download";
                    break;
                case ThemeConfigType.MainTheme:
                    eventType = "solitaire_theme_download";
                    break;
                default:
                    break;
            }

            if (responseCode == WWWUtils.RESPONSE_CODE_SUCCESS)
            {
                JSONClass downloadedAssetJson = Prefs.Instance.GetJson(AssetBundleUtils.KEY_DOWNLOADED_ASSET);
                JSONArray array = downloadedAssetJson[AssetBundleUtils.JSON_KEY_ASSET_ARRAY].AsArray;
                // The id is appended as a string, and the whole stored object is written back and
                // saved right away.
                array.Add(bean.id + string.Empty);
                Prefs.Instance.SetJson(AssetBundleUtils.KEY_DOWNLOADED_ASSET, downloadedAssetJson);
                Prefs.Instance.Save();
                Debug.Log("[AssetBundleUtils] ->DownloadThemeAsset: current array:\n" + downloadedAssetJson.ToString());
                AppUtils.Upload101(eventType, string.Empty, bean.id + string.Empty, StatCode.INNER_STORE_TAB_SUCCESS, true);

            }
            else
            {
                AppUtils.Upload101(eventType, responseCode + string.Empty, bean.id + string.Empty, StatCode.INNER_STORE_TAB_FAILURE, true);
            }
            // Runs after both success and failure, once the stat has been sent.
            if (completeCallback != null)
            {
                completeCallback();
            }

        });
        WWWExecutor.Instance.AddTask(task);
        return task;
    }

    public static bool CheckIfAssetDownloaded(ThemeBean bean)
    {
        return File.Exists(ThemePathUtils.GetBundlePath(bean.id + string.Empty));
    }

    public static JSONArray GetDownloadedAssetArr()
    {
        JSONClass json = Prefs.Instance.GetJson(AssetBundleUtils.KEY_DOWNLOADED_ASSET);
        JSONArray assetArray = json[AssetBundleUtils.JSON_KEY_ASSET_ARRAY].AsArray;

        bool needToUpdateJson = false;

        for (int i = 0; i < assetArray.Count; i++)
        {
            int id = -1;
            // Ids are stored as strings, so each one is parsed back to an int before the ownership
            // and file lookups.
            int.TryParse(assetArray[i], out id);

            if (id < 0)
            {
                assetArray.Remove(i);
                // Stepping i back re-checks the index the next element shifted into; e.g. with
                // ["5","-1","7"], removing index 1 moves "7" to index 1, which is examined next.
                i--;
                needToUpdateJson = true;
            }
            else
            {
                int count = OwnedItems.GetInstance().GetOwnedCount(id);
                string bundlePath = ThemePathUtils.GetBundlePath(id + string.Empty);
                // An id is kept only while its bundle file exists and the player owns at least one
                // of it.
                if (!File.Exists(bundlePath) || count <= 0)
                {
                    assetArray.Remove(i);
                    i--;
                    needToUpdateJson = true;
                }
            }
        }

        // Prefs is rewritten only when pruning changed the array.
        if (needToUpdateJson)
        {
            Prefs.Instance.SetJson(AssetBundleUtils.KEY_DOWNLOADED_ASSET, json);
            Prefs.Instance.Save();
        }

        return assetArray;
    }

}
