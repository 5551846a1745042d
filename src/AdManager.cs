/*
 * Bridges the game and the native host for ads. Each ad placement (BelverioAdEntry) maps to a fixed
 * vmid, and load, show and hide requests go out through AppUtils.SendHostMessage. The host replies
 * with encoded strings, which HandleMessage decodes and routes to per-vmid loaded flags and to one
 * callback slot per placement. One persistent instance is created on the first GetInstance call.
 * Its Awake builds the maps, requests every non-banner ad unless ad removal is owned, then creates
 * BannerManager. Rewarded videos use a separate single listener that is not tied to any placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Ids sent to the host; the NOTIFY_TO_UNITY ids below come back from it and are matched in
    /// HandleMessage.
    /// </summary>
    private const int MSG_START_LOAD_BELVERIO_AD = 4300;
	private const int MSG_START_SHOW_BELVERIO_AD = 4301;
    private const int MSG_START_HIDE_BELVERIO_AD = 4302;

	private const int START_SHOW_REWARDED_VIDEO = 4303;

	private const int NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_LOADED = 4310;
	private const int NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_SHOWN = 4311;
	private const int NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_CLOSED = 4312;
	private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_LOADED = 4313;
	private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_STARTED = 4314;
	private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED = 4315;
	private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_ERROR = 4316;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_READY = 4317;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_CANCEL = 4318;
    private const int NOTIFY_TO_UNITY_SHOW_RESUME_GAME_INTERSTITIAL = 4319;

	/// <summary>
	/// Every placement needs a vmid in InitVirtualModuleIds, because HideBelverioAd and
	/// GetBelverioAdVmid index that map directly.
	/// </summary>
	public enum BelverioAdEntry
	{
        FullScreenExitApp = 0,
        FullScreenEnterGame,
        FullScreenResumeGame,
        BottomBanner,
        GameMenu
	}

    /// <summary>
    /// Of these, only Loaded, Shown and Finished are raised by the handlers here; Finished is
    /// reported when the host says the ad closed.
    /// </summary>
    public enum BelverioAdState
    {
        Loaded = 0,
        Shown,
        Finished,
        Skipped,
        Failed
    }

    private static AdManager sInstance = null;
    /// <summary>
    /// Real time since startup of the last show request per placement; an entry appears on the
    /// first show.
    /// </summary>
    private IDictionary<BelverioAdEntry, float> mBelverioAdLastShownTime = new Dictionary<BelverioAdEntry, float>();

    private IDictionary<BelverioAdEntry, int> mVirtualModuleIds;
    private IDictionary<int, BelverioAdEntry> mVirtualModuleEntrys;
    private IDictionary<BelverioAdEntry, Action<BelverioAdState, int, string>> mVirtualModuleCallbacks;
    /// <summary>
    /// Keyed by vmid; set true when the host reports a load and cleared when a non-banner ad is
    /// shown.
    /// </summary>
    private IDictionary<int, bool> mIsVirtualModuleLoaded;

	public static AdManager GetInstance()
	{
		if (sInstance == null)
		{
			// AddComponent runs Awake at once, which stores sInstance, so later calls return this
			// same component.
			GameObject go = new GameObject();
			go.name = "AdManager";
			go.AddComponent<AdManager>();
			return go.GetComponent<AdManager>();
		}
		else
		{
			return sInstance;
		}
	}

    public float GetLastShownTime(BelverioAdEntry entry)
    {
        if (mBelverioAdLastShownTime.ContainsKey(entry))
        {
            return mBelverioAdLastShownTime[entry];
        }
        return -1;
    }

	void Awake()
	{
        if (null == sInstance)
        {
            sInstance = this;
            DontDestroyOnLoad(this);
            // Order matters: the maps must exist before LoadAllBelverioAds reads them. They must
            // also exist before BannerManager's constructor registers its banner listener through
            // GetInstance, which by then returns this instance.
            InitVirtualModuleIds();
            LoadAllBelverioAds();
            BannerManager.GetInstance();
        }
        else
        {
            // A second AdManager removes only this component, so the first stays the singleton.
            Destroy(this);
        }

	}

    private void InitVirtualModuleIds()
    {
        mVirtualModuleIds = new Dictionary<BelverioAdEntry, int>();
        // Vmids must be distinct, because they become keys of the reverse map and Add throws on a
        // duplicate.
        mVirtualModuleIds.Add(BelverioAdEntry.FullScreenEnterGame, 5750);
        mVirtualModuleIds.Add(BelverioAdEntry.FullScreenExitApp, 4884);
        mVirtualModuleIds.Add(BelverioAdEntry.BottomBanner, 5748);
        mVirtualModuleIds.Add(BelverioAdEntry.FullScreenResumeGame, 5766);
        mVirtualModuleIds.Add(BelverioAdEntry.GameMenu, 5726);

        mVirtualModuleEntrys = new Dictionary<int, BelverioAdEntry>();
        mIsVirtualModuleLoaded = new Dictionary<int, bool>();
        foreach (var entry in mVirtualModuleIds.Keys)
        {
            mVirtualModuleEntrys.Add(mVirtualModuleIds[entry], entry);
            mIsVirtualModuleLoaded.Add(mVirtualModuleIds[entry], false);
        }
        mVirtualModuleCallbacks = new Dictionary<BelverioAdEntry, Action<BelverioAdState, int, string>>();
        foreach (var entry in mVirtualModuleIds.Keys)
        {
            // Every placement starts with a null callback, so the handlers' indexer lookups never
            // miss.
            mVirtualModuleCallbacks.Add(entry, null);
        }
    }

    private void LoadAllBelverioAds()
    {
        if (!IsBelverioAdRemoved())
        {
            foreach (var vmid in mVirtualModuleIds.Values)
            {
                // The banner is left to BannerManager, which loads it when a new game starts.
                if (mVirtualModuleEntrys[vmid] != BelverioAdEntry.BottomBanner)
                {
                    AppUtils.SendHostMessage(MSG_START_LOAD_BELVERIO_AD, vmid, 0);
                }
            }
        }
    }

    public void LoadBelverioAd(BelverioAdEntry entry, int adSrcType = 0)
    {
        int vmid;
        if (mVirtualModuleIds.TryGetValue(entry, out vmid))
        {
            AppUtils.SendHostMessage(MSG_START_LOAD_BELVERIO_AD, vmid, adSrcType);
        }
    }

    public bool ShowBelverioAdIfCan(BelverioAdEntry entry, Action<BelverioAdState, int, string> adCallback = null)
    {
        // Returns true only when ads are not removed and the loaded flag is set; the show interval
        // is not checked here.
        if (!IsBelverioAdRemoved() && IsBelverioAdLoaded(entry))
        {
            ShowBelverioAd(entry, adCallback);
            return true;
        }
        return false;
    }

	public void ShowBelverioAd(BelverioAdEntry entry, Action<BelverioAdState, int, string> adCallback = null)
	{
        int vmid;
        if (mVirtualModuleIds.TryGetValue(entry, out vmid))
        {
            AppUtils.SendHostMessage(MSG_START_SHOW_BELVERIO_AD, vmid, vmid);
            if (mBelverioAdLastShownTime.ContainsKey(entry))
            {
                mBelverioAdLastShownTime[entry] = Time.realtimeSinceStartup;
            }
            else
            {
                mBelverioAdLastShownTime.Add(entry, Time.realtimeSinceStartup);
            }
            // A null callback keeps the listener already registered. A non-null one replaces it,
            // including BannerManager's listener when the entry is the banner.
            if (adCallback != null)
            {
                mVirtualModuleCallbacks[entry] = adCallback;
            }
        }
	}

    public void HideBelverioAd(BelverioAdEntry entry)
    {
        AppUtils.SendHostMessage(MSG_START_HIDE_BELVERIO_AD, mVirtualModuleIds[entry], mVirtualModuleIds[entry]);
    }

    public void ShowBelverioAdOutOfInterval(BelverioAdEntry entry, float interval, Action<BelverioAdState, int, string> adCallback = null)
    {
        float lastShownTime = GetLastShownTime(entry);
        // Example: if the ad was shown at 100 s with an interval of 60, a call at 150 s does
        // nothing and a call at 160 s shows it; -1 means never shown. Ad removal is not checked
        // here.
        bool intervalPassed = lastShownTime < 0 || Time.realtimeSinceStartup - lastShownTime >= interval;
        if (intervalPassed && IsBelverioAdLoaded(entry))
        {
            ShowBelverioAd(entry, adCallback);
        }
    }

    public void ShowBelverioAdOutOfIntervalIfCan(BelverioAdEntry entry, float interval, Action<BelverioAdState, int, string> adCallback = null)
    {
        if (!IsBelverioAdRemoved() && IsBelverioAdLoaded(entry))
        {
            ShowBelverioAdOutOfInterval(entry, interval, adCallback);
        }
    }

    public bool IsBelverioAdLoaded(BelverioAdEntry entry)
    {
        int vmid;
        bool loaded = false;
        if (mVirtualModuleIds.TryGetValue(entry, out vmid))
        {
            // Indexing is safe because every mapped vmid was added with false.
            loaded = mIsVirtualModuleLoaded[vmid];
        }
        return loaded;
    }

    public int GetBelverioAdVmid(BelverioAdEntry entry)
    {
        return mVirtualModuleIds[entry];
    }

    public bool IsBelverioAdRemoved()
    {
        // Any of the three remove-ad SKUs counts. They are not one-off SKUs in IapManager, so
        // their purchased state persists once set.
        return IapManager.IsPurchased(IapManager.SKU_ID_REMOVE_AD)
                || IapManager.IsPurchased(IapManager.SKU_ID_COINS_27000_AND_REMOVE_AD)
                || IapManager.IsPurchased(IapManager.SKU_ID_COINS_7000_AND_REMOVE_AD);
    }

    public void AddBelverioAdListener(BelverioAdEntry entry, Action<BelverioAdState, int, string> listener)
    {
        // One slot per placement, so this replaces the previous listener rather than adding
        // another.
        mVirtualModuleCallbacks[entry] = listener;
    }

    public void RemoveBelverioAdListener(BelverioAdEntry entry)
    {
        mVirtualModuleCallbacks[entry] = null;
    }

    private void OnVirtualModuleAdLoaded(int vmid, int arg2, string extra)
	{
        // The flag is set before the callback so the listener can show the ad at once through
        // ShowBelverioAdIfCan; BannerManager does exactly that.
        mIsVirtualModuleLoaded[vmid] = true;
        print("VMID Loaded == " + vmid);
        // The vmid from the host must be one of the mapped ids; otherwise this lookup throws.
        BelverioAdEntry entry = mVirtualModuleEntrys[vmid];
        Action<BelverioAdState, int, string> callback = mVirtualModuleCallbacks[entry];
        if (callback != null)
        {
            callback(BelverioAdState.Loaded, arg2, extra);
        }
	}
	
    private void OnVirtualModuleAdShown(int vmid, int arg2, string extra)
	{
        // The banner keeps its loaded flag after being shown, so BannerManager can hide it and
        // show it again without a new load; other ads must be loaded again.
        if (mVirtualModuleEntrys[vmid] != BelverioAdEntry.BottomBanner)
        {
            mIsVirtualModuleLoaded[vmid] = false;
        }
        print("VM shown === " + vmid);

        BelverioAdEntry entry = mVirtualModuleEntrys[vmid];
        Action<BelverioAdState, int, string> callback = mVirtualModuleCallbacks[entry];
        if (callback != null)
        {
            callback(BelverioAdState.Shown, arg2, extra);
        }
	}
	
    private void OnVirtualModuleAdClosed(int vmid, int arg2, string extra)
	{
        // Closing the exit-app ad requests a quit; the callback below still runs afterwards in
        // this call.
        if (vmid == mVirtualModuleIds[BelverioAdEntry.FullScreenExitApp])
        {
            Application.Quit();
        }
		
        BelverioAdEntry entry = mVirtualModuleEntrys[vmid];
        Action<BelverioAdState, int, string> callback = mVirtualModuleCallbacks[entry];
        if (callback != null)
        {
            callback(BelverioAdState.Finished, arg2, extra);
        }
        print("VM closed === " + vmid);
	}

    // !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! RewardedVideo !!!!!!!!!!!!!!!!!!!!!!!!!!!!!

    public enum RewardedVideoState
    {
        Loaded = 0,
        Shown,
        Finished,
        Error,
        Cancel
    }

    /// <summary>
    /// Single slot for rewarded video events; adding a listener replaces the existing one.
    /// </summary>
    private Action<RewardedVideoState, int, int, string> rewardedVideoCallback;

    public void ShowRewardedVideo(int entrance)
    {
        // entrance goes to the host as arg1; the tracked name matches
        // GameConstants.UAC_EVENT_VIDEO_START.
        AppUtils.SendHostMessage(START_SHOW_REWARDED_VIDEO, entrance, 0);
        AppUtils.UACTrackEvent("solitaire_video_start");
    }

    public void AddRewardedVideoListener(Action<RewardedVideoState, int, int, string> callback)
    {
        rewardedVideoCallback = callback;
    }

    public void RemoveRewardedVideoListener()
    {
        rewardedVideoCallback = null;
    }

    // messages handling

    public void HandleMessage(string msgString)
    {
        // Message.Obtain turns the host string into what, arg1, arg2 and extra; for ad-module
        // messages arg1 is the vmid.
        var message = Message.Obtain(msgString);
        switch (message.what)
        {
            case NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_LOADED:
                OnVirtualModuleAdLoaded(message.arg1, message.arg2, message.extra);
                break;
            case NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_SHOWN:
                OnVirtualModuleAdShown(message.arg1, message.arg2, message.extra);
                break;
            case NOTIFY_TO_UNITY_BELVERIO_AD_MODULE_CLOSED:
                OnVirtualModuleAdClosed(message.arg1, message.arg2, message.extra);
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_LOADED:
                // The upload happens even when no listener is attached.
                AppUtils.Upload103WithTab("solitaire_video_ready", message.extra, message.arg1);
                if (rewardedVideoCallback != null)
                {
                    rewardedVideoCallback(RewardedVideoState.Loaded, message.arg1, message.arg2, message.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_STARTED:
                if (rewardedVideoCallback != null)
                {
                    rewardedVideoCallback(RewardedVideoState.Shown, message.arg1, message.arg2, message.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED:
                if (rewardedVideoCallback != null)
                {
                    rewardedVideoCallback(RewardedVideoState.Finished, message.arg1, message.arg2, message.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_ERROR:
                if (rewardedVideoCallback != null)
                {
                    rewardedVideoCallback(RewardedVideoState.Error, message.arg1, message.arg2, message.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_CANCEL:
                if (rewardedVideoCallback != null)
                {
                    rewardedVideoCallback(RewardedVideoState.Cancel, message.arg1, message.arg2, message.extra);
                }
                break;
            case NOTIFY_TO_UNITY_SHOW_RESUME_GAME_INTERSTITIAL:
                // Shows the resume interstitial at most once per 60 seconds of real time, and only
                // when it is loaded and ads are not removed.
                ShowBelverioAdOutOfIntervalIfCan(BelverioAdEntry.FullScreenResumeGame, 60f);
                break;
            default:
                break;
        }
    }

    private void BannerCloseByUser()
    {
        // Routes a user close through InjectEvent, so the banner is hidden and the dialog/win
        // visibility check runs again.
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.BannerCloseByUser);
    }
}
