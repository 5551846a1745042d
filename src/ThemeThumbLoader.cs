using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thumbnails for store and picker items, loaded from the bean's theme bundle (local or
/// downloaded), or else downloaded from the bean's preview url, and kept; observers get the id
/// when a thumbnail becomes ready.
/// </summary>
public class ThemeThumbLoader : Observable
{
    static ThemeThumbLoader sInstance;

    Dictionary<string, Texture2D> mThumbs = new Dictionary<string, Texture2D>();
    // Downloaded previews by url; null while the download runs.
    Dictionary<string, byte[]> mPreviews = new Dictionary<string, byte[]>();

    public static ThemeThumbLoader instance
    {
        get
        {
            if (sInstance == null)
                sInstance = new ThemeThumbLoader();
            return sInstance;
        }
    }

    /// <summary>
    /// Gives a kept thumbnail at once. Otherwise it loads it from the bundle, when the bundle is
    /// there, or downloads the bean's preview, and announces the id: the items of that id
    /// (observers) ask again and get it. A bundle texture is shared (needDestroy false); a preview
    /// is made anew for each item, which owns it (needDestroy true).
    /// </summary>
    public void GetThumbTexture(ThemeBean bean, ThemeConfigType type, Action<Texture2D, bool> onCreated)
    {
        // Kept by asset path: one id (the default theme) is listed under every type.
        string id = bean.id.ToString();
        string assetPath = ThemePathUtils.GetAssetParentPath(id) + GetThumbPath(type);
        Texture2D tex;
        if (!mThumbs.TryGetValue(assetPath, out tex))
        {
            AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(id));
            if (bundle == null)
            {
                GetPreviewTexture(bean, type, onCreated);
                return;
            }
            tex = bundle.LoadAsset<Texture2D>(assetPath);
            if (tex == null)
                return;
            mThumbs[assetPath] = tex;
            NotifyObservers(bean.id);
            return;
        }
        onCreated(tex, false);
    }

    void GetPreviewTexture(ThemeBean bean, ThemeConfigType type, Action<Texture2D, bool> onCreated)
    {
        byte[] data;
        if (string.IsNullOrEmpty(bean.thumbUrl))
            return;
        if (mPreviews.TryGetValue(bean.thumbUrl, out data))
        {
            if (data != null)
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                onCreated(tex, true);
            }
            return;
        }
        mPreviews[bean.thumbUrl] = null;
        WWWExecutor.Instance.AddTask(new PreviewTask(bean.thumbUrl, www =>
        {
            // A failed download is forgotten, so the item keeps its default preview until asked again.
            bool success = string.IsNullOrEmpty(www.error) && new Texture2D(2, 2).LoadImage(www.bytes);
            AppUtils.Upload101(GetThumbStat(type), string.Empty, bean.id + string.Empty, success ? StatCode.INNER_STORE_TAB_SUCCESS : StatCode.INNER_STORE_TAB_FAILURE, true);
            if (!success)
            {
                mPreviews.Remove(bean.thumbUrl);
                return;
            }
            mPreviews[bean.thumbUrl] = www.bytes;
            NotifyObservers(bean.id);
        }));
    }

    static string GetThumbStat(ThemeConfigType type)
    {
        switch (type)
        {
            case ThemeConfigType.CardFace:
                return StatCode.INNER_STORE_CARDFACE_GET_THUMB;
            case ThemeConfigType.CardBack:
                return StatCode.INNER_STORE_CARDBACK_GET_THUMB;
            case ThemeConfigType.MainTheme:
                return StatCode.INNER_STORE_THEME_GET_THUMB;
            default:
                return StatCode.INNER_STORE_BACKDROP_GET_THUMB;
        }
    }

    /// <summary>
    /// One preview download; the finished WWW goes to the callback.
    /// </summary>
    class PreviewTask : WWWExecutor.Task
    {
        string mUrl;
        Action<WWW> mOnComplete;

        public PreviewTask(string url, Action<WWW> onComplete)
        {
            mUrl = url;
            mOnComplete = onComplete;
        }

        public string url { get { return mUrl; } }

        public void OnProgressChange(float progress)
        {
        }

        public void OnTaskComplete(WWW www)
        {
            mOnComplete(www);
        }
    }

    /// <summary>
    /// Backdrops and main themes show the backdrop thumb, card backs the back, card faces the
    /// ace of spades.
    /// </summary>
    static string GetThumbPath(ThemeConfigType type)
    {
        switch (type)
        {
            case ThemeConfigType.CardFace:
                return "CardFace/card_1s.png";
            case ThemeConfigType.CardBack:
                return "CardBack/cardback.png";
            default:
                return ThemeConstants.PATH_BUNDLE_INNER_BACKDROP_THUMB;
        }
    }
}
