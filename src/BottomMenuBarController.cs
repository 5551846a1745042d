/*
 * Slides the bottom menu bar up and down and lifts it above a banner ad. Awake caches the canvas
 * scale, the bar's height and its layout offsets, and registers for banner state changes;
 * OnDestroy removes that registration. Banner changes set mBannerHeight, and UpdatePosition adds
 * it to the stored offsets. Show slides the bar up and starts a three-second countdown that hides
 * it again. Hide slides it down, and while either slide runs, position updates are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomMenuBarController : MonoBehaviour
{
    public bool isVisible
    {
        get
        {
            return mIsVisible;
        }
    }

    public bool isRunningAnimate
    {
        get
        {
            // Non-null from the start of a Show or Hide until the sequence's last step clears it.
            return (mAnimateAction != null);
        }
    }

    public Button buttonGame;
    public Button buttonTheme;
    public Button buttonHint;
    public Button buttonUndo;
    public RawImage imgDailyChallengePrompt;

    ActionRun mAnimateAction;
    ActionRun mCountDown;
    private float mReferencePixelsPerUnit;
    private float mHeight;
    private float mBannerHeight;
    private float mOffsetMin, mOffsetMax;
    private float mScaleFactor;

    private bool mIsVisible = true;
    private void Awake()
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        mReferencePixelsPerUnit = canvas.referencePixelsPerUnit;
        mScaleFactor = canvas.scaleFactor;

        RectTransform rect = GetComponent<Image>().rectTransform;
        // The rect height divided by the canvas's reference pixels per unit; Show and Hide use it
        // as a world-space move distance.
        mHeight = (rect.rect.max.y - rect.rect.min.y) / mReferencePixelsPerUnit;
        mOffsetMin = GetComponent<RectTransform>().offsetMin.y;
        mOffsetMax = GetComponent<RectTransform>().offsetMax.y;

        BannerManager.GetInstance().AddBannerListener(OnBannerStateChanged);
    }

    private void Start()
    {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartFirstFrame);
    }

    private void OnDestroy()
    {
        BannerManager.GetInstance().RemoveBannerListener(OnBannerStateChanged);
    }


    private void OnBannerStateChanged(AdManager.BelverioAdState state, int bannerHeightPixels)
    {
        if (state == AdManager.BelverioAdState.Shown)
        {
            // Screen pixels divided by the canvas scale factor give canvas units: a 150 px banner
            // at scale 1.5 lifts the bar by 100.
            mBannerHeight = bannerHeightPixels / mScaleFactor;

            UpdatePosition();
        }
        else if (state == AdManager.BelverioAdState.Finished)
        {
            mBannerHeight = 0;

            UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        // Offsets are those of the shown bar, so a hidden or moving bar keeps its place.
        if (!mIsVisible || isRunningAnimate)
        {
            return;
        }
        RectTransform rect = GetComponent<RectTransform>();

        // Both offsets rise by the same amount, so the bar keeps its height and only moves up.
        rect.offsetMin = new Vector2(rect.offsetMin.x, mOffsetMin + mBannerHeight);
        rect.offsetMax = new Vector2(rect.offsetMax.x, mOffsetMax + mBannerHeight);
    }

    public void Show(bool withAnimate)
    {
        // The target is relative to the current position, so Show expects the bar to be at its
        // hidden spot.
        ActionRunMoveTo move = new ActionRunMoveTo(this, transform, transform.position + new Vector3(0, mHeight, 0), 0.2f);
        ActionRunCallFunc callfunc = new ActionRunCallFunc(this, () =>
        {
            mAnimateAction = null;

            StartCountDown();
        });
        mAnimateAction = new ActionRunSequence(this, move, callfunc);
        mAnimateAction.Run();

        // Set at once rather than when the slide ends, so isVisible is already true while the bar
        // is moving.
        mIsVisible = true;
    }

    public void Hide(bool withAnimate)
    {
        ActionRunMoveTo move = new ActionRunMoveTo(this, transform, transform.position - new Vector3(0, mHeight, 0), 0.2f);
        ActionRunCallFunc clearHeight = new ActionRunCallFunc(this, () =>
        {
            // The lift stays 0 until the next banner Shown event, and UpdatePosition ignores
            // banners while the bar is hidden.
            mBannerHeight = 0;
        });

        ActionRunCallFunc callfunc = new ActionRunCallFunc(this, () =>
        {
            mAnimateAction = null;
        });
        mAnimateAction = new ActionRunSequence(this, move, clearHeight, callfunc);
        mAnimateAction.Run();

        mIsVisible = false;
    }

    public void StopCountDown()
    {
        if (mCountDown != null)
        {
            mCountDown.Stop();
        }
    }

    public void StartCountDown()
    {
        StopCountDown();
        // Any earlier timer is stopped first; after three seconds the bar hides if it is still
        // marked visible.
        mCountDown = new ActionRunWait(this, 3.0f);
        mCountDown.doneCallback = (ActionRun a) =>
        {
            if (isVisible)
            {
                Hide(true);
            }
        };
        mCountDown.Run();
    }
}
