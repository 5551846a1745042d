// Stand-in for the Unity engine: WWW, UnityWebRequest (real HTTP GET, file:// and StreamingAssets paths) and
// AssetBundle (a zip whose entries are named like Unity asset paths, e.g. "Assets/Theme/1000000/CardBack/cardback.png").
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// One GET on a worker thread: HTTP(S), file:// or a local / APK path.
    internal class Download
    {
        private static readonly HttpClient sClient = new HttpClient();

        private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        private long mReceived;
        private long mTotal = -1;
        private volatile bool mDone;

        public byte[] bytes = new byte[0];
        public string error;
        public string httpError;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Download(string url)
        {
            Task.Run(() => Run(url));
        }

        public bool done { get { return mDone; } }

        public float progress
        {
            get
            {
                if (mDone)
                {
                    return 1f;
                }
                long total = Interlocked.Read(ref mTotal);
                return total > 0 ? (float)Interlocked.Read(ref mReceived) / total : 0f;
            }
        }

        public void Cancel()
        {
            mCancel.Cancel();
        }

        private async Task Run(string url)
        {
            try
            {
                string path = LocalPath(url);
                if (path != null)
                {
                    bytes = await File.ReadAllBytesAsync(path, mCancel.Token);
                    return;
                }
                using (HttpResponseMessage response = await sClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, mCancel.Token))
                {
                    Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var pair in response.Headers)
                    {
                        h[pair.Key.ToUpperInvariant()] = string.Join(", ", pair.Value);
                    }
                    foreach (var pair in response.Content.Headers)
                    {
                        h[pair.Key.ToUpperInvariant()] = string.Join(", ", pair.Value);
                    }
                    int code = (int)response.StatusCode;
                    h["STATUS"] = "HTTP/" + response.Version + " " + code + " " + response.ReasonPhrase;
                    headers = h;
                    Interlocked.Exchange(ref mTotal, response.Content.Headers.ContentLength ?? -1);
                    using (Stream stream = await response.Content.ReadAsStreamAsync(mCancel.Token))
                    {
                        MemoryStream data = new MemoryStream();
                        byte[] buffer = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, mCancel.Token)) > 0)
                        {
                            data.Write(buffer, 0, n);
                            Interlocked.Add(ref mReceived, n);
                        }
                        bytes = data.ToArray();
                    }
                    if (code >= 400)
                    {
                        httpError = code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request aborted" : e.Message;
                bytes = new byte[0];
            }
            finally
            {
                mDone = true;
            }
        }

        // Null for a network URL, else the file to read (APK forms map to StreamingAssets).
        private static string LocalPath(string url)
        {
            if (url.StartsWith("jar:", StringComparison.Ordinal) || url.Contains("!assets") || url.Contains("!/assets"))
            {
                return Application.MapApkPath(url);
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(url).LocalPath;
            }
            return url.Contains("://") ? null : url;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Download mDownload;
        private bool mDisposed;
        private AssetBundle mAssetBundle;

        public WWW(string url)
        {
            this.url = url;
            mDownload = new Download(url);
        }

        public string url { get; private set; }

        /// A disposed request stops the wait without being done.
        public override bool keepWaiting { get { return !mDisposed && !mDownload.done; } }

        public bool isDone { get { return !mDisposed && mDownload.done; } }
        public float progress { get { return mDownload.progress; } }
        public byte[] bytes { get { return isDone ? mDownload.bytes : new byte[0]; } }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// Null on success; "404 Not Found" for an HTTP error, the failure's message otherwise.
        public string error
        {
            get { return mDisposed ? "Request aborted" : isDone ? mDownload.error ?? mDownload.httpError : null; }
        }

        /// Header names in capitals; "STATUS" holds the status line, e.g. "HTTP/1.1 200 OK".
        public Dictionary<string, string> responseHeaders
        {
            get { return isDone ? mDownload.headers : new Dictionary<string, string>(); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (mAssetBundle == null && isDone)
                {
                    mAssetBundle = AssetBundle.FromBytes(bytes);
                }
                return mAssetBundle;
            }
        }

        public void Dispose()
        {
            mDisposed = true;
            mDownload.Cancel();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private Download mDownload;
        internal AssetBundle mBundle;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; private set; }

        public static UnityWebRequest GetAssetBundle(string uri)
        {
            // Unlike Unity, which gives this request a DownloadHandlerAssetBundle, the stub
            // returns a plain GET request; DownloadHandlerAssetBundle.GetContent later builds the
            // bundle from the raw downloaded bytes.
            return new UnityWebRequest(uri);
        }

        public AsyncOperation Send()
        {
            mDownload = new Download(url);
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone { get { return mDownload != null && mDownload.done; } }

        /// A system error (no connection, bad file); HTTP errors are not, as in Unity.
        public bool isError { get { return isDone && mDownload.error != null; } }

        public string error { get { return isDone ? mDownload.error ?? mDownload.httpError : null; } }

        internal byte[] data { get { return isDone ? mDownload.bytes : new byte[0]; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class DownloadHandlerAssetBundle
    {
        /// The bundle built from the finished download; null when it is not a bundle.
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www.mBundle == null && www.isDone)
            {
                www.mBundle = AssetBundle.FromBytes(www.data);
            }
            return www.mBundle;
        }
    }
}

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// Null when the file is missing or not a zip. APK paths map to StreamingAssets.
        public static AssetBundle LoadFromFile(string path)
        {
            path = Application.MapApkPath(path);
            return File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null;
        }

        internal static AssetBundle FromBytes(byte[] data)
        {
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.Name.Length == 0)
                        {
                            continue;
                        }
                        MemoryStream content = new MemoryStream();
                        using (Stream stream = entry.Open())
                        {
                            stream.CopyTo(content);
                        }
                        bundle.mEntries[entry.FullName] = content.ToArray();
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        /// By full asset path, or by file name with or without extension (case ignored).
        public T LoadAsset<T>(string name) where T : Object
        {
            string key = FindEntry(name);
            if (key == null)
            {
                return null;
            }
            string cacheKey = typeof(T).FullName + "|" + key;
            Object asset;
            if (!mLoaded.TryGetValue(cacheKey, out asset) || asset == null)
            {
                asset = Resources.CreateAsset(typeof(T), Path.GetFileNameWithoutExtension(key), mEntries[key]);
                mLoaded[cacheKey] = asset;
            }
            return asset as T;
        }

        private string FindEntry(string name)
        {
            if (mEntries.ContainsKey(name))
            {
                return name;
            }
            foreach (string key in mEntries.Keys)
            {
                string file = Path.GetFileName(key);
                if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    return key;
                }
            }
            return null;
        }

        /// Drops the bundle's data; assets already loaded stay (only false is used).
        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is never read, so true does not destroy assets already loaded
            // as it does in Unity; objects handed out by LoadAsset stay usable either way.
            mEntries.Clear();
            mLoaded.Clear();
        }
    }
}
