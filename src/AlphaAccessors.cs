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
            Color color = mRenderer.color;
            color.a = value;
            mRenderer.color = color;
        }
    }

    public Component alphaComponent { get { return mRenderer; } }
}

public class UITextAlphaAccessor : IAlphaPropertyAccessor
{
    private Text mText;

    public UITextAlphaAccessor(Text t)
    {
        mText = t;
    }

    public float alpha
    {
        get { return mText.color.a; }
        set
        {
            Color color = mText.color;
            color.a = value;
            mText.color = color;
        }
    }

    public Component alphaComponent { get { return mText; } }
}

public class UIImageAlphaAccessor : IAlphaPropertyAccessor
{
    private Image mImage;

    public UIImageAlphaAccessor(Image i)
    {
        mImage = i;
    }

    public float alpha
    {
        get { return mImage.color.a; }
        set
        {
            Color color = mImage.color;
            color.a = value;
            mImage.color = color;
        }
    }

    public Component alphaComponent { get { return mImage; } }
}
