/*
 * Drives the end-of-game dialog through three panels shown one after another: a result panel with
 * moves, time, score and best score, an optional chest panel, and a four-card draw where one card
 * is redeemed as a reward. Awake hides all panels and fixes the reward day. Start fills the result
 * panel, AnimateShow plays the entry armature, and Update waits one second before the result rows
 * fade in one by one. Daily limits on chest rewards live in Prefs counters that HasReward and
 * IsVideoNeeded read and AquireReward advances. Card animations are chained through action
 * sequences and shared counters that gate each next stage, and OnRatingResult ends the dialog by
 * starting a new game or finishing a daily challenge.
 */
using System;
using System.Collections.Generic;
using DragonBones;
using UnityEngine.UI;
using UnityEngine;


public class DialogGameResultController : DialogController
{
    [SerializeField]
    private Text _textMove;
    [SerializeField]
    private Text _textTime;
    [SerializeField]
    private Text _textScore;
    [SerializeField]
    private Text _textBestScore;

    /// <summary>
    /// Set by the caller before Start. When true, the best-score label shows this game's score
    /// instead of the stored best and the new-record armature is shown; IsNewBest can compute the
    /// value.
    /// </summary>
    public bool isNewBestScore;

    public int move;
    public int timeSecs;
    public int score;

    public ScoringMethod scoringMethod;

    /// <summary>
    /// Real time at which AnimateShow began. Update compares against it so the row fade-in starts
    /// kEnterElapsed seconds later, independent of Time.timeScale.
    /// </summary>
    private float mEnterStartTime;
    private bool mStartAnimatePlaying;

    /// <summary>
    /// Decided when the chest panel opens. It becomes true once two free rewards have been taken;
    /// then opening the chest requires a finished rewarded video, and the reward counts against the
    /// daily counter.
    /// </summary>
    private bool mIsVideoNeeded;

    private const float kEnterElapsed = 1f;

    /// <summary>
    /// Computed in Start. When true, the chest panel gets the activity's tag asset and card rewards
    /// use Activity.chestOnWinCoinTimes instead of 1.
    /// </summary>
    private bool usingActivityConfig;
    private GameObject chestReadyTag;

    /// <summary>
    /// Elements faded in on entry, in order: Row1 to Row7 and then the chosen result button, eight
    /// entries in total.
    /// </summary>
    private List<IAlphaPropertyAccessor> mFadeInRows;

    [SerializeField] private RectTransform panelResult;
    [SerializeField] private RectTransform panelReward;
    [SerializeField] private RectTransform panelDrawReward;

    [SerializeField]
    private GameObject buttonNewGameOfResult;
    [SerializeField]
    private GameObject buttonCompleteOfResult;
    [SerializeField]
    private GameObject buttonGetRewardOfResult;
    [SerializeField]
    private GameObject buttonNewGameOfReward;
    [SerializeField]
    private GameObject buttonCompleteOfReward;
    [SerializeField]
    private GameObject buttonNewGameOfDraw;
    [SerializeField]
    private GameObject buttonCompleteOfDraw;

    /// <summary>
    /// Captured once in Awake, so every day comparison in HasReward and AquireReward uses the same
    /// day even if the dialog stays open past midnight.
    /// </summary>
    private DateTime mGetRewardDate;
    
    [SerializeField]
    private UnityArmatureComponent _mainArmature;
    [SerializeField]
    private UnityArmatureComponent _newRecordArmature;
        
    private UnityArmatureComponent mChestOpen;
    private UnityArmatureComponent mChestReady;

    /// <summary>
    /// Counters for the card animation stages. Fade-in starts at 4 and the flip and fade-out stages
    /// at 3, one per unselected card. Each finished animation decrements its counter, and reaching
    /// 0 starts the next stage or, for fade-in, enables card clicks.
    /// </summary>
    private int mDrawCardFadingInCount;
    private int mDrawCardFlipCount;
    private int mDrawCardFadingOutCount;

    public Game game { get; set; }

    public override bool backCancelable
    {
        get { return false; }
    }

	void Awake()
	{
	    panelResult.gameObject.SetActive(false);
	    panelReward.gameObject.SetActive(false);
	    panelDrawReward.gameObject.SetActive(false);

	    mGetRewardDate = DateTime.Now;

        // Paired with the GameWinEnd event sent in OnDestroy.
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
	}

    protected override void OnDestroy()
    {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinEnd);
        // Removes any rewarded-video listener left from OnClickButtonChest when the video never
        // reported Finished.
        AdManager.GetInstance().RemoveRewardedVideoListener();
        base.OnDestroy();
        
    }

    protected override void Start()
    {
        base.Start();

        // Evaluated before InitPanelResult and kept for the dialog's lifetime, so the chest and
        // card panels use the same decision.
        usingActivityConfig = Activity.isReady && Activity.isInValidTime && Activity.PrecheckChestOnWin();

	    SoundManager.GetInstance().PlayAudio(AudioID.Dialog, "dialog_show_game_result");

        InitPanelResult();
    }

    private void InitPanelResult()
    {
        panelResult.gameObject.SetActive(true);

        // The button is picked before the row list is built because its image becomes the last
        // fade-in entry. It is Get Reward if HasReward allows it, otherwise New Game in normal
        // mode or Complete in other modes. All three start hidden, and only the chosen one is
        // reactivated by ShowUIsAnimate.
        bool hasReward = HasReward();
        buttonNewGameOfResult.SetActive(false);
        buttonCompleteOfResult.SetActive(false);
        buttonGetRewardOfResult.SetActive(false);
	    GameObject button = hasReward ? buttonGetRewardOfResult :  (game.mode == Game.Mode.Normal ? buttonNewGameOfResult : buttonCompleteOfResult);

        _newRecordArmature = panelResult.Find("Panel").Find("Row7").Find("newrecordanm").GetComponent<UnityArmatureComponent>();

        mFadeInRows = new List<IAlphaPropertyAccessor>();
        // Each row fades through its CanvasGroup when it has one and through its Image otherwise,
        // so every row needs one of the two.
        for (int i = 1; i <= 7; i++)
        {
            GameObject go = panelResult.Find("Panel").Find("Row" + i).gameObject;
            if (go.GetComponent<CanvasGroup>() != null)
            {
                mFadeInRows.Add(new CanvasGroupAlphaAccessor(go.GetComponent<CanvasGroup>()));
            }
            else
            {
                mFadeInRows.Add(new UIImageAlphaAccessor(go.GetComponent<Image>()));
            }
        }
        mFadeInRows.Add(new UIImageAlphaAccessor(button.GetComponent<Button>().image));

        _textMove.text = string.Format("{0}", move);
        // Time shows as minutes and seconds; for example 125 seconds gives 02:05. Minutes are not
        // capped at 59.
        _textTime.text = string.Format("{0:D2}:{1:D2}", timeSecs / 60, timeSecs % 60);
        // Scores that are not STANDARD get a dollar prefix, both for this game and for the best
        // score.
        if (scoringMethod == ScoringMethod.STANDARD)
        {
            _textScore.text = string.Format("{0}", score);
        }
        else
        {
            _textScore.text = string.Format("${0}", score);
        }

        int bestScore;
        if (isNewBestScore)
        {
            bestScore = score;
        }
        else
        {
            // Without a new best, the label shows the stored best for this scoring method.
            bestScore = Prefs.Instance.GetInt(Prefs.GetBestScoreKey(scoringMethod));
        }
        if (scoringMethod == ScoringMethod.STANDARD)
        {
            _textBestScore.text = string.Format("{0}", bestScore);
        }
        else
        {
            _textBestScore.text = string.Format("${0}", bestScore);
        }

        _newRecordArmature.gameObject.SetActive(isNewBestScore);

        // Rows start hidden and are revealed by ShowUIsAnimate once the entry animation has had
        // kEnterElapsed seconds.
        HideUIs();
    }

    private void InitPanelReward()
    {
        panelReward.gameObject.SetActive(true);

        // Evaluated from the counters before this reward is taken, and used later by AquireReward
        // to decide which counter to advance.
        mIsVideoNeeded = IsVideoNeeded();

        if (game.mode == Game.Mode.Normal)
        {
            buttonNewGameOfReward.SetActive(true);
        }
        else
        {
            buttonCompleteOfReward.SetActive(true);
        }

        mChestReady = panelReward.Find("ChestReady").GetComponent<UnityArmatureComponent>();
        mChestOpen = panelReward.Find("ChestOpen").GetComponent<UnityArmatureComponent>();
        
        
        mChestReady.gameObject.SetActive(true);
        mChestOpen.gameObject.SetActive(false);

        // The "shipin" slot of the ready chest is shown only when a video is required to open it.
        mChestReady.slotsRoot.transform.Find("shipin").gameObject.SetActive(mIsVideoNeeded);

        if (usingActivityConfig)
        {
            GameObject tagPrefab = Activity.LoadChestOnWinAsset();
            chestReadyTag = Instantiate(tagPrefab, panelReward.transform);
        }
    }

    private void InitPanelDrawCards()
    {
        // Card clicks are ignored until all four fade-ins have finished and brought this counter
        // to 0.
        mDrawCardFadingInCount = 4;

        RewardCardController.InitRandomState();

        for (int i = 1; i <= 4; i++)
        {
            Transform tranCard = panelDrawReward.Find("Card" + i);
            CanvasGroupAlphaAccessor cardAlphaAccessor = new CanvasGroupAlphaAccessor(tranCard.GetComponent<CanvasGroup>());

            // Card i waits (i − 1) × 0.2 s and then fades in over 0.2 s, so cards 1 to 4 are fully
            // visible at 0.2, 0.4, 0.6 and 0.8 s.
            ActionRunWait awaitBeforeFade = new ActionRunWait(this, (i - 1) * 0.2f);

            cardAlphaAccessor.alpha = 0;

            new ActionRunSequence(this, 
                awaitBeforeFade,
                new ActionRunAlphaChangeTo(this, cardAlphaAccessor, 1, 0.2f), 
                new ActionRunCallFunc(this, () => mDrawCardFadingInCount--)
                ).Run();

            RewardCardController rewardCard = tranCard.GetComponent<RewardCardController>();

            if (usingActivityConfig)
            {
                rewardCard.Init(RewardCardController.GetRandomReward(Activity.chestOnWinCoinTimes));
            }
            else
            {
                rewardCard.Init(RewardCardController.GetRandomReward(1));
            }

            // Each card's back button redeems that card; the closure captures the card of its own
            // iteration.
            rewardCard.cardBackButton.onClick.AddListener(delegate { OnClickDrawCard(rewardCard); });
        }

    }

    private void AquireReward(RewardCardController selectedCard)
    {
        RewardCardController.Reward reward = selectedCard.reward;

        // RedeemChestReward grants the reward, and the branch below then advances the counters
        // that HasReward reads.
        RewardCardController.RedeemChestReward(reward);

        if (reward.rewardType == RewardCardController.RewardType.Backdrop)
        {
            AppUtils.Upload101("solitaire_background_unlock", string.Empty, "3", ThemeParser.GetBean(reward.rewardValue.ToString()).tab, true);
        }

        // Video rewards are counted per day: on a new day the daily counter restarts at 1 and the
        // stored day is updated, otherwise it grows by one. Rewards without a video add to the
        // free counter, and after two of them IsVideoNeeded becomes true.
        if (mIsVideoNeeded)
        {
            string timeLast = Prefs.Instance.GetString("get_reward_time_last");
            string timeNow = string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day);

            if (!timeLast.Equals(timeNow))
            {
                Prefs.Instance.SetInt("get_reward_count_daily", 1);
                Prefs.Instance.SetString("get_reward_time_last", string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day));
            }
            else
            {
                Prefs.Instance.SetInt("get_reward_count_daily", Prefs.Instance.GetInt("get_reward_count_daily") + 1);
            }
        }
        else
        {
            Prefs.Instance.SetInt("get_reward_count_free", Prefs.Instance.GetInt("get_reward_count_free") + 1);
        }

        Prefs.Instance.Save();
    }

    private void OnClickDrawCard(RewardCardController selectedCard)
    {
        // Clicks during the fade-in are ignored. Once a click is accepted, all four back buttons
        // are disabled so only one card is redeemed.
        if (mDrawCardFadingInCount == 0)
        {
            selectedCard.selected = true;
            AquireReward(selectedCard);

            for (int i = 1; i <= 4; i++)
            {
                RewardCardController rewardCard = panelDrawReward.Find("Card" + i).GetComponent<RewardCardController>();

                rewardCard.cardBackButton.interactable = false;
            }

            const float FLIP_TIME = 0.5f;

            ActionRunFlip flipSelected = new ActionRunFlip(this, selectedCard.transform, new Vector3(0, 90, 0), FLIP_TIME);
            ActionRunCallFunc flipBackUnselected = new ActionRunCallFunc(this, () => FlipUnselectedCards(selectedCard));

            // The selected card flips over 0.5 s, a further 0.5 s wait follows, and then the other
            // three cards are flipped.
            new ActionRunSequence(this, flipSelected, new ActionRunWait(this, FLIP_TIME), flipBackUnselected).Run();
        }

    }

    private void FlipUnselectedCards(RewardCardController selectedCard)
    {
        const float FLIP_TIME = 0.5f;
        // The three unselected cards flip with delays of 0, 0.375 and 0.75 s (0.5 × 0.75 × n).
        // After the last one finishes, a 1 s wait comes before the fade-out.
        mDrawCardFlipCount = 3;
        int flipCounter = 0;

        for (int i = 1; i <= 4; i++)
        {
            RewardCardController card = panelDrawReward.Find("Card" + i).GetComponent<RewardCardController>();
            if (card != selectedCard)
            {
                ActionRunWait awaitBeforeFlipping = new ActionRunWait(this, FLIP_TIME * 0.75f * (flipCounter++));
                ActionRunFlip flipBack = new ActionRunFlip(this, card.transform, new Vector3(0, 90, 0), FLIP_TIME);

                new ActionRunSequence(this, awaitBeforeFlipping, flipBack,
                    new ActionRunCallFunc(this, () =>
                    {
                        mDrawCardFlipCount--;
                        if (mDrawCardFlipCount == 0)
                        {
                            new ActionRunSequence(this, new ActionRunWait(this, 1), new ActionRunCallFunc(this, () => FadeOutUnSelectedCards(selectedCard))).Run();
                        }
                    })).Run();
            }
        }
    }

    private void FadeOutUnSelectedCards(RewardCardController selectedCard)
    {
        const float FADING_TIME = 0.2f;

        // The three cards fade out over 0.2 s each with delays of 0, 0.2 and 0.4 s, and the last
        // completion moves the selected card into focus.
        mDrawCardFadingOutCount = 3;
        int fadeOutCounter = 0;

        for (int i = 1; i <= 4; i++)
        {
            RewardCardController card = panelDrawReward.Find("Card" + i).GetComponent<RewardCardController>();
            if (card != selectedCard)
            {
                ActionRunWait awaitBeforeFadingOut = new ActionRunWait(this, FADING_TIME * (fadeOutCounter++));
                ActionRunAlphaChangeTo fadingOut = new ActionRunAlphaChangeTo(this, new CanvasGroupAlphaAccessor(card.GetComponent<CanvasGroup>()), 0, FADING_TIME);

                new ActionRunSequence(this, awaitBeforeFadingOut, fadingOut, new ActionRunCallFunc(this, () =>
                {
                    mDrawCardFadingOutCount--;
                    if (mDrawCardFadingOutCount == 0)
                    {
                        FocusOnSelectedCard(selectedCard);
                    }
                })).Run();
            }
        }
    }

    private void FocusOnSelectedCard(RewardCardController selectedCard)
    {
        Transform focusPoint = panelDrawReward.Find("FocusPoint").transform;
        // Reparenting under FocusPoint before the move keeps the card there afterwards. The move
        // and the scale are passed together in one ActionRunSpawn lasting 0.5 s, after which the
        // New Game button (normal mode) or the Complete button fades in over the same time.
        selectedCard.transform.parent = focusPoint;
        
        const float MOVE_AND_SCALE_TIME = 0.5f;

        ActionRunMoveTo moveToFocusPoint = new ActionRunMoveTo(this, selectedCard.transform, focusPoint.position, MOVE_AND_SCALE_TIME);
        ActionRunScaleTo scaleUsingTime = new ActionRunScaleTo(this, selectedCard.transform, new Vector3(1.32f, 1.36f, 1), MOVE_AND_SCALE_TIME);

        new ActionRunSequence(this, new ActionRunSpawn(this, moveToFocusPoint, scaleUsingTime), new ActionRunCallFunc(this, () =>
        {
            GameObject button = game.mode == Game.Mode.Normal ? buttonNewGameOfDraw : buttonCompleteOfDraw;
            button.gameObject.SetActive(true);
            UIImageAlphaAccessor alphaAccessor = new UIImageAlphaAccessor(button.GetComponent<Image>());
            alphaAccessor.alpha = 0;
            new ActionRunAlphaChangeTo(this, alphaAccessor, 1, MOVE_AND_SCALE_TIME).Run();
        })).Run();
    }

    private void SwitchToDrawCards()
    {
        // The activity tag exists only when usingActivityConfig was true.
        if (chestReadyTag != null)
        {
            chestReadyTag.SetActive(false);
        }
        mChestReady.gameObject.SetActive(false);

        mChestOpen.gameObject.SetActive(true);

        mChestOpen.armature.animation.Reset();
        mChestOpen.armature.animation.FadeIn("noc", -1, -1, 0);

        panelReward.Find("ButtonChest").gameObject.SetActive(false);

        // The panel switch waits for the length of the "noc" chest animation, then replaces the
        // chest panel with the card panel and sets up the cards.
        ActionRunWait awaitOpenChestAnim = new ActionRunWait(this, mChestOpen.armature.animation.animations["noc"].duration);
        awaitOpenChestAnim.doneCallback = delegate(ActionRun a)
        {
            panelReward.gameObject.SetActive(false);
            panelDrawReward.gameObject.SetActive(true);
            InitPanelDrawCards();
        };
        awaitOpenChestAnim.Run();
    }

	void Update ()
	{
	    // AnimateShow arms this check, and it fires only once because the flag is cleared before
	    // the rows start to fade.
	    if (mStartAnimatePlaying && Time.realtimeSinceStartup - mEnterStartTime >= kEnterElapsed)
	    {
	        mStartAnimatePlaying = false;
            
            ShowUIsAnimate();
	    }
    }

    private bool HasReward()
    {
        string timeLast = Prefs.Instance.GetString("get_reward_time_last");
        string timeNow = string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day);

        int countLast = Prefs.Instance.GetInt("get_reward_count_daily");

        // A reward is offered while fewer than two free rewards were taken, while fewer than three
        // daily rewards were counted, or when the stored reward day is not today. For example,
        // free 2, daily 3 and today stored gives false, while the same counters with an earlier
        // day stored give true.
        return Prefs.Instance.GetInt("get_reward_count_free") < 2 || countLast < 3 || !timeLast.Equals(timeNow);
    }

    private bool IsVideoNeeded()
    {
        return Prefs.Instance.GetInt("get_reward_count_free") >= 2;
    }

    private void OnRewardVideoStateChange(AdManager.RewardedVideoState state, int arg1, int arg2, string extra)
    {
        // Only the Finished state opens the chest. On any other state the listener stays
        // registered and the chest stays closed.
        if (state == AdManager.RewardedVideoState.Finished)
        {
            AppUtils.Upload103("solitaire_video_start", extra, "2", arg1);

            AdManager.GetInstance().RemoveRewardedVideoListener();

            SwitchToDrawCards();
        }
    }

    public void OnClickButtonNewGame()
    {
        // Only sends the rating-guide message; the new game itself is started in OnRatingResult.
        AppUtils.SendHostMessage(GameConstants.MSG_SHOW_RATING_GUIDE, 0, 0);
    }

    public void OnClickButtonGetReward()
    {
        panelResult.gameObject.SetActive(false);

        InitPanelReward();
    }

    public void OnClickButtonChest()
    {
        // When a video is required, the chest opens from OnRewardVideoStateChange after the video
        // finishes; otherwise it opens at once.
        if (mIsVideoNeeded)
        {
            AdManager.GetInstance().AddRewardedVideoListener(OnRewardVideoStateChange);
            AdManager.GetInstance().ShowRewardedVideo(2);
        }
        else
        {
            SwitchToDrawCards();
        }
    }

    protected override void AnimateShow()
    {
        mStartAnimatePlaying = true;
        mEnterStartTime = Time.realtimeSinceStartup;
        // Starts the dialog's entry armature animation; the rows stay hidden until Update sees
        // kEnterElapsed seconds pass.
        _mainArmature.animation.FadeIn("jiesuan", -1, -1, 0);
    }

    void HideUIs()
    {
        if (mFadeInRows != null)
        {
            for (int i = 0; i < mFadeInRows.Count; i++)
            {
                mFadeInRows[i].alphaComponent.gameObject.SetActive(false);
            }
        }
    }

    void FadeInRow(int index)
    {
        const float kElapsedPerRow = 0.15f;
        // Each entry fades to full alpha in 0.15 s and its completion starts the next one, so the
        // eight entries take 1.2 s in all.
        var anim = new ActionRunAlphaChangeTo(this, mFadeInRows[index], 1, kElapsedPerRow);
        anim.doneCallback = delegate(ActionRun a)
        {
            if (index + 1 < mFadeInRows.Count)
            {
                FadeInRow(index + 1);
            }
        };
        anim.Run();
    }

    void ShowUIsAnimate()
    {
        if (mFadeInRows != null)
        {
            for (int i = 0; i < mFadeInRows.Count; i++)
            {
                mFadeInRows[i].alphaComponent.gameObject.SetActive(true);
                // All entries are activated at alpha 0 first, so they are in place but invisible
                // until their turn in the chain.
                mFadeInRows[i].alpha = 0;
            }
            FadeInRow(0);
        }
    }


    public static bool IsNewBest(ScoringMethod scoring, int score)
    {
        bool bRet;
        string bestScoreKey = Prefs.GetBestScoreKey(scoring);
        // Without a stored best, any score is new. With one, only a strictly higher score counts,
        // so a tie returns false.
        if (Prefs.Instance.ContainsKey(bestScoreKey))
        {
            int rec = Prefs.Instance.GetInt(bestScoreKey);
            if (rec >= score)
            {
                bRet = false;
            }
            else
            {
                bRet = true;
            }
        }
        else
        {
            bRet = true;
        }
        return bRet;
    }

    private int FinishDailyChallengeGame()
    {
        int chestReceive;
        // total_win_token grows on every finished challenge, while valid_win_token stops at the
        // last chest condition, 7.
        int totalWinToken = Prefs.Instance.GetInt("total_win_token");
        int validWinToken = Prefs.Instance.GetInt("valid_win_token");
        totalWinToken++;

        string[] chests = new string[]{"daily_chest_3", "daily_chest_5", "daily_chest_7"};
        int[] chestConditions = new int[] {3, 5, 7};

        // Below 7, the valid count grows and the win earns a chest, so 1 is returned; reaching
        // exactly 3, 5 or 7 also sets that chest's flag. For example, 4 becomes 5 and sets
        // daily_chest_5, while at 7 nothing changes and 0 is returned.
        if (validWinToken < chestConditions[chestConditions.Length - 1])
        {
            validWinToken++;

            chestReceive = 1;
            for (int i = 0; i < chestConditions.Length; ++i)
            {
                if (validWinToken == chestConditions[i])
                {
                    Prefs.Instance.SetInt(chests[i], 1);
                    break;
                }
            }
        }
        else
        {
            chestReceive = 0;
        }

        // add record
        DailyChallengeRecords.Instance.AddRecord(game.year, game.month, game.day);
        DailyChallengeRecords.Instance.OutputToPrefs();

        Prefs.Instance.SetInt("total_win_token", totalWinToken);
        Prefs.Instance.SetInt("valid_win_token", validWinToken);

        Prefs.Instance.Save();

        return chestReceive;
    }

    // 评论结果接口
	public void OnRatingResult(string extra) 
	{
        Debug.Log("DialogGameResultController -> received message : OnRatingResult ");

	    // Normal mode starts a new game and logs it when a configuration is returned.
	    // Daily-challenge mode records the win and opens the daily-challenge dialog, passing the
	    // chest result to AwardOnStart. Any other mode only dismisses the dialog.
	    switch (game.mode)
	    {
            case Game.Mode.Normal:
	            Game.StartGameReturn cfg = game.StartNewGame();
	            if (cfg != null)
	            {
	                AppUtils.Upload101("solitaire_game_open", string.Empty, "3", StatCode.GetTab(game.mode, cfg.scoringMethod, cfg.drawCount), true);
	            }
                break;
            case Game.Mode.DailyChallenge:
                int chestReceive = FinishDailyChallengeGame();

                GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
                DialogDailyChallengeController dialog = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogDailyChallengeController;
                dialog.game = game;
                dialog.backToStartNewGame = true;
                dialog.AwardOnStart(game.year, game.month, game.day, chestReceive);
	            break;
	    }

		Dismiss();
	}
}
