/*
 * Decides when the bottom banner is visible, based on game events passed to InjectEvent. Open
 * dialogs and the win sequence hide it; otherwise, once the first frame has started, it is shown
 * if loaded. It is a plain singleton, so its timed reload coroutine runs on the AdManager
 * component. It listens to AdManager for banner state, where a load triggers the visibility check.
 * It also listens to IapManager, so a remove-ad purchase hides the banner. Each new game hides the
 * current banner and loads a fresh one. When AppUtils.botBannerConfig is positive, the banner also
 * reloads after that many seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BannerManager
{
    public enum SourceEvent
    {
        DialogShown = 0,
        DialogHide,
        GameWinBegin,
        GameWinEnd,
        BannerLoaded,
        RemoveAds,
        StartFirstFrame,
        StartNewGame,
        BannerCloseByUser
    }

    private static BannerManager sInstance = null;
    /// <summary>
    /// Source type passed to the host by the timed reload, in place of the 0 that LoadAd uses.
    /// </summary>
    private const int BELVERIO_ADTYPE_MOPUB = 39;

    private int newGameCount = 0;
    private bool mGameWin = false;
    private bool mFirstFrameStarted = false;
    /// <summary>
    /// Net count of DialogShown minus DialogHide events; the banner stays hidden while it is above
    /// zero.
    /// </summary>
    private int mDialogShownCount = 0;
    private float lastLoadTime;
    private int bannerType = -1;
    private float gameStartTime;
    /// <summary>
    /// Handle of the pending reload, so a new game can stop it; null when none is pending.
    /// </summary>
    private Coroutine waitAndReload;
    /// <summary>
    /// Listeners receive the state and arg2 only; extra is used here to set bannerType.
    /// </summary>
    private List<Action<AdManager.BelverioAdState, int>> mListeners = new List<Action<AdManager.BelverioAdState, int>>();

    private BannerManager()
    {
        // Runs from AdManager.Awake through GetInstance, after the callback map exists; it takes
        // AdManager's single banner callback slot.
        AdManager.GetInstance().AddBelverioAdListener(AdManager.BelverioAdEntry.BottomBanner, OnBannerStateChanged);
        IapManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    public static BannerManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new BannerManager();
        }
        return sInstance;
    }

    /// <summary>
    /// 外部调用,外部事件传入
    /// </summary>
    public void InjectEvent(SourceEvent srcEvent)
    {
        // Each case updates state, then the shared check below decides visibility; BannerLoaded
        // has no case and only triggers that check. Example: two DialogShown events and one
        // DialogHide leave the count at 1, so the banner stays hidden.
        switch (srcEvent)
        {
            case SourceEvent.DialogHide:
                mDialogShownCount--;
                break;
            case SourceEvent.DialogShown:
                mDialogShownCount++;
                break;
            case SourceEvent.GameWinBegin:
                mGameWin = true;
                break;
            case SourceEvent.GameWinEnd:
                mGameWin = false;
                break;
            case SourceEvent.RemoveAds:
                AdManager.GetInstance().HideBelverioAd(AdManager.BelverioAdEntry.BottomBanner);
                // Returns before the visibility check so the banner is not shown again. At this
                // point IapManager has not yet stored the purchased state, so IsBelverioAdRemoved
                // may still be false.
                return;
            case SourceEvent.StartFirstFrame:
                mFirstFrameStarted = true;
                break;
            case SourceEvent.StartNewGame:
                newGameCount++;
                gameStartTime = Time.realtimeSinceStartup;
                // Stops a reload left over from the previous game, so it cannot hide the new
                // game's banner.
                if (waitAndReload != null)
                {
                    AdManager.GetInstance().StopCoroutine(waitAndReload);
                    waitAndReload = null;
                }
                AdManager.GetInstance().HideBelverioAd(AdManager.BelverioAdEntry.BottomBanner);
                LoadAd();
                // Zero or a negative value turns the timed reload off.
                float config = GetBannerConfig();
                if (config > 0)
                {
                    waitAndReload = AdManager.GetInstance().StartCoroutine(WaitAndReloadAd(config));
                }
                break;
            case SourceEvent.BannerCloseByUser:
                AdManager.GetInstance().HideBelverioAd(AdManager.BelverioAdEntry.BottomBanner);
                break;
        }
        if (mDialogShownCount > 0 || mGameWin)
        {
            AdManager.GetInstance().HideBelverioAd(AdManager.BelverioAdEntry.BottomBanner);
        }
        else if (mFirstFrameStarted)
        {
            // Shows only if the banner is loaded and ads are not removed; before StartFirstFrame
            // nothing is shown.
            AdManager.GetInstance().ShowBelverioAdIfCan(AdManager.BelverioAdEntry.BottomBanner);
        }
    }

    /// <summary>
    /// After secs it hides the banner and requests a new one, which appears when its load
    /// notification reaches InjectEvent.
    /// </summary>
    private IEnumerator WaitAndReloadAd(float secs)
    {
        yield return new WaitForSeconds(secs);
        AdManager.GetInstance().HideBelverioAd(AdManager.BelverioAdEntry.BottomBanner);
        if (!AdManager.GetInstance().IsBelverioAdRemoved())
        {
            AdManager.GetInstance().LoadBelverioAd(AdManager.BelverioAdEntry.BottomBanner, BELVERIO_ADTYPE_MOPUB);
        }
        // Cleared so a later new game does not try to stop a finished coroutine.
        waitAndReload = null;
    }

    private float GetBannerConfig()
    {
        return AppUtils.botBannerConfig;
    }

    public void LoadAd()
    {
        if (AdManager.GetInstance().IsBelverioAdRemoved())
        {
            return;
        }
		
		AdManager.GetInstance().LoadBelverioAd(AdManager.BelverioAdEntry.BottomBanner, 0);
        lastLoadTime = Time.realtimeSinceStartup;
    }

    public void AddBannerListener(Action<AdManager.BelverioAdState, int> listener)
    {
        mListeners.Add(listener);
    }

    public void RemoveBannerListener(Action<AdManager.BelverioAdState, int> listener)
    {
        mListeners.Remove(listener);
    }

    private void OnBannerStateChanged(AdManager.BelverioAdState state, int arg2, string extra)
    {
        if (state == AdManager.BelverioAdState.Loaded)
        {
            InjectEvent(SourceEvent.BannerLoaded);
        }
        else if (state == AdManager.BelverioAdState.Shown)
        {
            if (!string.IsNullOrEmpty(extra))
            {
                // extra carries the shown banner's type as an integer string; -1 marks none.
                bannerType = int.Parse(extra);
            }
            else
            {
                bannerType = -1;
            }
        }
        else if (state == AdManager.BelverioAdState.Finished)
        {
            bannerType = -1;
        }
        // Listeners are called after the banner's own handling, so on Loaded the show/hide
        // decision is already made.
        for (int i = 0;i < mListeners.Count;i++)
        {
            mListeners[i](state, arg2);
        }
    }

    private void OnPurchaseUpdate(int id, bool purchased)
    {
        //横幅广告可能是现在依然存在的动作
        if (id == IapManager.SKU_ID_REMOVE_AD 
            || id == IapManager.SKU_ID_COINS_27000_AND_REMOVE_AD
            || id == IapManager.SKU_ID_COINS_7000_AND_REMOVE_AD
            )
        {
            // Only a completed purchase acts; a false update leaves the banner alone.
            if (purchased)
            {
                InjectEvent(SourceEvent.RemoveAds);
            }
        }
    }
}
