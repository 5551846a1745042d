using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the backdrop a win has just unlocked; its button applies it, and the close button is
/// wired to Dismiss.
/// </summary>
public class DialogAwardItemController : DialogController, Observer
{
    [SerializeField]
    RawImage _preview = null;

    [HideInInspector]
    public ThemeBean bean;

    [HideInInspector]
    public Game game;

    bool mNeedDestroy;

    /// <summary>
    /// bean is set after ShowDialog returns, so the thumbnail is asked for here, a frame later. A
    /// thumbnail not loaded yet is announced to observers, and OnUpdate asks again.
    /// </summary>
    protected override void Start()
    {
        ThemeThumbLoader.instance.AddObserver(this);
        ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.Backdrop, OnThumbnailCreated);
        base.Start();
    }

    protected override void OnDestroy()
    {
        ThemeThumbLoader.instance.DeleteObserver(this);
        // Only a texture the loader handed over as ours is freed.
        if (mNeedDestroy)
        {
            Destroy(_preview.texture);
        }
        base.OnDestroy();
    }

    public void OnUpdate(Observable o, object arg)
    {
        if (o is ThemeThumbLoader && (int)arg == bean.id)
        {
            ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.Backdrop, OnThumbnailCreated);
        }
    }

    void OnThumbnailCreated(Texture2D tex, bool needDestroy)
    {
        mNeedDestroy = needDestroy;
        _preview.texture = tex;
    }

    public void OnClickButtonApply()
    {
        GameTheme.instance.ChangeConfig(ThemeConfigType.Backdrop, bean.id.ToString());
        Dismiss();
    }
}
