/*
 * Loads named JSON configs, and the files they list, into a per-config folder under the app's data
 * folder, as one lazily created component kept across scenes. A cached config younger than six
 * hours is read on a worker and raised through configLoadedEvent on the main-thread queue.
 * Otherwise a Java call is queued, and OnConfigRetrieveSuccess takes a "name,content" string,
 * writes the content to the cache and raises the same event. CheckFilesAsync hashes files on a
 * worker and DownloadFilesAsync fetches them in a coroutine; both report failing indices to a
 * callback. persistentDataPath is set in Awake, so the static path helpers need an instance to
 * have woken first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System;

public class RemoteConfigHelper : MonoBehaviour
{
    public delegate void OnConfigLoaded(string configName, string configContent);
    public const string DIR_NAME = "RemoteConfigs";

    /// <summary>
    /// Set by the first instance's Awake; any later instance removes itself.
    /// </summary>
    private static RemoteConfigHelper sInstance;

    /// <summary>
    /// Written once in Awake and read by the static path helpers, which also run on thread-pool
    /// workers.
    /// </summary>
    private static volatile string persistentDataPath = null;

    public event OnConfigLoaded configLoadedEvent;

    public static RemoteConfigHelper Instance
    {
        get
        {
            if (sInstance == null)
            {
                // AddComponent runs Awake right away on this active object, so sInstance is set by
                // the time it is returned.
                GameObject remoteConfigHelper = new GameObject("RemoteConfigHelper");
                remoteConfigHelper.AddComponent<RemoteConfigHelper>();
            }
            return sInstance;
        }
    }

    private void Awake()
    {
        if (sInstance == null)
        {
            sInstance = this;
            DontDestroyOnLoad(this);
            if (persistentDataPath == null)
            {
                // On Android the path comes from the current activity's getFilesDir through the
                // Java bridge instead of from Application.persistentDataPath.
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    persistentDataPath = jo.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
                }
                else
                {
                    persistentDataPath = Application.persistentDataPath;
                }
            }

            string dirPath = Path.Combine(persistentDataPath, DIR_NAME);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
                Debug.Log("create dir");
            }

            // sInstance is already set, so when Activity.Init uses Instance it gets this helper
            // instead of creating another.
            Activity.Init();
        }
        else
        {
            // Removes only this component; its GameObject stays.
            Destroy(this);
        }
    }

    IEnumerator GetConfigOnlineDebug(string name)
    {
        WWW www = new WWW("http://203.0.113.10/" + name + ".json");
        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            OnConfigRetrieveSuccess(name + "," + www.text);
        }
    }

    void GetConfigOnlineInWorker(string name)
    {
        Debug.Log("GetConfigOnline:" + name);
        // The static Java call, given the current activity and the config name, is queued for the
        // main-thread handler; no result comes back through this method.
        MainThreadHandler.Instance.Enqueue(()=> 
        {
            Debug.Log("Get config = " + name);
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass remoteConfgisManager = new AndroidJavaClass("com.tellera.card.remote_configs.RemoteConfigManager");
            remoteConfgisManager.CallStatic("getConfiguration", currentActivity, name);
        });
    }

    void OnConfigRetrieveSuccess(string config)
    {
        Debug.Log("OnConfigRetrieveSuccess:\n" + config);
        if (config != null)
        {
            // Splits at the first comma, so the name may not contain a comma while the content
            // may: "activity,{"a":1}" gives the name "activity". With no comma, IndexOf returns -1
            // and Substring throws.
            int idx = config.IndexOf(',');
            string name = config.Substring(0,idx);
            string configContent = config.Substring(idx + 1);
            // The cache file sits in the config's own folder and carries the config's name, for
            // example RemoteConfigs/activity/activity.
            string filePath = GetFilesPersistentPath(name, name);
            
            // 删除旧文件
            if (File.Exists(GetConfigPersistentPath(name)))
            {
                // This removes a plain file sitting where the config folder belongs, clearing the
                // way for CreateDirectory below.
                File.Delete(GetConfigPersistentPath(name));
            }

            if (!Directory.Exists(GetConfigPersistentPath(name)))
            {
                Directory.CreateDirectory(GetConfigPersistentPath(name));
            }
            
            // The write runs on a worker and the event below fires without waiting, so listeners
            // may get the content before the cache file exists.
            ThreadPool.QueueUserWorkItem((object a)=>
            {
                File.WriteAllText(filePath, configContent);
            });
            
            OnConfigLoadedImpl(name, configContent);
        }
    }

    private void OnConfigLoadedImpl(string configName, string configContent)
    {
        Debug.Log("OnConfigLoadedImpl: " + configName);
        if (configLoadedEvent != null)
        {
            configLoadedEvent(configName, configContent);
        }
    }
    
    private void GetConfigOnlineOrFromCacheInWorker(object state)
    {
        string configName = (string)state;
        Debug.Log("GetConfigOnlineOrFromCache: " + configName);
        string filePath = GetFilesPersistentPath(configName, configName);
        if (File.Exists(filePath))
        {
            Debug.Log("File exists: " + filePath);
            DateTime writetime = File.GetLastWriteTime(filePath);
            // Both times are local: a file written 5 hours ago is read from disk, and one written
            // 7 hours ago is fetched again.
            if (DateTime.Now.Subtract(writetime).TotalHours < 6)
            {
                Debug.Log("File NOT older than 6h: " + filePath);
                string configContent = File.ReadAllText(filePath);
                // The file is read on the worker, but the event is raised through the main-thread
                // queue.
                MainThreadHandler.Instance.Enqueue(()=> 
                {
                    OnConfigLoadedImpl(configName, configContent);
                });
            }
            else
            {
                Debug.Log("File older than 6h: " + filePath);
                GetConfigOnlineInWorker(configName);
            }
        }
        else
        {
            Debug.Log("File NOT exists: " + filePath);
            GetConfigOnlineInWorker(configName);
        }
    }

    private static string GetConfigPersistentPath(string configName)
    {
        return Path.Combine(persistentDataPath, Path.Combine(DIR_NAME, configName));
    }

    public static string GetFilesPersistentPath(string configName, string fileName)
    {
        string configPath = GetConfigPersistentPath(configName);
        string filePath = Path.Combine(configPath, fileName);
        // The base ends in exactly one separator, so a sibling such as "activity2" is not taken as
        // inside "activity". A name like "../x" resolves outside the folder and throws.
        string baseFull = Path.GetFullPath(configPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fileFull = Path.GetFullPath(filePath);
        if (!fileFull.StartsWith(baseFull, StringComparison.Ordinal))
        {
            throw new ArgumentException("File name must stay inside the config folder: " + fileName);
        }
        return filePath;
    }

    /// <summary>
    /// FileMode.Open throws on a missing file, so CheckFilesAsync checks that the file exists
    /// before hashing it.
    /// </summary>
    public static string GetFileMD5(string filePath)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        FileStream fs = new FileStream(filePath, FileMode.Open);
        byte[] bytes = md5.ComputeHash(fs);
        fs.Dispose();
        System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            stringbuilder.Append(bytes[i].ToString("x2"));
        }
        return stringbuilder.ToString();
    }

    public void GetConfigOnlineOrFromCacheAsync(string configName)
    {
        ThreadPool.QueueUserWorkItem(GetConfigOnlineOrFromCacheInWorker, configName);
    }

    public void CheckFilesAsync(string configName, string[] fileNames, string[] md5, Action<int[]> onFinish)
    {
        Debug.Log("CheckFilesAsync: " + configName);
        ThreadPool.QueueUserWorkItem((object a) =>
        {
            // Collects the indices into fileNames whose file is missing or whose hash differs; an
            // empty result means every file matched.
            List<int> ret = new List<int>();
            for (int i = 0; i < fileNames.Length; i++)
            {
                string filePath = GetFilesPersistentPath(configName, fileNames[i]);
                bool exists = File.Exists(filePath);
                string realMd5 = String.Empty;

                if (exists)
                {
                    // Yields lowercase hex, and the comparison below is ordinal, so the configured
                    // MD5 must be lowercase to match.
                    realMd5 = GetFileMD5(filePath);
                }

                Debug.Log("filePath = " + filePath + "\nexists = " + exists + "\nrealMd5 = " + realMd5 + "\nmd5 = " + md5[i]);

                if (!exists || realMd5 != md5[i])
                {
                    ret.Add(i);
                }
            }
            Debug.Log("CheckFilesAsync Done");

            // Copied to an array on the worker, so the queued callback gets a fixed result.
            int[] filesArray = ret.ToArray();
            MainThreadHandler.Instance.Enqueue(() =>
            {
                onFinish(filesArray);
            });
        });
    }

    public void DownloadFilesAsync(string configName, string[] fileNames, string[] urls, Action<int[]> onFinish)
    {
        Debug.Log("DownloadFilesAsync:" + configName);
        StartCoroutine(DownloadFilesImpl(configName, fileNames, urls, onFinish));
    }

    /// <summary>
    /// Downloads one URL at a time, since each yield waits for its request. counter counts failures
    /// at once and successes only after their file is written, and onFinish fires when it reaches
    /// fileNames.Length, so urls and fileNames must be parallel and equal in length. rets holds
    /// only download errors: one failing file out of one gives onFinish([0]).
    /// </summary>
    IEnumerator DownloadFilesImpl(string configName, string[] fileNames, string[] urls, Action<int[]> onFinish)
    {
        int counter = 0;
        var rets = new System.Collections.Generic.List<int>();

        for (int i = 0; i < urls.Length; i++)
        {
            WWW www = new WWW(urls[i]);
            Debug.Log("start Download file:" + urls[i]);
            yield return www;

            byte[] data = www.bytes;

            if (String.IsNullOrEmpty(www.error))
            {
                Debug.Log("finish Download file:" + urls[i]);
                int filesCount = fileNames.Length;
                //写文件
                WriteFileAsync(GetFilesPersistentPath(configName, fileNames[i]), data, () =>
                {
                    // A success is counted only after the write's callback passes through the
                    // main-thread queue, so onFinish comes once the file is on disk.
                    MainThreadHandler.Instance.Enqueue(() =>
                    {
                        counter++;
                        Debug.Log("counter = " + counter + " files count = " + filesCount);
                        if (counter == filesCount)
                        {
                            onFinish(rets.ToArray());
                        }
                    });
                });
            }
            else
            {
                Debug.Log("Download File error: " + www.error);
                rets.Add(i);
                counter++;
                Debug.Log("counter = " + counter + " files count = " + fileNames.Length);
                if (counter == fileNames.Length)
                {
                    onFinish(rets.ToArray());
                }
            }
        }
    }

    //写入文件
    private void WriteFileAsync(string filePath, byte[] data, Action onFinish)
    {
        // File.WriteAllBytes replaces any existing file, and onFinish then runs on the pool
        // thread.
        ThreadPool.QueueUserWorkItem((object a) =>
        {
            File.WriteAllBytes(filePath, data);
            Debug.Log("finish write file");
            onFinish();
        });
    }
}
