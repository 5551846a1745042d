using System;
using UnityEngine;

/// <summary>
/// Base of every dialog: it animates in when it starts, and Dismiss animates it out and then
/// destroys its object. Subclasses with their own animations report the steps through
/// OnDialogEventImpl.
/// </summary>
public class DialogController : MonoBehaviour
{
    public enum EventType
    {
        AnimateShowFinish,
        AnimateDismissStart,
        AnimateDismissFinish
    }

    /// <summary>
    /// Raised for each animation step; AnimateDismissFinish comes just before the object is destroyed.
    /// </summary>
    public event Action<DialogController, EventType> onDialogEvent;

    private bool mDismissed;

    /// <summary>
    /// Whether the back key may close the dialog; dialogs that must not be skipped return false.
    /// </summary>
    public virtual bool backCancelable { get; set; } = true;

    protected virtual void Start()
    {
        AnimateShow();
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Without an animation the dialog is shown at once.
    /// </summary>
    protected virtual void AnimateShow()
    {
        OnDialogEventImpl(EventType.AnimateShowFinish);
    }

    /// <summary>
    /// Without an animation the dismissal starts and finishes at once.
    /// </summary>
    protected virtual void AnimateDismiss()
    {
        OnDialogEventImpl(EventType.AnimateDismissStart);
        OnDialogEventImpl(EventType.AnimateDismissFinish);
    }

    protected void OnDialogEventImpl(EventType type)
    {
        if (onDialogEvent != null)
        {
            onDialogEvent(this, type);
        }
        if (type == EventType.AnimateDismissFinish)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Only the first call counts, so a double tap cannot dismiss twice.
    /// </summary>
    public void Dismiss()
    {
        if (mDismissed)
        {
            return;
        }
        mDismissed = true;
        AnimateDismiss();
    }
}
