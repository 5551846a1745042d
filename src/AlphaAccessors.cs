/*
 * IAlphaPropertyAccessor for the components whose alpha the game fades.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasGroupAlphaAccessor : IAlphaPropertyAccessor
{
    private CanvasGroup mGroup;

    public CanvasGroupAlphaAccessor(CanvasGroup c)
    {
        mGroup = c;
    }

    public float alpha
    {
        get { return mGroup.alpha; }
        set { mGroup.alpha = value; }
    }

    /// <summary>
    /// Hands back the wrapped group, so a caller can reach the component whose alpha is being
    /// faded.
    /// </summary>
    public Component alphaComponent { get { return mGroup; } }
}

public class SpriteRendererAlphaAccessor : IAlphaPropertyAccessor
{
    private SpriteRenderer mRenderer;

    public SpriteRendererAlphaAccessor(SpriteRenderer r)
    {
        mRenderer = r;
    }

    public float alpha
    {
        get { return mRenderer.color.a; }
        set
        {
            // Color is a struct returned by value, so the alpha is changed on a copy that is
            // written back; red, green and blue stay as they were.
            Color color = mRenderer.color;
            color.a = value;
            mRenderer.color = color;
        }
    }

    public Component alphaComponent { get { return mRenderer; } }
}

/// <summary>
/// UI graphics (Text, Image) fade through their colour's alpha.
/// </summary>
public abstract class UIGraphicAlphaAccessor : IAlphaPropertyAccessor
{
    private Graphic mGraphic;

    /// <summary>
    /// Only the Text and Image subclasses construct it; they add nothing but a typed constructor.
    /// </summary>
    protected UIGraphicAlphaAccessor(Graphic g)
    {
        mGraphic = g;
    }

    public float alpha
    {
        get { return mGraphic.color.a; }
        set
        {
            // As with the sprite renderer, the copied colour must be assigned back for the new
            // alpha to take effect on the graphic.
            Color color = mGraphic.color;
            color.a = value;
            mGraphic.color = color;
        }
    }

    public Component alphaComponent { get { return mGraphic; } }
}

public class UITextAlphaAccessor : UIGraphicAlphaAccessor
{
    public UITextAlphaAccessor(Text t) : base(t)
    {
    }
}

public class UIImageAlphaAccessor : UIGraphicAlphaAccessor
{
    public UIImageAlphaAccessor(Image i) : base(i)
    {
    }
}
