/*
 * Drives a solitaire table: it deals each game, tracks the game state, moves, time and score, and
 * turns events from the GameView into sounds, score changes, statistics uploads and dialogs. A
 * deal comes from StartNewGame (saved draw mode and scoring method), from StartDailyChallengeGame
 * (a deal chosen by date) or from RestartGame (the last deal again). Each of these clears the
 * view, loads the data, starts the view and moves to RunningPreparing. The first drag, draw or
 * magic-stick move then switches to RunningPlaying and starts the clock. Every finished move is
 * scored and then checked for a win, an auto-collectable position or a dead end. Persistent
 * counters and best scores live in Prefs, and the live Game is reached through GetInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Unity runs Awake before Start, so the view callback, the timer callback and the listeners are
/// wired before Start deals the first game; Update then feeds frame time into the game clock.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Reference resolution: AdjustMainCameraToFit keeps these 1080 design pixels across the screen
    /// width on any aspect, using 1920 of them over the camera's scene height to get pixels per
    /// world unit.
    /// </summary>
    public const int designedWidthPixels = 1080;
    public const int designedHeightPixels = 1920;

    /// <summary>
    /// Normal deals come from saved settings; DailyChallenge deals come from a date, and at a dead
    /// end they offer Replay and Cancel rather than New Game.
    /// </summary>
    public enum Mode
    {
        Normal,
        DailyChallenge
    }

    public enum State
    {
        Empty,                  // 开局前
        RunningPreparing,       // 处于游戏中，并且游戏未开始，即状态为GameView.State.Running时
        RunningPlaying,         // 游戏中，并且游戏已开始，即状态为GameView.State.Running时
        RunningEnd,             // 处于游戏胜利的状态，即状态为GameView.State.Celebrating时
    }

    /// <summary>
    /// Carries the scoring method and draw count of the deal just started, which callers turn into
    /// a statistics tab through StatCode.GetTab.
    /// </summary>
    public class StartGameReturn
    {
        public ScoringMethod scoringMethod;
        public int drawCount;

        public StartGameReturn(ScoringMethod scoringMethod, int drawCount)
        {
            this.scoringMethod = scoringMethod;
            this.drawCount = drawCount;
        }
    }

    /// <summary>
    /// Holds the first Game that ran Awake; later instances never replace it.
    /// </summary>
    private static Game sInstance;

    public GameView gameView;

    [SerializeField] private Text timeText;
    [SerializeField] private Text scoreText;
    [SerializeField] private Text moveCountText;
    [SerializeField] private Button buttonAutoCollect;
    [SerializeField] private Button buttonMagicStick;
    [SerializeField] private Button buttonMagicStickLeft;
    [SerializeField] private Button buttonSkipCelebrate;
    [SerializeField] private BottomMenuBarController menuBarBottom;
    [SerializeField] private SoundManager soundManager;
    [SerializeField] private Image redDot;
    [SerializeField] private GameObject wingBox;

    public Mode mode;
    public int year;
    public int month;
    public int day;

    /// <summary>
    /// Set when a game reaches a dead end and cleared on a win. While it is set, GenerateGameData
    /// picks a preset deal through CreateWinnableGame instead of a random number. Abandoning a game
    /// leaves it unchanged.
    /// </summary>
    private bool isLastGameDead;
    /// <summary>
    /// Turned on by OneKeyWin and cleared whenever a deal starts. While it is on and
    /// DialogGoldFingerController.allowGoldFinger is true, each finished magic-stick move starts
    /// another one.
    /// </summary>
    private bool isOneKeyWinCheating;
    /// <summary>
    /// Lets the activity summary dialog open at most once for this Game instance.
    /// </summary>
    private bool hasShowedActivityDialog;
    /// <summary>
    /// Keeps OnActivityReady from being subscribed to Activity.onReadyEvent more than once;
    /// OnDestroy unsubscribes it.
    /// </summary>
    private bool activityReadyListenerAdded;
    /// <summary>
    /// The current game's deal; RestartGame reloads it unchanged, and every statistics tab reads
    /// its drawCount.
    /// </summary>
    private BasicGameData mLastInitGameData;
    /// <summary>
    /// Non-null only while the skip-celebration button is animating; CelebrateEnd and the skip
    /// button both test it, so the result dialog opens only once.
    /// </summary>
    private ActionRun mActionButtonSkipCelebrate;
    /// <summary>
    /// Picks which of the ten collect clips plays next; reset to 0 for each deal so every game
    /// starts at the first clip.
    /// </summary>
    private int mIndexAudioCollect = 0;
    /// <summary>
    /// Result of the best-score check at the last win, passed on to the result dialog.
    /// </summary>
    private bool mIsNewBest;
    /// <summary>
    /// Theme item unlocked by the last win; it is shown in an award dialog once the next deal
    /// finishes dealing, and then cleared.
    /// </summary>
    private ThemeBean _redeemBean;
    /// <summary>
    /// Only one rewarded video is allowed per deal: once this is true and no stick is left, the
    /// magic-stick buttons and dialogs are disabled.
    /// </summary>
    private bool mHasWatchMagicStickVideo;
    private bool mHasUsedMagicStick;
    /// <summary>
    /// Start time and tap count for the four-tap gesture in OnClickButtonGoldFinger.
    /// </summary>
    private float firstClickTime;
    private int clickCount;
    /// <summary>
    /// The wing box's offsetMax as laid out in the scene, captured in Awake so ShowWingBox can put
    /// the box back at its start each time.
    /// </summary>
    private Vector2 mInitOffsetWingBox;

    /// <summary>
    /// Game clock; it advances only through Update and reports whole-second changes to
    /// OnSecChanged.
    /// </summary>
    private Timer mTimer = new Timer();
    /// <summary>
    /// The ten most recent deals, oldest first; CreateWinnableGame avoids repeating any of them.
    /// </summary>
    private List<BasicGameData> historyGameData = new List<BasicGameData>();

    // 状态和状态转换相关的方法
    public State currentState { get; set; }

    // 计分数据

    // 计分方式
    public ScoringMethod scoringMethod { get; set; }

    // 当前分数
    public int score { get; set; }

    // 步数
    public int moveCount { get; set; }

    // 当前已用时
    public float elapsedTime
    {
        // Reads and writes pass straight through to mTimer, so setting this property moves the
        // clock itself.
        get
        {
            return mTimer.elapsedTime;
        }
        set
        {
            mTimer.elapsedTime = value;
        }
    }

    // 魔棒数

    public int magicStickCount { get; set; }


    /// <summary>
    /// Returns null until the first Game has run Awake.
    /// </summary>
    public static Game GetInstance()
    {
        return sInstance;
    }

    // 取得所有游戏相关的配置，和游戏状态无关
    private void LoadAllConfigs()
    {
        // Loads the preset deal table that CreateWinnableGame and the daily challenge draw game
        // numbers from.
        CardDistributionSelector.Load();
    }

    private void Awake()
    {
        // Only the first instance requests the version config, creates the resource controller and
        // loads the presets; a second instance still sets up its own view and widgets below.
        if (sInstance == null)
        {
            AppUtils.SendHostMessage(GameConstants.MSG_REQUEST_NEW_VERSION_CONFIG, 0, 0);
            ResourceController.GetInstance();
            LoadAllConfigs();
            sInstance = this;
        }
        // The camera is fitted before anything is drawn; see AdjustMainCameraToFit.
        AdjustMainCameraToFit();
        // Every GameView event is routed to OnGameViewEvent, which drives state, score and sound.
        gameView.handleEventDelegate = new GameView.HandleGameViewEvent(OnGameViewEvent);
        mTimer.onSecChanged = new Timer.OnSecChanged(OnSecChanged);
        // Both buttons start hidden: auto-collect shows only when a position becomes
        // auto-collectable, and skip only during the celebration.
        buttonAutoCollect.gameObject.SetActive(false);
        buttonSkipCelebrate.gameObject.SetActive(false);
        // Must be read before the wing box first animates, since ShowWingBox restores this value.
        mInitOffsetWingBox = wingBox.GetComponent<RectTransform>().offsetMax;
        // Zeroes the move, time and score displays before Start deals. currentState Empty makes
        // the first StartNewGame skip the interstitial ad and the failed-game upload.
        ResetMoveCount();
        ResetTimer();
        ResetScore();
        currentState = State.Empty;
        // The listener is removed in OnDestroy with the same key and method.
        Prefs.Instance.AddOnValueChangeListener("auto_hint", OnAutoHintChange);
    }

    private void OnDestroy()
    {
        Prefs.Instance.RemoveOnValueChangeListener("auto_hint", OnAutoHintChange);
        // Removing a handler that was never added leaves the event unchanged, so this runs whether
        // or not DealCardEnd ever subscribed.
        Activity.onReadyEvent -= OnActivityReady;
    }

    private void Start()
    {
        // The first deal begins as soon as the scene starts; the return value supplies the tab of
        // the open statistic.
        Game.StartGameReturn ret = StartNewGame();
        AppUtils.Upload101("solitaire_game_open", string.Empty, "5", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
    }

    private void OnActivityReady()
    {
        // Shows the summary only inside the activity's valid time, only once, and not while a game
        // is being played; an untouched deal, a won game or the empty state all allow it.
        if (Activity.isInValidTime && !hasShowedActivityDialog && currentState != State.RunningPlaying)
        {
            GameObject asset = Activity.LoadSummaryAsset();
            DialogManager.Instance.ShowDialog(asset);
            hasShowedActivityDialog = true;
        }
    }

    /// <summary>
    /// Data first, then the extra data such as deck traversal count and limit.
    /// </summary>
    public void LoadGame(IBasicGameData gameData, GameView.ExtraData extraData)
    {
        gameView.LoadGameData(gameData);
        gameView.LoadGameExtraData(extraData);
    }

    private void OnAutoHintChange(String key)
    {
        // The key is the one that changed, so its new saved value decides whether the auto-hint
        // countdown starts or is cancelled.
        if (Prefs.Instance.GetBool(key))
        {
            gameView.CountDownAutoHint();
        }
        else
        {
            gameView.CancelAutoHint();
        }
    }

    private void Update()
    {
        // The clock advances only here, by the frame's Time.deltaTime, which follows
        // Time.timeScale.
        mTimer.InjectTimeDelta(Time.deltaTime);
    }

    private int GetRandomGameNum()
    {
        // Seeds Unity's shared random generator with whole seconds since the Unix epoch, so two
        // calls in the same second give the same number, and later Random.Range calls such as the
        // start index in CreateWinnableGame draw from this seed. The int overload of Range
        // excludes its upper bound, so the result is 1 to int.MaxValue minus 1.
        int now = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        UnityEngine.Random.InitState(now);
        return UnityEngine.Random.Range(1, int.MaxValue);
    }

    private void PushHistoryGame(BasicGameData gameData)
    {
        // Keeps at most ten entries: at ten, the oldest is dropped before the new deal is added,
        // and this is the only place entries are added.
        if (historyGameData.Count == 10)
        {
            historyGameData.RemoveAt(0);
        }
        historyGameData.Add(gameData);
    }

    private BasicGameData CreateWinnableGame(int maxDrawCount)
    {
        BasicGameData ret = null;
        int capacity = CardDistributionSelector.GetCapacity();
        // Looks through the presets from one random index and takes the first that differs from every
        // recent deal; when every preset deal is in the history, takes the one at the start index.
        int start = UnityEngine.Random.Range(0, capacity);
        // n runs one step past capacity, and on that last pass the n < capacity test skips the
        // history comparison, so the loop always ends with a deal. Example with capacity 5 and
        // start 3: indices 3, 4, 0, 1, 2 are checked against history, then index 3 is taken as it
        // is.
        for (int n = 0; n <= capacity; ++n)
        {
            int idx = (start + n) % capacity;
            ret = new NumberedBasicGameData(maxDrawCount, CardDistributionSelector.GetGameNumber(idx));
            ret.DealCards();
            for (int i = 0; n < capacity && i < historyGameData.Count; ++i)
            {
                // A match discards this deal and moves on to the next index.
                if (ret.Equals(historyGameData[i]))
                {
                    ret = null;
                    break;
                }
            }
            if (ret != null)
            {
                break;
            }
        }
        return ret;
    }

    private BasicGameData GenerateGameData()
    {
        BasicGameData ret = null;
        // draw_mode becomes the deal's maximum draw count, which StartNewGame later reads back as
        // drawCount for the deck traversal limit.
        int maxDrawCount = Prefs.Instance.GetInt("draw_mode");
        int gameCount = Prefs.Instance.GetInt("game_count");
        // While the saved game_count is 0, 1 or 2, the preset tableau with that index is dealt.
        // After that, a dead end in the previous game selects a preset through CreateWinnableGame;
        // otherwise a random numbered deal is used.
        if (gameCount < 3)
        {
            ret = new PresetTableauCardsGameData(maxDrawCount, gameCount);
            ret.DealCards();
        }
        else if (isLastGameDead)
        {
            ret = CreateWinnableGame(maxDrawCount);
        }
        else
        {
            ret = new NumberedBasicGameData(maxDrawCount, GetRandomGameNum());
            ret.DealCards();
        }
        // The counter rises on every generated deal, preset ones included, and is saved right
        // away.
        Prefs.Instance.SetInt("game_count", Prefs.Instance.GetInt("game_count") + 1);
        Prefs.Instance.Save();
        return ret;
    }

    private void PromptDailyChallengeIfNeeded()
    {
        // The date string is built from local time as year, two-digit month and two-digit day, so
        // the string comparison detects the first deal of each calendar day.
        string startGameTimeLast = Prefs.Instance.GetString("start_game_time_last");
        DateTime now = DateTime.Now;
        string nowStr = string.Format("{0}-{1:D2}-{2:D2}", now.Year, now.Month, now.Day);
        if (startGameTimeLast != nowStr)
        {
            menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false);
            // The bubble is hidden at first, appears after 10 seconds and hides 6 seconds later;
            // the sequence runs on this component.
            new ActionRunSequence(this, new ActionRun[]
            {
                new ActionRunWait(this, 10f),
                new ActionRunCallFunc(this, delegate
                {
                    menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(true);
                }),
                new ActionRunWait(this, 6f),
                new ActionRunCallFunc(this, delegate
                {
                    menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false);
                })
            }).Run();
            AppUtils.Upload101WithEntrance("solitaire_bubbles_show", string.Empty, string.Empty);
        }
        else
        {
            menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false);
        }
        // The date is written on every call, so only the first deal of a day shows the bubble.
        Prefs.Instance.SetString("start_game_time_last", nowStr);
        Prefs.Instance.Save();
    }

    // 开始每日挑战游戏
    public StartGameReturn StartDailyChallengeGame(int year, int month, int day)
    {
        // The ad is offered only when an existing game is being replaced, never on the first deal
        // after Awake.
        if (currentState != State.Empty)
        {
            AdManager.GetInstance().ShowBelverioAdOutOfIntervalIfCan(AdManager.BelverioAdEntry.FullScreenEnterGame, 30f, null);
        }
        this.year = year;
        this.month = month;
        this.day = day;
        // A game left mid-play counts as failed. The upload uses the outgoing game's mode and
        // deal, because mLastInitGameData and mode are replaced further down.
        if (currentState == State.RunningPlaying)
        {
            AppUtils.Upload101WithTab("solitaire_game_fail", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
        }
        gameView.Clear();
        isOneKeyWinCheating = false;
        // Each deal starts with one magic stick and the rewarded video still available.
        magicStickCount = 1;
        mHasUsedMagicStick = false;
        mHasWatchMagicStickVideo = false;
        mIndexAudioCollect = 0;
        // Daily deals use a deckTraverseLimit of -1, the same value standard scoring gets in
        // StartNewGame.
        GameView.ExtraData extra = new GameView.ExtraData
        {
            deckTraverseCount = 0,
            deckTraverseLimit = -1
        };
        // The deal is fixed by the date: the distribution value for that year, month and day
        // becomes the game number, with a maximum draw count of 1.
        NumberedBasicGameData basicGameData = new NumberedBasicGameData(1, CardDistributionSelector.GetDistributionValue(new DateTime(year, month, day)));
        basicGameData.DealCards();
        mLastInitGameData = basicGameData;
        // Added to history, so CreateWinnableGame avoids repeating it while it is among the last
        // ten deals.
        PushHistoryGame(mLastInitGameData);
        LoadGame(mLastInitGameData, extra);
        gameView.StartGame();
        // RunningPreparing zeroes and stops the clock, zeroes the move count and refreshes the
        // stick buttons; the score is reset right after.
        ChangeState(State.RunningPreparing);
        ResetScore();
        mode = Mode.DailyChallenge;
        AppUtils.UACTrackEvent("solitaire_daily_enter");

        // Always returns null, so callers that test the result upload no open statistic for a
        // daily deal.
        return null;
    }

    // 开始普通的（非每日挑战）的游戏
    public StartGameReturn StartNewGame()
    {
        // Runs first on every new normal deal, so the daily-challenge bubble check sees each
        // start.
        PromptDailyChallengeIfNeeded();
        if (currentState != State.Empty)
        {
            AdManager.GetInstance().ShowBelverioAdOutOfIntervalIfCan(AdManager.BelverioAdEntry.FullScreenEnterGame, 30f, null);
        }
        ScoringMethod scoreMethod = Prefs.Instance.GetScoringMethod();
        int initScore = 0;
        // Vegas modes charge 52 up front. In cumulative mode the charge is taken from the saved
        // running total and saved at once, before any move: a saved total of 10 becomes -42, and
        // that is also the game's starting score.
        switch (scoreMethod)
        {
            case ScoringMethod.STANDARD:
                initScore = 0;
                break;
            case ScoringMethod.VEGAS:
                initScore = -52;   // 52 是牌数
                break;
            case ScoringMethod.VEGAS_CUMULATIVE:
                initScore = Prefs.Instance.GetInt("vegas_cumulative_score") - 52;
                Prefs.Instance.SetInt("vegas_cumulative_score", initScore);
                Prefs.Instance.Save();
                break;
        }
        // Uses the outgoing game's scoringMethod and deal, because both are replaced below.
        if (currentState == State.RunningPlaying)
        {
            AppUtils.Upload101WithTab("solitaire_game_fail", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
        }
        gameView.Clear();
        // Assigned before ResetScore, because SetScoreText picks the plain or dollar format from
        // this field.
        scoringMethod = scoreMethod;
        magicStickCount = 1;
        isOneKeyWinCheating = false;
        mHasUsedMagicStick = false;
        mHasWatchMagicStickVideo = false;
        mIndexAudioCollect = 0;
        // GenerateGameData also advances and saves the game counter.
        mLastInitGameData = GenerateGameData();
        PushHistoryGame(mLastInitGameData);
        // Standard scoring gets -1; Vegas modes allow 3 when the deal draws three cards and 1
        // otherwise.
        GameView.ExtraData extra = new GameView.ExtraData
        {
            deckTraverseCount = 0,
            deckTraverseLimit = scoreMethod == ScoringMethod.STANDARD ? -1 : (mLastInitGameData.drawCount == 3 ? 3 : 1)
        };
        LoadGame(mLastInitGameData, extra);
        gameView.StartGame();
        ChangeState(State.RunningPreparing);
        ResetScore(initScore);
        mode = Mode.Normal;
        // Returns the scoring method and draw count so the caller can build the statistics tab.
        return new StartGameReturn(scoringMethod, mLastInitGameData.drawCount);
    }

    public StartGameReturn RestartGame()
    {
        // The ad is offered even when there is no game to restart.
        AdManager.GetInstance().ShowBelverioAdOutOfIntervalIfCan(AdManager.BelverioAdEntry.FullScreenEnterGame, 30f, null);
        // Before the first deal nothing is restarted and null is returned.
        if (currentState == State.RunningPreparing || currentState == State.RunningPlaying || currentState == State.RunningEnd)
        {
            // Scoring is re-read from settings, so a restart can change the scoring method while
            // keeping the same deal; the Vegas charges are applied again exactly as in
            // StartNewGame.
            scoringMethod = Prefs.Instance.GetScoringMethod();
            int initScore = 0;
            switch (scoringMethod)
            {
                case ScoringMethod.STANDARD:
                    initScore = 0;
                    break;
                case ScoringMethod.VEGAS:
                    initScore = -52;    // 52 是牌数
                    break;
                case ScoringMethod.VEGAS_CUMULATIVE:
                    initScore = Prefs.Instance.GetInt("vegas_cumulative_score") - 52;
                    Prefs.Instance.SetInt("vegas_cumulative_score", initScore);
                    Prefs.Instance.Save();
                    break;
            }
            if (currentState == State.RunningPlaying)
            {
                AppUtils.Upload101WithTab("solitaire_game_fail", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
            }
            gameView.Clear();
            magicStickCount = 1;
            isOneKeyWinCheating = false;
            mHasUsedMagicStick = false;
            mHasWatchMagicStickVideo = false;
            mIndexAudioCollect = 0;
            GameView.ExtraData extra = new GameView.ExtraData
            {
                deckTraverseCount = 0,
                deckTraverseLimit = scoringMethod == ScoringMethod.STANDARD ? -1 : (mLastInitGameData.drawCount == 3 ? 3 : 1)
            };
            // Reloads the same deal object and does not push it to history again.
            LoadGame(mLastInitGameData, extra);
            gameView.StartGame();
            ChangeState(State.RunningPreparing);
            ResetScore(initScore);
            AppUtils.Upload101WithTab("solitaire_game_replay", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));

            return new StartGameReturn(scoringMethod, mLastInitGameData.drawCount);
        }
        return null;
    }

    public void OnClickButtonUndo()
    {
        // Undo works only while the clock runs, no card animation is in progress and the view
        // itself is in Running.
        if (currentState == State.RunningPlaying && !gameView.isRunningAnimate && gameView.currentState == GameView.State.Running)
        {
            // After an undo the position may no longer be auto-collectable; the button comes back
            // only when a later move reports that again.
            if (buttonAutoCollect.gameObject.activeSelf)
            {
                buttonAutoCollect.gameObject.SetActive(false);
            }
            // Cancels any pending auto hint and then starts its countdown again.
            gameView.CancelAutoHint();
            gameView.CountDownAutoHint();
            gameView.UndoOperation();
            soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_CONCAT, "concat&draw");  // 播放撤销音效
            AppUtils.Upload101WithTab("solitaire_undo", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
            AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty, 4);
            AppUtils.UACTrackEvent("solitaire_items_use", GameConstants.UAC_EVENT_ITEM_USE_COUNT);
        }
    }

    public void OnClickButtonHint()
    {
        // Unlike undo, a hint is also allowed before the first move.
        if (currentState == State.RunningPreparing || currentState == State.RunningPlaying)
        {
            if (gameView.currentState == GameView.State.Running)
            {
                // At a dead end this offers the same dialogs as OnGameDeadEnd, but it neither sets
                // isLastGameDead nor reports preset rounds.
                if (gameView.isDeadEnd)
                {
                    // With a stick in hand it offers to use it; with none but the video unused it
                    // offers a video for a stick; with neither it offers a fresh start.
                    if (magicStickCount > 0 || !mHasWatchMagicStickVideo)
                    {
                        GameObject asset = DialogManager.Instance.LoadDialog("DialogUseMagic");
                        DialogUseMagicController scene = DialogManager.Instance.ShowDialog(asset) as DialogUseMagicController;
                        scene.game = this;
                        if (magicStickCount > 0)
                        {
                            scene.type = DialogUseMagicController.Type.HintUseMagicStick;
                        }
                        else
                        {
                            scene.type = DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick;
                        }
                        scene.stickCount = magicStickCount;
                    }
                    else
                    {
                        // Normal mode offers New Game and Replay; daily mode offers Replay and
                        // Cancel.
                        if (mode == Mode.Normal)
                        {
                            DialogTwoButtonsController.Show("No useful move detected.", "New Game", "Replay", dialog =>
                            {
                                StartGameReturn ret = StartNewGame();
                                if (ret != null)
                                {
                                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
                                }
                            }, dialog =>
                            {
                                StartGameReturn ret = RestartGame();
                                if (ret != null)
                                {
                                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
                                }
                            });
                        }
                        else
                        {
                            DialogTwoButtonsController.Show("No useful move detected.", "Replay", "Cancel", dialog =>
                            {
                                StartGameReturn ret = RestartGame();
                                if (ret != null)
                                {
                                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
                                }
                            }, null);
                        }
                    }
                }
                else if (!gameView.isRunningHintAnimate)
                {
                    gameView.CancelAutoHint();
                    gameView.GiveHint();
                    gameView.CountDownAutoHint();
                    soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_CONCAT, "concat&draw"); // 播放提示音效
                    AppUtils.UACTrackEvent("solitaire_items_use", GameConstants.UAC_EVENT_ITEM_USE_COUNT);
                }
                // These two uploads run on every press while the view is Running, whether a hint
                // was shown, a dialog opened or nothing happened.
                AppUtils.Upload101WithTab("solitaire_hint", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty, 3);
            }
        }
    }

    // 使用魔棒
    public void UseMagicStick()
    {
        // Callers need magicStickCount above zero; this method does not check it. Marking the
        // stick as used later keeps the deal number out of the solitaire_win_cards upload.
        gameView.CancelAutoHint();
        mHasUsedMagicStick = true;
        magicStickCount--;
        // OneKeyWin and the chaining in OnGameViewEvent pass true here instead.
        gameView.UseMagicStick(false);
        UpdateButtonMagicStickState();
        soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_MAGIC_STICK, "magic_stick");  // 使用魔棒的音效
        AppUtils.Upload101WithTab("solitaire_magic_use", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
    }

    // 点击魔棒按钮
    public void OnClickButtonMagicStick()
    {
        if (currentState == State.RunningPreparing || currentState == State.RunningPlaying)
        {
            if (gameView.currentState == GameView.State.Running)
            {
                // Blocked during card animations; with no stick left and the video used, the press
                // does nothing.
                if (!gameView.isRunningAnimate)
                {
                    if (magicStickCount > 0 || !mHasWatchMagicStickVideo)
                    {
                        GameObject asset = DialogManager.Instance.LoadDialog("DialogUseMagic");
                        DialogUseMagicController scene = DialogManager.Instance.ShowDialog(asset) as DialogUseMagicController;
                        scene.game = this;
                        // The type picks the dialog's offer: use a stick now, or watch a video for
                        // one.
                        scene.type = (magicStickCount > 0) ? DialogUseMagicController.Type.UserClickUsable : DialogUseMagicController.Type.UserClickVideoUsable;
                        scene.stickCount = magicStickCount;
                        AppUtils.Upload101WithTab("solitaire_magic_click", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                    }
                }
            }
        }
    }

    public void OnClickButtonAutoCollect()
    {
        // Only during play and with no animation running.
        if (currentState == State.RunningPlaying && !gameView.isRunningAnimate)
        {
            // This clip stands in for the per-card collect sounds, which are skipped while the
            // view is AutoCollecting; ChangeState stops it on RunningEnd.
            soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_AUTO_COLLECT, "auto_collect", true);
            buttonAutoCollect.gameObject.SetActive(false);
            gameView.CancelAutoHint();
            gameView.AutoCollect();

            BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
        }
    }

    private void OnGameViewEvent(GameView.EventType eventType, object data)
    {
        switch (eventType)
        {
            case GameView.EventType.DragCardWillBegin:

                // Any drag pauses the auto hint; DragCardEnded restarts its countdown.
                gameView.CancelAutoHint();
                break;

            case GameView.EventType.DragCardEnded:

                gameView.CountDownAutoHint();
                break;

            case GameView.EventType.DealCardEnd:

                // An item won in the last game is shown only after the next deal has finished
                // dealing, then cleared so it appears once.
                if (_redeemBean != null)
                {
                    GameObject asset = DialogManager.Instance.LoadDialog("DialogAwardItem");
                    DialogAwardItemController scene = DialogManager.Instance.ShowDialog(asset) as DialogAwardItemController;
                    scene.bean = _redeemBean;
                    _redeemBean = null;
                    scene.game = this;
                    Notification.Publisher.Instance.Publish("unseen_backdrop_change", null);
                }

                // If the activity is already ready, the dialog check runs now; otherwise
                // OnActivityReady is subscribed once and runs when the activity becomes ready.
                if (Activity.isReady)
                {
                    OnActivityReady();
                }
                else if (!activityReadyListenerAdded)
                {
                    Activity.onReadyEvent += OnActivityReady;
                    activityReadyListenerAdded = true;
                }

                BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartNewGame);
                break;

            case GameView.EventType.ConcatCardAndRevealBegin:

                // The first move of any kind (reveal, move, draw or magic stick) switches a
                // prepared game to RunningPlaying, which starts the clock.
                if (currentState == State.RunningPreparing)
                {
                    ChangeState(State.RunningPlaying);
                }
                break;

            case GameView.EventType.ConcatCardAndRevealStartReveal:

                // A card going to a foundation plays the next collect clip unless auto-collect is
                // running; any other move plays the move sound.
                if (((MoveData)data).toPosition.containerType == ContainerType.FOUNDATION)
                {
                    if (gameView.currentState != GameView.State.AutoCollecting)
                    {
                        // Cycles through ten clips: counter 0 plays score_collect_1, 9 plays
                        // score_collect_10, and 10 wraps back to score_collect_1.
                        soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_COLLECT, "score_collect_" + (mIndexAudioCollect++ % 10 + 1).ToString());  // 收牌的音效
                    }
                }
                else
                {
                    soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_CONCAT, "concat&draw");  // 正常移牌的音效
                }
                break;

            case GameView.EventType.ConcatCardBegin:
                if (currentState == State.RunningPreparing)
                {
                    ChangeState(State.RunningPlaying);
                }
                break;

            case GameView.EventType.ConcatCardEnd:

                // Sound plays only while playing; the scoring and result checks below run in any
                // state.
                if (currentState == State.RunningPlaying)
                {
                    if (((MoveData)data).toPosition.containerType == ContainerType.FOUNDATION)
                    {
                        if (gameView.currentState != GameView.State.AutoCollecting)
                        {
                            soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_COLLECT, "score_collect_" + (mIndexAudioCollect++ % 10 + 1).ToString());  // 收牌的音效
                        }
                    }
                    else
                    {
                        soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_CONCAT, "concat&draw");  // 正常移牌的音效
                    }
                }

                // Each finished move adds one to the count and is scored from its from and to
                // positions. After that, only the first match among finished, auto-collectable and
                // dead end is acted on.
                UpdateMoveCount();
                UpdateScoreOnMove(((MoveData)data).fromPosition, ((MoveData)data).toPosition, false);
                if (gameView.isFinished)
                {
                    OnGameFinished();
                }
                else if (gameView.isAutoCollectable)
                {
                    OnGameAutoSolvable();
                }
                else if (gameView.isDeadEnd)
                {
                    OnGameDeadEnd();
                }
                break;

            case GameView.EventType.ConcatCardAndRevealEnd:

                // Same bookkeeping as ConcatCardEnd; no sound here, because
                // ConcatCardAndRevealStartReveal already played it.
                UpdateMoveCount();
                UpdateScoreOnMove(((MoveData)data).fromPosition, ((MoveData)data).toPosition, false);
                if (gameView.isFinished)
                {
                    OnGameFinished();
                }
                else if (gameView.isAutoCollectable)
                {
                    OnGameAutoSolvable();
                }
                else if (gameView.isDeadEnd)
                {
                    OnGameDeadEnd();
                }
                break;

            case GameView.EventType.ConcatCardUsingMagicStickBegin:

                if (currentState == State.RunningPreparing)
                {
                    ChangeState(State.RunningPlaying);
                }
                break;

            case GameView.EventType.ConcatCardUsingMagicStickEnd:

                // Magic-stick moves always play a collect clip, even while auto-collecting, and
                // are scored through UpdateScoreOnMagicStickMove from the source position carried
                // as event data.
                UpdateMoveCount();
                UpdateScoreOnMagicStickMove((CardPosition)data);
                soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_COLLECT, "score_collect_" + (mIndexAudioCollect++ % 10 + 1).ToString());  // 收牌的音效
                if (gameView.isFinished)
                {
                    OnGameFinished();
                }
                else if (gameView.isAutoCollectable)
                {
                    OnGameAutoSolvable();
                }
                else if (gameView.isDeadEnd)
                {
                    OnGameDeadEnd();
                }
                // The auto-hint countdown restarts after every magic-stick move, once the result
                // checks are done.
                gameView.CountDownAutoHint();

                // 金手指使用一键过关
                if (DialogGoldFingerController.allowGoldFinger && isOneKeyWinCheating)
                {
                    // While the flag is on, each end event starts the next forced move, so
                    // OneKeyWin keeps going one move at a time.
                    gameView.UseMagicStick(true);
                }
                break;

            case GameView.EventType.UndoConcatCard:

                // An undo adds one to the move count like any move, and UpdateScoreOnMove with
                // isReversed true takes back the points the move earned.
                UpdateMoveCount();
                UpdateScoreOnMove(((MoveData)data).fromPosition, ((MoveData)data).toPosition, true);
                break;

            case GameView.EventType.DrawCardBegin:

                if (currentState == State.RunningPreparing)
                {
                    ChangeState(State.RunningPlaying);
                }
                soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_DRAW, "concat&draw");  // 正常移牌的音效
                break;

            case GameView.EventType.DrawCardEnd:

                // Draws count as moves but never change the score.
                UpdateMoveCount();
                break;

            case GameView.EventType.UndoDrawCard:

                // Undoing a draw also adds one move.
                UpdateMoveCount();
                break;

            case GameView.EventType.CelebrateBegin:

                // 开始播放庆祝动画，显示跳过庆祝按钮
                UnityEngine.UI.Text txt = buttonSkipCelebrate.transform.Find("Text").GetComponent<Text>();
                // The skip text starts invisible. After 5 seconds it jumps to half alpha, then
                // repeats a pair of alpha changes with a repeat count of -1 until
                // HideButtonSkipCelebrate stops the sequence.
                UITextAlphaAccessor alphaAccessor = new UITextAlphaAccessor(txt);
                alphaAccessor.alpha = 0f;
                buttonSkipCelebrate.gameObject.SetActive(true);
                ActionRunWait actionWait1 = new ActionRunWait(buttonSkipCelebrate, 5f);
                ActionRunCallFunc actionCallFunc1 = new ActionRunCallFunc(buttonSkipCelebrate, () =>
                {
                    alphaAccessor.alpha = 0.5f;
                });
                ActionRunAlphaChangeTo actionAlphaChange1 = new ActionRunAlphaChangeTo(buttonSkipCelebrate, alphaAccessor, 1.0f, 0.5f);
                ActionRunAlphaChangeTo actionAlphaChange2 = new ActionRunAlphaChangeTo(buttonSkipCelebrate, alphaAccessor, 0.5f, 0.5f);
                ActionRunRepeat actionRepeat = new ActionRunRepeat(buttonSkipCelebrate, new ActionRunSequence(buttonSkipCelebrate, new ActionRun[] { actionAlphaChange1, actionAlphaChange2 }), -1);
                // Stored so CelebrateEnd and the skip button can tell whether the result is still
                // pending.
                mActionButtonSkipCelebrate = new ActionRunSequence(buttonSkipCelebrate, new ActionRun[] { actionWait1, actionCallFunc1, actionRepeat });
                mActionButtonSkipCelebrate.Run();
                break;

            case GameView.EventType.CelebrateEnd:

                // 结束播放庆祝动画
                if (mActionButtonSkipCelebrate != null)
                {
                    // Runs only if the skip button has not already done this, so the result dialog
                    // opens once.
                    gameView.CleanCelebrate();
                    HideButtonSkipCelebrate();
                    ShowGameResultDialog();
                }
                break;
        }
    }

    private void ChangeState(State nextState)
    {
        switch (nextState)
        {
            // Preparing hides auto-collect, zeroes and stops the clock, zeroes the move count and
            // refreshes the stick buttons for the new deal.
            case State.RunningPreparing:
                buttonAutoCollect.gameObject.SetActive(false);
                ResetTimer();
                StopTimer();
                ResetMoveCount();
                UpdateButtonMagicStickState();
                break;

            case State.RunningPlaying:
                // The clock starts here, on the first move, not when the cards are dealt.
                StartTimer();
                AppUtils.Upload101WithTab("solitaire_game_begin", string.Empty, StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                break;

            // The timer stops before the win time is read, and SummarizeScore adds the standard
            // time-and-move bonus to the uploaded score.
            case State.RunningEnd:
                buttonAutoCollect.gameObject.SetActive(false);
                soundManager.StopAudio(SoundManager.AUDIO_SOURCE_AUTO_COLLECT);
                StopTimer();
                AppUtils.Upload101WithTab("solitaire_game_win", SummarizeScore().ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                AppUtils.Upload101WithTab("solitaire_win_time", Mathf.FloorToInt(mTimer.elapsedTime).ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                AppUtils.Upload101WithTab("solitaire_win_move", moveCount.ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                // The deal number is reported only for numbered deals won without using a magic
                // stick.
                if (!mHasUsedMagicStick && mLastInitGameData is NumberedBasicGameData)
                {
                    AppUtils.Upload101WithTab("solitaire_win_cards", (mLastInitGameData as NumberedBasicGameData).gameNumber.ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
                }
                break;
        }
        // The new state is stored last; nothing in the switch reads currentState.
        currentState = nextState;
    }

    private void HideButtonSkipCelebrate()
    {
        // Stops the view's celebration, then the button's alpha loop, and clears the field that
        // marks the result as pending.
        gameView.SkipCelebrate();
        mActionButtonSkipCelebrate.Stop();
        mActionButtonSkipCelebrate = null;
        buttonSkipCelebrate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves, whole seconds and the summarized score are read when the dialog opens; RunningEnd has
    /// already stopped the clock.
    /// </summary>
    private void ShowGameResultDialog()
    {
        GameObject asset = DialogManager.Instance.LoadDialog("DialogGameResult");
        DialogGameResultController scene = DialogManager.Instance.ShowDialog(asset) as DialogGameResultController;
        scene.move = moveCount;
        scene.timeSecs = Mathf.FloorToInt(mTimer.elapsedTime);
        scene.isNewBestScore = mIsNewBest;
        scene.score = SummarizeScore();
        scene.scoringMethod = scoringMethod;
        scene.game = this;
    }

    private void OnGameFinished()
    {
        // A win clears the dead-end flag, so the next new deal is random again.
        isLastGameDead = false;
        // The final score is computed before ChangeState. In standard scoring it includes the time
        // and move bonus, while the score property stays the raw total of move points.
        int score = SummarizeScore();
        ChangeState(State.RunningEnd);
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
        gameView.ShowCelebrateAnim();
        switch (mode)
        {
            case Mode.Normal:
                // Both modes compare against, and write to, the same best-score key for the
                // scoring method.
                mIsNewBest = DialogGameResultController.IsNewBest(scoringMethod, score);
                Prefs.Instance.SetInt("win_count", Prefs.Instance.GetInt("win_count") + 1);
                if (mIsNewBest)
                {
                    Prefs.Instance.SetInt(Prefs.GetBestScoreKey(scoringMethod), score);
                }
                // 维加斯累积模式，需要记录下最新的score，以便游戏重载的时候使用
                if (scoringMethod == ScoringMethod.VEGAS_CUMULATIVE)
                {
                    // Saves the raw score, which for Vegas modes equals the summarized one; the
                    // next cumulative deal starts from it.
                    Prefs.Instance.SetInt("vegas_cumulative_score", this.score);
                }
                // A non-null entry means a theme item is earned at this win count. It is granted
                // and saved now, and the award dialog waits for the next deal through _redeemBean.
                JSONClass json = ThemeLocalConfigReader.GetItemReachWinCount();
                if (json != null)
                {
                    _redeemBean = ThemeParser.GetBean(json["id"]);
                    Prefs.Instance.SetInt("unseen_new_backdrop_count", Prefs.Instance.GetInt("unseen_new_backdrop_count") + 1);
                    OwnedItems.GetInstance().SetOwnedCount(json["id"].AsInt, 1);
                    OwnedItems.GetInstance().OutputToPrefs();
                    AppUtils.Upload101("solitaire_background_unlock", string.Empty, "2", json["tab"].AsInt, true);
                }
                if (mLastInitGameData is PresetTableauCardsGameData)
                {
                    // presetIndex starts at zero, so the first preset is reported as tag 1.
                    string tag = ((mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1).ToString();
                    AppUtils.Upload101("solitaire_newplayer_round", string.Empty, tag, StatCode.TAB_WIN_PRESET_GAME, true);
                }
                // One save covers the win count, best score, cumulative score and unseen counter
                // written above.
                Prefs.Instance.Save();
                AppUtils.UACTrackEvent("solitaire_game_win", GameConstants.UAC_EVENT_WIN_COUNT);
                break;
            case Mode.DailyChallenge:
                mIsNewBest = DialogGameResultController.IsNewBest(scoringMethod, score);
                if (mIsNewBest)
                {
                    Prefs.Instance.SetInt(Prefs.GetBestScoreKey(scoringMethod), score);
                }
                Prefs.Instance.Save();
                AppUtils.UACTrackEvent("solitaire_game_win", GameConstants.UAC_EVENT_WIN_COUNT);
                break;
        }
    }

    private void OnGameAutoSolvable()
    {
        // The button is shown only while the view is Running; undo, pressing the button, and
        // preparing or ending a game hide it again.
        if (gameView.currentState == GameView.State.Running)
        {
            buttonAutoCollect.gameObject.SetActive(true);
        }
    }

    private void OnGameDeadEnd()
    {
        // Marks the deal as lost for deal selection even if the player then uses a stick and wins;
        // only a win clears the flag.
        isLastGameDead = true;
        if (magicStickCount > 0 || !mHasWatchMagicStickVideo)
        {
            GameObject asset = DialogManager.Instance.LoadDialog("DialogUseMagic");
            DialogUseMagicController scene = DialogManager.Instance.ShowDialog(asset) as DialogUseMagicController;
            scene.game = this;
            if (magicStickCount > 0)
            {
                scene.type = DialogUseMagicController.Type.HintUseMagicStick;
            }
            else
            {
                scene.type = DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick;
            }
            scene.stickCount = magicStickCount;
        }
        else
        {
            if (mode == Mode.Normal)
            {
                DialogTwoButtonsController.Show("No useful move detected.", "New Game", "Replay", dialog =>
                {
                    StartGameReturn ret = StartNewGame();
                    if (ret != null)
                    {
                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
                    }
                }, dialog =>
                {
                    StartGameReturn ret = RestartGame();
                    if (ret != null)
                    {
                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
                    }
                });
            }
            else
            {
                DialogTwoButtonsController.Show("No useful move detected.", "Replay", "Cancel", dialog =>
                {
                    StartGameReturn ret = RestartGame();
                    if (ret != null)
                    {
                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount), true);
                    }
                }, null);
            }
        }
        // Every dead end in a preset deal is reported, repeats within the same deal included.
        if (mLastInitGameData is PresetTableauCardsGameData)
        {
            string tag = ((mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1).ToString();
            AppUtils.Upload101("solitaire_newplayer_round", string.Empty, tag, StatCode.TAB_LOSE_PRESET_GAME, true);
        }
    }

    private void OnSecChanged(Timer timer)
    {
        // Redraws the clock each whole second, and brings in the wing box when the floored time
        // equals 120 seconds while the view is Running.
        SetTimeText(Mathf.FloorToInt(timer.elapsedTime));
        if (gameView.currentState == GameView.State.Running && Mathf.FloorToInt(timer.elapsedTime) == 120)
        {
            ShowWingBox();
        }
    }

    private void ShowWingBox()
    {
        wingBox.SetActive(true);
        wingBox.transform.Find("Button").gameObject.SetActive(true);
        RectTransform rectTransform;

        rectTransform = wingBox.GetComponent<RectTransform>();
        // Both offsets are set to the saved offsetMax before the animation restarts from its first
        // frame.
        rectTransform.offsetMax = rectTransform.offsetMin = mInitOffsetWingBox;
        wingBox.GetComponent<Animator>().Play("MoveAcrossScreen", -1, 0);
    }

    public void OnClickDailyChallengePrompt()
    {
        GameObject asset = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
        DialogDailyChallengeController scene = DialogManager.Instance.ShowDialog(asset) as DialogDailyChallengeController;
        scene.game = this;
        AppUtils.Upload101WithEntrance("solitaire_daily_enter", string.Empty, "2");
    }

    public void OnClickButtonWingBox()
    {
        if (gameView.currentState == GameView.State.Running)
        {
            GameObject asset = DialogManager.Instance.LoadDialog("DialogUseMagic");
            DialogUseMagicController scene = DialogManager.Instance.ShowDialog(asset) as DialogUseMagicController;
            scene.game = this;
            scene.stickCount = magicStickCount;
            scene.type = DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick;
            // The box's animation is frozen while the dialog is open and resumes once the dialog's
            // dismiss animation finishes; after a finished video the box is hidden.
            scene.onDialogEvent += (sender, etype) =>
            {
                if (etype == DialogController.EventType.AnimateDismissFinish)
                {
                    wingBox.GetComponent<Animator>().speed = 1;
                }
            };
            scene.onVideoFinished = () =>
            {
                wingBox.SetActive(false);
            };
            wingBox.GetComponent<Animator>().speed = 0;
            AppUtils.Upload101WithEntrance("solitaire_flybox_click", string.Empty, string.Empty);
        }
    }

    public void OnClickButtonGoldFinger()
    {
        if (DialogGoldFingerController.allowGoldFinger)
        {
            // Taps are timed from the first tap. A tap more than 2 seconds after it resets the
            // count to 0 and is not counted; the fourth counted tap opens the dialog. Example:
            // taps at 0, 0.5, 1.0 and 1.5 seconds reach 4, while a tap at 2.5 seconds starts over.
            if (clickCount == 0)
            {
                firstClickTime = Time.realtimeSinceStartup;
            }
            if (Time.realtimeSinceStartup - firstClickTime > 2f)
            {
                clickCount = 0;
            }
            else
            {
                clickCount++;
            }
            if (clickCount == 4)
            {
                clickCount = 0;
                GameObject asset = DialogManager.Instance.LoadDialog("DialogGoldFinger");
                DialogGoldFingerController scene = DialogManager.Instance.ShowDialog(asset) as DialogGoldFingerController;
                scene.game = this;
            }
        }
    }

    public void OneKeyDeadend()
    {
        // Forces the dead-end handling, including its dialog and the flag that steers the next
        // deal.
        OnGameDeadEnd();
    }

    public void OneKeyWin()
    {
        // Once set, each ConcatCardUsingMagicStickEnd calls gameView.UseMagicStick(true) again, so
        // moves chain until the next deal clears the flag; magicStickCount is not touched.
        isOneKeyWinCheating = true;
        gameView.UseMagicStick(true);
    }

    public void GainMagicStick(bool animated)
    {
        // The count always goes up by one. animated true plays the shining reward; animated false
        // marks this deal's one video as used, and the |= keeps that mark until the next deal
        // resets it.
        magicStickCount++;
        mHasWatchMagicStickVideo |= !animated;
        if (animated)
        {
            Transform trans = buttonMagicStick.transform.Find("Image");
            trans.gameObject.SetActive(true);
            trans.GetComponent<Animator>().Play("Shining", -1, 0);
        }
        UpdateButtonMagicStickState();
    }

    private void ResetTimer(float secs = 0)
    {
        mTimer.ResetTimer(secs);
        // The display shows the clock's whole seconds as minutes and seconds.
        SetTimeText(Mathf.FloorToInt(mTimer.elapsedTime));
    }

    private void StartTimer()
    {
        mTimer.StartTimer();
        SetTimeText(Mathf.FloorToInt(mTimer.elapsedTime));
    }

    private void StopTimer()
    {
        mTimer.StopTimer();
    }

    private void SetTimeText(int secs)
    {
        // Example: 125 seconds shows 02:05. D2 only sets a minimum width, so 6000 seconds shows
        // 100:00.
        timeText.text = string.Format("{0:D2}:{1:D2}", secs / 60, secs % 60);
    }

    private void ResetMoveCount(int initCount = 0)
    {
        moveCount = initCount;
        SetMoveCountText(moveCount);
    }

    private void UpdateMoveCount(int delta = 1)
    {
        // Within a deal the count only grows, because undos add one too.
        moveCount = moveCount + delta;
        SetMoveCountText(moveCount);
    }

    // 重置分数
    private void ResetScore(int initScore = 0)
    {
        score = initScore;
        SetScoreText(score);
    }

    private void UpdateScore(int delta)
    {
        score = score + delta;
        SetScoreText(score);
    }

    private void SetMoveCountText(int count)
    {
        moveCountText.text = String.Format("MOVE: {0}", count);
    }

    private void SetScoreText(int score)
    {
        // Vegas modes show a dollar sign, so a score of -52 appears as SCORE: $-52.
        if (scoringMethod == ScoringMethod.STANDARD)
        {
            scoreText.text = String.Format("SCORE: {0}", score);
        }
        else
        {
            scoreText.text = String.Format("SCORE: ${0}", score);
        }
    }

    // 统计最后的分数
    private int SummarizeScore()
    {
        switch (scoringMethod)
        {
            case ScoringMethod.STANDARD:
                // Standard bonus: time is floored to whole seconds and counted as at least 10.
                // Example: 100 seconds and 100 moves add 4e8/100/100 = 40000 plus 1.5e6/100 =
                // 15000, so 55000. A win under 10 seconds gets 4e8/10/10 = 4000000 from time. At a
                // win moveCount is at least 1, because every path to OnGameFinished counts the
                // finishing move first.
                float secs = Mathf.Max(Mathf.Floor(mTimer.elapsedTime), 10);
                return (score + Mathf.RoundToInt(4.0e+8f / secs / secs + 1.5e+6f / moveCount));

            case ScoringMethod.VEGAS:
            case ScoringMethod.VEGAS_CUMULATIVE:
                // Vegas totals are the raw running score with no bonus.
                return (score);
        }
        return score;
    }

    private void UpdateButtonMagicStickState()
    {
        // Both magic-stick buttons stay usable while a stick is held or the deal's video is still
        // available.
        bool enabled = (magicStickCount > 0 || !mHasWatchMagicStickVideo);
        buttonMagicStick.interactable = enabled;
        buttonMagicStickLeft.interactable = enabled;
    }

    private void UpdateScoreOnMove(CardPosition fromPosition, CardPosition toPosition, bool isReversed)
    {
        switch (scoringMethod)
        {
            case ScoringMethod.STANDARD:
                int delta = 0;
                // Standard points: deck to foundation 150, tableau to foundation 100, deck to
                // tableau 50, tableau to tableau 50 only when the concat-count test holds, and any
                // other source to tableau -100, for example a card taken back from a foundation.
                // Moves to any other container score 0.
                if (toPosition.containerType == ContainerType.FOUNDATION)
                {
                    if (fromPosition.containerType == ContainerType.DECK)
                    {
                        delta = 150;
                    }
                    else if (fromPosition.containerType == ContainerType.TABLEAU)
                    {
                        delta = 100;
                    }
                }
                else if (toPosition.containerType == ContainerType.TABLEAU)
                {
                    if (fromPosition.containerType == ContainerType.DECK)
                    {
                        delta = 50;
                    }
                    else if (fromPosition.containerType == ContainerType.TABLEAU)
                    {
                        // A forward move tests the card now at toPosition for a concat count of 1.
                        // An undo tests the card at fromPosition and expects 0; when that holds,
                        // the 50 is subtracted.
                        if (gameView.GetConcatCount(isReversed ? gameView[fromPosition].id : gameView[toPosition].id) == (isReversed ? 0 : 1))
                        {
                            delta = 50;
                        }
                    }
                    else
                    {
                        delta = -100;
                    }
                }
                // isReversed flips the sign, so undoing a deck-to-foundation move subtracts 150.
                UpdateScore(isReversed ? -delta : delta);
                break;

            case ScoringMethod.VEGAS:
            case ScoringMethod.VEGAS_CUMULATIVE:
                delta = 0;
                // Vegas: 5 for each card moved into a foundation, -5 for each moved out, 0
                // otherwise; an undo reverses the sign.
                if (fromPosition.containerType != ContainerType.FOUNDATION && toPosition.containerType == ContainerType.FOUNDATION)
                {
                    delta = 5;
                }
                else if (fromPosition.containerType == ContainerType.FOUNDATION && toPosition.containerType != ContainerType.FOUNDATION)
                {
                    delta = -5;
                }
                UpdateScore(isReversed ? -delta : delta);
                break;
        }
    }

    private void UpdateScoreOnMagicStickMove(CardPosition fromPosition)
    {
        switch (scoringMethod)
        {
            case ScoringMethod.STANDARD:
                int delta = 0;
                // Magic-stick moves score a tenth of the standard foundation values (deck 15,
                // tableau 10, other sources 0) and have no reversed case.
                if (fromPosition.containerType == ContainerType.DECK)
                {
                    delta = 15;
                }
                else if (fromPosition.containerType == ContainerType.TABLEAU)
                {
                    delta = 10;
                }
                UpdateScore(delta);
                break;

            case ScoringMethod.VEGAS:
            case ScoringMethod.VEGAS_CUMULATIVE:
                // Vegas modes always add 5, whatever the source.
                delta = 5;
                UpdateScore(delta);
                break;
        }
    }

    public void OnClickButtonGame()
    {
        // In daily mode the menu switches to its daily layout.
        bool forDailyChallenge = mode == Mode.DailyChallenge;
        GameObject asset = DialogManager.Instance.LoadDialog("DialogGameMenu");
        DialogGameController scene = DialogManager.Instance.ShowDialog(asset) as DialogGameController;
        scene.game = this;
        if (forDailyChallenge)
        {
            scene.ShowDailyChallengeLayout();
        }
        soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_BUTTON_CLICKED_1, "btn_game&btn_settings");
        AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty, 1);

    }

    public void OnClickButtonThemes()
    {
        GameObject asset = DialogManager.Instance.LoadDialog("DialogPickTheme");
        DialogPickThemeController scene = DialogManager.Instance.ShowDialog(asset) as DialogPickThemeController;
        scene.GetComponent<DialogPickThemeController>().game = this;
        soundManager.PlayAudio(SoundManager.AUDIO_SOURCE_BUTTON_CLICKED_1, "btn_game&btn_settings");
        AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty, 2);
        // Opening the theme picker clears the unseen-theme counter, saves it and publishes
        // unseen_theme_change.
        Prefs.Instance.SetInt("unseen_new_theme_count", 0);
        Prefs.Instance.Save();
        Notification.Publisher.Instance.Publish("unseen_theme_change", null);
    }

    public void OnClickButtonSkipCelebrate()
    {
        // Same guard as CelebrateEnd, so whichever comes first shows the result and the other does
        // nothing.
        if (mActionButtonSkipCelebrate != null)
        {
            gameView.CleanCelebrate();
            HideButtonSkipCelebrate();
            ShowGameResultDialog();
        }
    }

    private void AdjustMainCameraToFit()
    {
        // Keeps the designed width filling the screen and the camera's top edge fixed. ratioHeight
        // is design pixels per world unit at the scene size: a size of 9.6 gives 1920/9.6/2 = 100.
        // A 1080x2340 screen then gets 1080/(1080/2340)/100/2 = 11.7, and moving the camera down
        // by the 2.1 difference keeps its top at the old y+9.6.
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        float originSize = Camera.main.orthographicSize;
        float ratioHeight = designedHeightPixels / originSize / 2f;
        Camera.main.orthographicSize = designedWidthPixels / aspectRatio / ratioHeight / 2f;
        float delta = Camera.main.orthographicSize - originSize;
        Vector3 origPos = Camera.main.transform.position;
        Camera.main.transform.position = new Vector3(origPos.x, origPos.y - delta, origPos.z);
    }

    private void HandleMessage(string msg)
    {
        // Only the new-version response is handled; any other message code is ignored.
        Message message = Message.Obtain(msg);
        switch (message.what)
        {
            case GameConstants.NOTIFY_TO_UNITY_NEW_VERSION_RESPONSE_RECEIVED:

                JSONNode info = JSON.Parse(message.extra);
                int currentVersion = message.arg1;
                int latestVersion = info["version_number"].AsInt;
                // Compares the installed version number in arg1 with version_number in the JSON
                // extra. A newer version opens a dialog whose right button sends the download url
                // to the host; otherwise a one-button dialog shows the current version name and
                // number.
                if (latestVersion > currentVersion)
                {
                    GameObject asset = DialogManager.Instance.LoadDialog("DialogScrollText");
                    DialogScrollTextController dialog = DialogManager.Instance.ShowDialog(asset) as DialogScrollTextController;
                    // With backCancelable off, only the two callbacks below dismiss this dialog.
                    dialog.backCancelable = false;
                    dialog.content = info["detail"];
                    dialog.leftCallback = () =>
                    {
                        dialog.Dismiss();
                    };
                    dialog.rightCallback = () =>
                    {
                        AppUtils.SendHostMessage(GameConstants.MSG_GOTO_DOWNLOAD, 0, 0, info["url"]);
                        dialog.Dismiss();
                    };
                }
                else
                {
                    GameObject asset = DialogManager.Instance.LoadDialog("DialogNoUpdate");
                    DialogOneButtonController scene = DialogManager.Instance.ShowDialog(asset) as DialogOneButtonController;
                    string versionName = info["version_name"];
                    scene.content = string.Format("This is the latest version.\nv{0}({1})", versionName, info["version_number"].AsInt);
                }
                break;
        }
    }
}
