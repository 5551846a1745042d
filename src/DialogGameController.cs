/*
 * Runs the in-game menu dialog. It offers new game, replay, daily challenge, settings and purchase
 * buttons, and hides purchase UI that is already owned. It also picks one of three header layouts
 * from the kind of ad object the Android activity returns. Awake registers a purchase listener
 * that OnDestroy removes, so purchases made while the dialog is open hide the same buttons Awake
 * would. Layout edits such as hidden buttons, a header swap or a frame resize only set
 * needRebuild, and LateUpdate then performs a single forced layout rebuild of the frame. The game
 * reference has to be set by the caller before any button handler runs, since the handlers forward
 * to it or hand it to the next dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class DialogGameController : DialogController
{
    private const string TAG = "[DialogGameController]";

    /// <summary>
    /// Header kinds stored in mHeaderType. Zero is the field's default, and UpdateHeader leaves the
    /// headers untouched while the type is zero.
    /// </summary>
    public const int HEADER_TYPE_UNKONW = 0;
    public const int HEADER_TYPE_NO_AD = 1;
    public const int HEADER_TYPE_FB = 2;
    public const int HEADER_TYPE_MOPUB = 3;

    /// <summary>
    /// These two heights differ by 1611 − 1290 = 321, the same amount UpdateHeader subtracts from
    /// the frame when the no-ad header is chosen.
    /// </summary>
    private const int HEIGHT_FRAME_NO_AD = 1290;
    private const int HEIGHT_FRAME_AD = 1611;

    [HideInInspector]
    public Game game;

    [SerializeField]
    private Graphic redDot;
    [SerializeField]
    private GameObject _mainFrame;
    [SerializeField]
    private GameObject _frame;
    [SerializeField]
    private GameObject _promotion;
    [SerializeField]
    private GameObject fbHeader;
    [SerializeField]
    private GameObject mopubHeader;
    [SerializeField]
    private GameObject normalHeader;

    /// <summary>
    /// Set by any method that changes what the frame contains or its size. LateUpdate consumes it,
    /// so several changes in one frame lead to one rebuild.
    /// </summary>
    private bool needRebuild;
    private int mHeaderType;

    public int headerType
    {
        get { return mHeaderType; }
        // Assigning always reapplies the header, even when the value is unchanged, so the frame
        // shrink in UpdateHeader runs again on each assignment of HEADER_TYPE_NO_AD.
        set
        {
            mHeaderType = value;
            UpdateHeader();
        }
    }

    void Awake()
    {
        // Owning any of purchases 0, 1 or 2 hides the remove-ads button. Only purchase 2, the one
        // OnClickBigPack buys, also hides the promotion.
        if (IapManager.IsPurchased(0) || IapManager.IsPurchased(2) || IapManager.IsPurchased(1))
        {
            RemoveButtonRemoveAds();
        }

        if (IapManager.IsPurchased(2))
        {
            Debug.Log(TAG + "BigPack is Purchased");
            _promotion.SetActive(false);
        }
        else
        {
            Debug.Log(TAG + "BigPack is not Purchased");
        }

        // Registered here and removed in OnDestroy. OnPurchaseUpdate repeats the checks above for
        // purchases completed while the dialog is open.
        IapManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    protected override void Start()
    {
        base.Start();

        UpdateRedDot();

        AdManager adManager = AdManager.GetInstance();
        // The header is chosen from the Java class name of the ad object, found through the
        // current Unity activity. If the ad is removed or not loaded, the object is null, or the
        // class is unrecognised, the result is HEADER_TYPE_NO_AD, so headerType is always set to a
        // non-zero value here.
        if (!adManager.IsBelverioAdRemoved() && adManager.IsBelverioAdLoaded(AdManager.BelverioAdEntry.GameMenu))
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject adObject = currentActivity.Call<AndroidJavaObject>("getAdObject", AdManager.GetInstance().GetBelverioAdVmid(AdManager.BelverioAdEntry.GameMenu));
            print("adobj is null = " + (adObject == null));
            if (adObject != null)
            {
                string className = adObject.Call<AndroidJavaObject>("getClass").Call<string>("getCanonicalName");
                print("ad class name = " + className);
                // Substring tests run in order on the canonical class name. A name containing
                // "facebook" gets the FB header, "mopub" the MoPub header, "gms" also the FB
                // header, and anything else the plain header.
                if (className.Contains("facebook"))
                {
                    headerType = HEADER_TYPE_FB;
                }
                else if (className.Contains("mopub"))
                {
                    headerType = HEADER_TYPE_MOPUB;
                }
                else if (className.Contains("gms"))
                {
                    headerType = HEADER_TYPE_FB;
                }
                else
                {
                    headerType = HEADER_TYPE_NO_AD;
                }
            }
            else
            {
                headerType = HEADER_TYPE_NO_AD;
            }
        }
        else
        {
            headerType = HEADER_TYPE_NO_AD;
        }

        // When the activity's game-menu asset is available it replaces the promotion: the
        // promotion is hidden and the asset is instantiated inside the frame. Because the
        // promotion is then inactive, the show statistic below is not sent.
        if (Activity.isReady && Activity.isInValidTime && Activity.PrecheckGameMenu())
        {
            GameObject menuAsset = Activity.LoadGameMenuAsset();
            _promotion.SetActive(false);
            Instantiate(menuAsset, _frame.transform);
        }

        if (_promotion.activeSelf)
        {
            AppUtils.Upload101("solitaire_eventgift_show", string.Empty, string.Empty, 2, true);
        }

        // Start added or hid content, so the frame layout is rebuilt once in the following
        // LateUpdate.
        needRebuild = true;
    }

    void LateUpdate()
    {
        if (needRebuild)
        {
            // Forcing an immediate rebuild makes the frame's size reflect buttons hidden or
            // headers switched this frame, instead of waiting for the layout system's own pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_frame.GetComponent<RectTransform>());
            needRebuild = false;
        }
    }

    protected override void OnDestroy()
    {
        IapManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        base.OnDestroy();
    }

    public void OnClickButtonNewGame()
    {
        // The statistic is sent only when the game returns a start configuration; the dialog is
        // dismissed either way.
        Game.StartGameReturn cfg = game.StartNewGame();
        if (cfg != null)
        {
            AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, cfg.scoringMethod, cfg.drawCount), true);
        }
        Dismiss();
    }

    public void OnClickButtonReplay()
    {
        Game.StartGameReturn cfg = game.RestartGame();
        if (cfg != null)
        {
            AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, cfg.scoringMethod, cfg.drawCount), true);
        }
        Dismiss();
    }

    public void OnClickDailyChallenge()
    {
        // This dialog is dismissed first, then the daily-challenge dialog is shown and handed the
        // same game.
        Dismiss();

        GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
        DialogDailyChallengeController dialog = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogDailyChallengeController;
        dialog.game = game;

        AppUtils.Upload101WithEntrance("solitaire_daily_enter", string.Empty, "1");
    }

    public void OnClickSettings()
    {
        Dismiss();

        GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogSettings");
        DialogSettingsController dialog = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogSettingsController;
        dialog.game = game;
    }

    public void OnClickButtonRemoveAds()
    {
        IapManager.Purchase(0);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "1", 1, false);
    }

    private void RemoveButtonRemoveAds()
    {
        RemoveButton("ButtonRemoveAds");
    }

    public void OnClickBigPack()
    {
        IapManager.Purchase(2);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "1", 6, false);
    }

    private void UpdateRedDot()
    {
        // The red dot stays visible unless the stored daily-challenge entry string equals today's
        // date written as year-MM-dd, so it hides only after that string has been stored for the
        // current day.
        string timeLast = Prefs.Instance.GetString("enter_daily_challenge_time_last");
        DateTime now = DateTime.Now;
        string timeNow = string.Format("{0}-{1:D2}-{2:D2}", now.Year, now.Month, now.Day);
        redDot.gameObject.SetActive(timeLast != timeNow);
    }

    private void OnPurchaseUpdate(int id, bool purchased)
    {
        // Mirrors Awake: ids 0, 1 and 2 hide the remove-ads button and id 2 hides the promotion.
        // Notifications with purchased false change nothing.
        if (id == 0 || id == 2 || id == 1)
        {
            if (purchased)
            {
                RemoveButtonRemoveAds();
            }
        }

        if (id == 2 && purchased)
        {
            _promotion.SetActive(false);
        }
    }

    public void ShowDailyChallengeLayout()
    {
        // Switches the menu into challenge mode: settings, daily challenge and new game are
        // hidden, and the quit-challenge button appears. ButtonNew and ButtonQuitChallenge are
        // looked up directly rather than through RemoveButton, so both must exist under the main
        // frame.
        RemoveButton("ButtonSettings");
        RemoveButton("ButtonDailyChallenge");
        _mainFrame.transform.Find("ButtonNew").gameObject.SetActive(false);
        _mainFrame.transform.Find("ButtonQuitChallenge").gameObject.SetActive(true);
        needRebuild = true;
    }

    public void OnClickQuitChallenge()
    {
        // The callback given after the two labels reopens the daily-challenge dialog with
        // backToStartNewGame set; the other button gets no callback. This menu is dismissed right
        // away, without waiting for the answer.
        DialogTwoButtonsController.Show("Daily Challenge has not completed, do you want to leave?", "Leave", "Keep", delegate(DialogController d)
        {
            GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
            DialogDailyChallengeController dialog = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogDailyChallengeController;
            dialog.game = game;
            dialog.backToStartNewGame = true;
        }, null);
        Dismiss();
    }

    private void RemoveButton(string buttonName)
    {
        // A missing child is ignored, and the layout is flagged for rebuild only when a button was
        // actually hidden.
        Transform button = _mainFrame.transform.Find(buttonName);
        if (button != null)
        {
            button.gameObject.SetActive(false);
            needRebuild = true;
        }
    }

    private void UpdateHeader()
    {
        // Without a normal header nothing happens at all. Otherwise, for any non-zero type, only
        // the header matching the type stays active and the other two are hidden.
        if (normalHeader != null)
        {
            Debug.Log("UpdateHeader -> currentHeaderType = " + headerType);
            if (headerType == HEADER_TYPE_UNKONW)
            {
                return;
            }

            normalHeader.SetActive(headerType == HEADER_TYPE_NO_AD);
            fbHeader.SetActive(headerType == HEADER_TYPE_FB);
            mopubHeader.SetActive(headerType == HEADER_TYPE_MOPUB);

            // Each switch to the no-ad header shrinks the frame by 321 px again, split as 160 from
            // the top and 160 from the bottom because of integer division. It is not idempotent,
            // so OnClickCloseAd applies it once.
            if (headerType == HEADER_TYPE_NO_AD)
            {
                RectTransform frameRect = _frame.GetComponent<Image>().rectTransform;
                Vector2 offsetMax = frameRect.offsetMax;
                Vector2 offsetMin = frameRect.offsetMin;
                int heightDiff = 321;
                frameRect.offsetMax = new Vector2(offsetMax.x, offsetMax.y - heightDiff / 2);
                frameRect.offsetMin = new Vector2(offsetMin.x, offsetMin.y + heightDiff / 2);
            }

            needRebuild = true;
        }
    }

    private void OnClickCloseAd()
    {
        // Sets the field directly and then calls UpdateHeader, which has the same effect as
        // assigning headerType = HEADER_TYPE_NO_AD.
        mHeaderType = HEADER_TYPE_NO_AD;
        UpdateHeader();
    }
}
