/*
 * Shows the download of one theme's asset bundle. Start begins the download for themeBean, which
 * must be set beforehand, shows a percentage from the progress callback and spins an icon in
 * quarter turns. On completion onTaskComplete receives the dialog and the task before the dialog
 * dismisses. Cancel also dismisses, and a task still running is cancelled on the way out.
 */
using Solitaire;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogDownloadProgressController : DialogController
{
    [SerializeField]
    private RawImage imgProgress;
    [SerializeField]
    private Text textProgress;

    private WWWExecutor.Task task;

    public ThemeBean themeBean
    {
        set;
        get;
    }

    public Action<DialogDownloadProgressController, WWWExecutor.Task> onTaskComplete
    {
        set;
        get;
    }

    protected override void Start()
    {
        task = AssetBundleUtils.DownloadThemeAsset(
            themeBean,
            delegate (float percent)
            {
                // Progress arrives as a fraction and is floored, so 0.456 shows as 45%.
                UpdateProgressPercentage(Mathf.FloorToInt(percent * 100));
            },
            OnTaskComplete
        );
        UpdateProgressPercentage(0);
        ActionRunRotateBy rotateCardDownload = new ActionRunRotateBy(
            this,
            imgProgress.transform,
            new Vector3(0, 0, -90),
            0.5f
        );
        // Repeats the 0.5 s quarter turn with a repeat count of -1.
        ActionRunRepeat repeatedlyRotateCardDownload = new ActionRunRepeat(this, rotateCardDownload, -1);
        repeatedlyRotateCardDownload.Run();
        base.Start();
    }

    private void UpdateProgressPercentage(int percent)
    {
        textProgress.text = percent + "%";
    }

    private void OnTaskComplete()
    {
        if (onTaskComplete != null)
            onTaskComplete(this, task);
        // Cleared before dismissing so AnimateDismiss finds no task to cancel.
        task = null;
        Dismiss();
    }

    public void OnClickCancel()
    {
        AnimateDismiss();
    }

    protected override void AnimateDismiss()
    {
        if (task != null)
            WWWExecutor.Instance.CancelTask(task);
        base.AnimateDismiss();
    }
}
