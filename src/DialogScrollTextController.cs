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
    /// The callbacks dismiss the dialog themselves, so it is dismissed here only when none is set.
    /// </summary>
    public void OnClickButtonLeft()
    {
        if (leftCallback != null)
        {
            leftCallback();
        }
        else
        {
            Dismiss();
        }
    }

    public void OnClickButtonRight()
    {
        if (rightCallback != null)
        {
            rightCallback();
        }
        else
        {
            Dismiss();
        }
    }
}
