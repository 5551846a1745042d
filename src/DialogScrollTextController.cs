using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A long message in a scroll view with two buttons, each running the callback the opener gave.
/// </summary>
public class DialogScrollTextController : DialogController
{
    [SerializeField]
    Text _textContent = null;

    public string content;

    public Action leftCallback { get; set; }
    public Action rightCallback { get; set; }

    protected override void Start()
    {
        _textContent.text = content;
        base.Start();
    }

    /// <summary>
    /// The callback runs before Dismiss; a callback that dismisses too is harmless, since only the
    /// first Dismiss counts.
    /// </summary>
    public void OnClickButtonLeft()
    {
        if (leftCallback != null)
        {
            leftCallback();
        }
        Dismiss();
    }

    public void OnClickButtonRight()
    {
        if (rightCallback != null)
        {
            rightCallback();
        }
        Dismiss();
    }
}
