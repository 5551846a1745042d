using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thumbnails for store and picker items, loaded from the bean's theme bundle (local or
/// downloaded) and kept; observers get the id when a thumbnail becomes ready.
/// </summary>
public class ThemeThumbLoader : Observable
{
    static ThemeThumbLoader sInstance;

    Dictionary<string, Texture2D> mThumbs = new Dictionary<string, Texture2D>();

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
    /// there, and announces the id: the items of that id (observers) ask again and get it. The
    /// texture belongs to the bundle and is shared, so needDestroy is always false.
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
                return;
            tex = bundle.LoadAsset<Texture2D>(assetPath);
            if (tex == null)
                return;
            mThumbs[assetPath] = tex;
            NotifyObservers(bean.id);
            return;
        }
        onCreated(tex, false);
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
