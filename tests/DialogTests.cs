/*
 * Drives the solitaire game end to end through its dialogs by tapping scene paths, running game
 * time, and reading the scene's text dump and the saved preferences. Every test starts a fresh run
 * with Play.Boot and then uses the shared helpers. Win forces a win through the gold finger
 * dialog. UseUpTodaysRewards spends today's reward draws. Day, StockTop and StoreItemOf find
 * calendar cells, the stock's top card and store items. Each click is followed by a wait so that
 * animations and dialogs settle before the asserts read Look output, PlayerPrefs values or Game
 * state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DialogTests
{
    const string Result = "DialogCanvas/DialogGameResult";
    /// <summary>
    /// Unlike the other prefixes this one ends in a slash, so callers append a button name
    /// directly, while the others need a "/" before the child path.
    /// </summary>
    const string Menu = "DialogCanvas/DialogGameMenu/Frame/MainFrame/";
    const string Daily = "DialogCanvas/DialogDailyChallenge";
    const string Finger = "Canvas/StatusBar/ButtonGoldFinger";

    /// <summary>
    /// Looked up on every access instead of stored, because Play.Boot resets static fields for each
    /// new run and a kept reference would still point at the previous run's Game.
    /// </summary>
    static Game game { get { return Game.GetInstance(); } }

    /// Runs game time until the condition holds (at most maxSeconds).
    static bool Until(Func<bool> condition, float maxSeconds = 60f)
    {
        // Steps in 0.1 second slices of game time, so the default 60 seconds means about 600 waits
        // at most; the condition is checked before each wait, so a condition that already holds
        // costs no time.
        for (float t = 0; t < maxSeconds && !condition(); t += 0.1f)
        {
            Play.Wait(0.1f);
        }
        // Checked once more, so the result says whether the condition holds now rather than only
        // that the loop stopped.
        return condition();
    }

    /// <summary>
    /// Taps an object reached by reference rather than by scene path, such as a calendar cell or a
    /// theme item found by its component, then runs the given game time so the tap's effects land
    /// before the next check.
    /// </summary>
    static void Tap(GameObject go, float seconds = 0.25f)
    {
        EventSystem.current.Click(go);
        Play.Wait(seconds);
    }

    /// The calendar cell of a day of the shown month.
    internal static Solitaire.DayItem Day(int day)
    {
        // Scans every calendar cell's DayItem child and skips those not active in the hierarchy,
        // so only days shown for the current month can match; the first shown cell whose day
        // equals the argument is returned, and null comes back when none matches.
        Transform calendar = Play.Find(Daily + "/Calendar").transform;
        for (int i = 0; i < calendar.childCount; i++)
        {
            Transform item = calendar.GetChild(i).Find("DayItem");
            if (item.gameObject.activeInHierarchy && item.GetComponent<Solitaire.DayItem>().day == day)
            {
                return item.GetComponent<Solitaire.DayItem>();
            }
        }
        return null;
    }

    /// The card on top of the stock.
    static string StockTop()
    {
        // In Singleline mode "." spans newlines, so the negative lookahead rejects a match if any
        // later text still holds "DECK 0/"; this leaves the last face-down card listed on DECK 0,
        // which is the stock's top. Group 1 is the "card:..." name, which the tests use as a click
        // path, and it is empty when nothing matches.
        return System.Text.RegularExpressions.Regex.Match(Play.Look("GameView"), @"(card:\w+) down DECK 0/(\d+)\n(?!.*DECK 0/)", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
    }

    /// The picked card's reward is in the saved wallet or the saved owned items.
    static void AssertGranted(GameObject card, int coinsBefore)
    {
        // The reward is read from the card the player picked, after it has moved under the draw
        // panel's FocusPoint.
        RewardCardController.Reward reward = card.GetComponent<RewardCardController>().reward;
        if (reward.rewardType == RewardCardController.RewardType.Coins)
        {
            // For example, a coin reward of 50 picked when coinsBefore was 120 expects a saved
            // balance of 170.
            Assert.Equal(coinsBefore + reward.rewardValue, PlayerPrefs.GetInt(Prefs.COIN));
        }
        else
        {
            // The trailing comma ties the match to the whole id, so a reward id of 1000001 cannot
            // be satisfied by a longer saved id that only starts with those digits.
            Assert.Contains("\"id\":" + reward.rewardValue + ",", PlayerPrefs.GetString(Prefs.OWNED_ITEMS));
        }
    }

    static void UseUpTodaysRewards()
    {
        // Writes both reward counters as spent and stamps today's date in yyyyMMdd form; with
        // these values the result dialog offers New Game instead of Get Reward, as the first test
        // asserts.
        Prefs.Instance.SetInt(Prefs.GET_REWARD_COUNT_FREE, 2);
        Prefs.Instance.SetInt(Prefs.GET_REWARD_COUNT_DAILY, 3);
        Prefs.Instance.SetString(Prefs.GET_REWARD_TIME_LAST, DateTime.Now.ToString("yyyyMMdd"));
    }

    /// Wins the deal on the board as the tester does: four quick taps open the gold finger, its
    /// one-key win plays every card out; the celebration is skipped and the result rows fade in.
    static void Win()
    {
        // Four clicks at the default 0.25 seconds each are quick enough to open the gold finger
        // dialog, whereas the last test shows that taps 0.8 seconds apart do not open it.
        for (int i = 0; i < 4; i++)
        {
            Play.Click(Finger);
        }
        Play.Click("DialogCanvas/DialogGoldFinger/ButtonOneKeyWin");
        // The skip button appears only once the one-key win has played the cards out, so this
        // polls for up to 60 seconds of game time.
        Assert.True(Until(() => Play.Find("Canvas/ButtonSkipCelebrate") != null));
        // The 2.5 second wait lets the result rows fade in before the callers read them.
        Play.Click("Canvas/ButtonSkipCelebrate", 2.5f);
    }

    [Fact]
    public void ResultShowsTheRowsAndANewRecordAndNewGameDealsAfterTheRatingAnswer()
    {
        Play.Boot(5f);
        // Today's reward draws are used up, so the result offers New Game.
        UseUpTodaysRewards();
        Win();
        // A first win on a fresh data folder sets the standard high score, so the shown score and
        // the best score should both equal the saved best.
        int best = Prefs.Instance.GetInt(Prefs.HIGH_SCORE_STANDARD);
        string rows = Play.Look(Result + "/panelResult");
        Assert.Contains("TextMove \"" + game.moveCount + "\"", rows);
        // The elapsed time is shown as minutes and seconds, each two digits: 75.4 seconds gives
        // (int)75 / 60 = 1 and 75 % 60 = 15, which is "01:15".
        Assert.Contains(string.Format("TextTime \"{0:D2}:{1:D2}\"", (int)game.elapsedTime / 60, (int)game.elapsedTime % 60), rows);
        Assert.Contains("TextScore \"" + best + "\"", rows);
        Assert.Contains("TextBestScore \"" + best + "\"", rows);
        Assert.Contains("newrecordanm", rows);
        // With today's draws spent by UseUpTodaysRewards, the Get Reward button must be missing
        // from the result rows.
        Assert.Null(Play.Find(Result + "/panelResult/ButtonGetReward"));
        Assert.Equal(1, Prefs.Instance.GetInt(Prefs.WIN_COUNT));

        Play.Click(Result + "/panelResult/ButtonNewGame", 4f);
        Assert.Null(Play.Find("DialogCanvas/DialogGameResult"));
        // The deal made at boot counts as the first game and New Game makes the second.
        Assert.Equal(2, Prefs.Instance.GetInt(Prefs.GAME_COUNT));
        Assert.Equal(Game.State.RunningPreparing, game.currentState);
        Assert.Contains("TextMove \"MOVE: 0\"", Play.Look("Canvas/StatusBar"));
        // The first win unlocked the win-count backdrop, shown once the new deal is dealt.
        Play.Click("DialogCanvas/DialogAwardItem/ButtonApply");
        // Applying the award dialog's item puts the win-count backdrop in place under this id.
        Assert.Equal("1010001", GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop));
    }

    [Fact]
    public void WinChestDrawsFourCardsAndThePickedRewardIsGrantedAndSaved()
    {
        Play.Boot(5f);
        // The wallet is read before the win so that AssertGranted can add the reward to it.
        int coins = Prefs.Instance.GetInt(Prefs.COIN);
        Win();
        Play.Click(Result + "/panelResult/ButtonGetReward");
        // The first chests are free: no video mark on the chest.
        Assert.Null(Play.Find(Result + "/panelReward/ChestReady/Slots/shipin"));
        // Opening the chest takes 2.5 seconds, and revealing the picked card takes a further 6
        // seconds.
        Play.Click(Result + "/panelReward/ButtonChest", 2.5f);
        Play.Click(Result + "/panelDrawReward/Card2/CardBack", 6f);
        // After the reveal, the picked card sits under FocusPoint rather than in its slot, so it
        // is looked up there.
        AssertGranted(Play.Find(Result + "/panelDrawReward/FocusPoint/Card2"), coins);
        // One free chest draw is now counted as used in the saved prefs.
        Assert.Equal(1, PlayerPrefs.GetInt(Prefs.GET_REWARD_COUNT_FREE));
        Play.Click(Result + "/panelDrawReward/ButtonNewGame", 4f);
        Assert.Equal(Game.State.RunningPreparing, game.currentState);
    }

    [Fact]
    public void DailyChallengeDealsTheDaysDealAndAWinRecordsTheDayTokenAndChest()
    {
        Play.Boot(5f);
        DateTime today = DateTime.Today;
        // The month heading is the invariant English month name in upper case, for example MARCH,
        // so the check does not depend on the machine's culture.
        string month = today.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant();
        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        Play.Click(Menu + "ButtonDailyChallenge", 1f);
        Assert.Contains("MonthText \"" + month + "\"", Play.Look(Daily));
        // The calendar cannot move past the current month, so its next-month button exists only
        // after going back a month.
        Assert.Null(Play.Find(Daily + "/ButtonNextMonth"));
        Play.Click(Daily + "/ButtonPrevMonth");
        Assert.DoesNotContain("MonthText \"" + month + "\"", Play.Look(Daily));
        Play.Click(Daily + "/ButtonNextMonth");
        Assert.Contains("MonthText \"" + month + "\"", Play.Look(Daily));
        Assert.Null(Play.Find(Daily + "/ButtonNextMonth"));

        // Day 1 is used because it exists in every month; it is picked, checked as selected, and
        // then started.
        Tap(Day(1).gameObject);
        Assert.True(Day(1).selected);
        Play.Click(Daily + "/ButtonStart", 4f);
        Assert.Equal(Game.Mode.DailyChallenge, game.mode);
        Assert.Equal(1, game.day);
        // The board's text dump is kept so the restarted challenge can be compared with it card
        // for card.
        string deal = Play.Look("GameView");

        // Leaving and starting the same day again deals the same cards.
        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        Play.Click(Menu + "ButtonQuitChallenge");
        // The left button confirms leaving and returns to the calendar, where day 1 is picked
        // again.
        Play.Click("DialogCanvas/DialogTwoButtons/Frame/ButtonLeft", 1f);
        Tap(Day(1).gameObject);
        Play.Click(Daily + "/ButtonStart", 4f);
        Assert.Equal(deal, Play.Look("GameView"));

        // Two daily wins were made before: this third one reaches the first chest.
        Prefs.Instance.SetInt(Prefs.VALID_WIN_TOKEN, 2);
        UseUpTodaysRewards();
        Win();
        Play.Click(Result + "/panelResult/ButtonComplete", 5f);
        Assert.True(DailyChallengeRecords.Instance.HasRecord(today.Year, today.Month, 1));
        Assert.Equal(1, PlayerPrefs.GetInt(Prefs.TOTAL_WIN_TOKEN));
        Assert.Equal(3, PlayerPrefs.GetInt(Prefs.VALID_WIN_TOKEN));
        Assert.Contains("TextTotalWinToken \"Total win tokens: 1\"", Play.Look(Daily));
        Assert.Equal(Solitaire.DayItem.State.ACHIEVED, Day(1).state);
        // Chest slot 5 is still disabled at three tokens, while slot 3 can be opened.
        Assert.Contains("Chest [button disabled]", Play.Look(Daily + "/Progress/ChestSlot5"));
        Play.Click(Daily + "/Progress/ChestSlot3/Chest", 1f);
        // Opening the third chest changes its saved state to 2.
        Assert.Equal(2, PlayerPrefs.GetInt(Prefs.DAILY_CHALLENGE_CHEST_3));
        // The wallet is read just before the draw, because the chest's reward is added to it.
        int coins = PlayerPrefs.GetInt(Prefs.COIN);
        Play.Click("DialogCanvas/DialogDrawReward/panelDrawCard/Card3/CardBack", 5f);
        AssertGranted(Play.Find("DialogCanvas/DialogDrawReward/FocusPoint/Card3"), coins);
        Play.Click("DialogCanvas/DialogDrawReward/Button");
        // Closing the calendar after a completed challenge deals a normal game.
        Play.Click(Daily + "/ButtonClose", 1f);
        Assert.Equal(Game.Mode.Normal, game.mode);
    }

    [Fact]
    public void GameMenuReplaysDealsAndItsPurchasesReachBillingUnpaid()
    {
        // The console log is captured for the whole test, so billing answers can be counted by
        // their log lines.
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            // The holiday pack was bought before, so the menu keeps its own Big Pack promotion.
            Prefs.Instance.SetString(Prefs.BOUGHT_SKUIDS, "com.solitaire.holiday_pack");
            int coins = PlayerPrefs.GetInt(Prefs.COIN);
            string deal = Play.Look("GameView");
            // One stock tap changes the board, so the Replay check below shows that the original
            // deal comes back and is not just an untouched board.
            Play.Click(StockTop(), 1f);
            // The game menu's native ad is a MoPub one: its header is shown.
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            // The menu shows its alternative ad header and not the normal one.
            Assert.NotNull(Play.Find("DialogCanvas/DialogGameMenu/Frame/MopubHeader"));
            Assert.Null(Play.Find("DialogCanvas/DialogGameMenu/Frame/NormalHeader"));
            Play.Click(Menu + "ButtonReplay", 3f);
            Assert.Null(Play.Find("DialogCanvas/DialogGameMenu"));
            Assert.Equal(deal, Play.Look("GameView"));
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonNew", 3f);
            // The boot deal and the menu's New game make two games, and the new deal must differ
            // from the replayed one.
            Assert.Equal(2, PlayerPrefs.GetInt(Prefs.GAME_COUNT));
            Assert.NotEqual(deal, Play.Look("GameView"));

            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonRemoveAds");
            Play.Click("DialogCanvas/DialogGameMenu/Frame/Promotion/ButtonBigPack");
            // Each of the two purchase taps leads to a billing answer that reports no payment, and
            // each answer line appears twice in the log; afterwards the wallet, the Remove Ads
            // button and the promotion are all unchanged.
            Assert.Equal(2, log.Count("Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY -> skuId = 0 isPurchase ? False"));
            Assert.Equal(2, log.Count("Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY -> skuId = 2 isPurchase ? False"));
            Assert.Equal(coins, PlayerPrefs.GetInt(Prefs.COIN));
            Assert.NotNull(Play.Find(Menu + "ButtonRemoveAds"));
            Assert.NotNull(Play.Find("DialogCanvas/DialogGameMenu/Frame/Promotion"));
            Play.Click("DialogCanvas/DialogGameMenu/ButtonClose");

            // In a daily challenge the menu offers Quit Challenge, which asks before leaving.
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonDailyChallenge", 1f);
            Play.Click(Daily + "/ButtonStart", 3f);
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            // During a daily challenge the menu leaves out New and Settings.
            Assert.Null(Play.Find(Menu + "ButtonNew"));
            Assert.Null(Play.Find(Menu + "ButtonSettings"));
            Play.Click(Menu + "ButtonQuitChallenge");
            Assert.Contains("\"Daily Challenge has not completed, do you want to leave?\"", Play.Look("DialogCanvas/DialogTwoButtons"));
            // The right button keeps the player in the challenge: the calendar does not open and
            // the mode stays DailyChallenge.
            Play.Click("DialogCanvas/DialogTwoButtons/Frame/ButtonRight", 1f);
            Assert.Null(Play.Find(Daily));
            Assert.Equal(Game.Mode.DailyChallenge, game.mode);
        }
    }

    [Fact]
    public void SettingsTakeEffectLeftHandAtOnceDrawThreeAndVegasOnTheNextDeal()
    {
        const string settings = "DialogCanvas/DialogSettings/";
        Play.Boot(5f);
        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        Play.Click(Menu + "ButtonSettings", 0.5f);
        Play.Click(settings + "DrawMode/ToggleDrawThree");
        Play.Click(settings + "Scoring/ToggleVegas");
        // Left-hand mode moves the magic stick button at once, while the score in the running game
        // stays at 0.
        Play.Click(settings + "ToggleLeftHand");
        Assert.NotNull(Play.Find("Canvas/ButtonMagicStickLeft"));
        Assert.Null(Play.Find("Canvas/ButtonMagicStick"));
        Assert.Contains("SCORE: 0", Play.Look("Canvas/StatusBar"));
        Play.Click(settings + "ButtonClose");

        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        // Draw three and Vegas scoring apply only from this new deal, which opens with the Vegas
        // dollar score.
        Play.Click(Menu + "ButtonNew", 3f);
        Assert.Contains("TextScore \"SCORE: $-52\"", Play.Look("Canvas/StatusBar"));
        // A single stock tap in draw-three mode is enough to tell the piles from draw-one dealing.
        Play.Click(StockTop(), 1f);
        Assert.Contains(" DECK 1/2", Play.Look("GameView"));
        Assert.DoesNotContain(" DECK 1/3", Play.Look("GameView"));
    }

    [Fact]
    public void ThemesAreBoughtWithCoinsAppliedToTheBoardAndDownloadedFromTheStore()
    {
        const string pick = "DialogCanvas/DialogPickTheme";
        Play.Boot(5f);
        // The backdrop sprite is kept by reference, so a theme change can be detected as a
        // different sprite object.
        SpriteRenderer backdrop = Play.Find("Backdrop").GetComponent<SpriteRenderer>();
        Sprite before = backdrop.sprite;
        Play.Click("Canvas/MenuBarBottom/ButtonTheme");
        Transform items = Play.Find(pick + "/Picker/Viewport/Content").transform;
        ThemeItem first = items.GetChild(0).GetComponent<ThemeItem>();
        ThemeItem second = items.GetChild(1).GetComponent<ThemeItem>();
        Assert.Equal(1000001, second.bean.id);
        // With no coins, tapping the unowned theme opens the coin dialog and the theme stays
        // unowned.
        Tap(second.button.gameObject);
        Assert.NotNull(Play.Find("DialogCanvas/DialogCoins"));
        Assert.False(second.owned);
        Play.Click("DialogCanvas/DialogCoins/ButtonClose");

        // 550 coins leave 50 after the purchase, so the theme cost 500; buying it also applies its
        // card back and backdrop and switches off the first theme's toggle.
        ResourceController.GetInstance().GainCoins(550);
        Tap(second.button.gameObject);
        Assert.True(second.owned);
        Assert.Equal(50, PlayerPrefs.GetInt(Prefs.COIN));
        Assert.Equal("1000001", GameTheme.instance.GetAppliedID(ThemeConfigType.CardBack));
        Assert.NotSame(before, backdrop.sprite);
        Assert.False(first.toggle.isOn);
        // Picking the first theme again puts it back.
        Tap(first.toggle.gameObject);
        Assert.Equal("1000000", GameTheme.instance.GetAppliedID(ThemeConfigType.CardBack));
        Assert.False(second.toggle.isOn);
        before = backdrop.sprite;

        // The backdrop store lists the server's item after a refresh, with the thumbnail from its preview
        // url and its lock; buying it downloads and applies it.
        Play.Click(pick + "/ButtonBackdrop", 0.5f);
        Play.Click("DialogCanvas/DialogStoreBackdrop/ButtonRefresh");
        StoreItem item = null;
        // WaitFor uses real time because the store list comes from the host's server; the lambda
        // assigns item so it can be used after the wait, and the lock image must already be shown.
        Assert.True(Play.WaitFor(() => (item = StoreItemOf("DialogCanvas/DialogStoreBackdrop", 2010001)) != null
            && item.transform.Find("ImageLock").gameObject.activeSelf));
        Assert.NotNull(item.transform.Find("Preview").GetComponent<RawImage>().texture);
        Assert.False(item.transform.Find("DefaultPreview").gameObject.activeSelf);
        Tap(item.button.gameObject);
        // Buying the store item uses up the remaining 50 coins.
        Assert.Equal(0, PlayerPrefs.GetInt(Prefs.COIN));
        Assert.True(Play.WaitFor(() => GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop) == "2010001"));
        // One more short run of frames lets the backdrop sprite be swapped after the applied id
        // changes.
        Play.Wait(0.1f);
        Assert.NotSame(before, backdrop.sprite);
        Assert.Null(Play.Find("DialogCanvas/DialogDownloadProgress"));

        // After a restart the store shows the list it loaded last, with the bought item selected.
        Play.Boot(5f, true);
        Play.Click("Canvas/MenuBarBottom/ButtonTheme");
        Play.Click(pick + "/ButtonBackdrop", 0.5f);
        Assert.Null(Play.Find("DialogCanvas/DialogStoreBackdrop/ScrollView/Viewport/Content/PanelNoConnection"));
        Assert.True(StoreItemOf("DialogCanvas/DialogStoreBackdrop", 2010001).toggle.isOn);
    }

    /// The item of a store's ALL list for a theme id.
    internal static StoreItem StoreItemOf(string store, int id)
    {
        // Returns null when the ALL list is not in the scene or when none of its children with a
        // StoreItem has this id; children without the component are skipped.
        GameObject all = Play.Find(store + "/ScrollView/Viewport/Content/ItemsAll");
        for (int i = 0; all != null && i < all.transform.childCount; i++)
        {
            StoreItem item = all.transform.GetChild(i).GetComponent<StoreItem>();
            if (item != null && item.bean.id == id)
            {
                return item;
            }
        }
        return null;
    }

    [Fact]
    public void CoinPacksReachBillingAndStayUnpaid()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            Play.Click("Canvas/MenuBarBottom/ButtonTheme");
            Play.Click("DialogCanvas/DialogPickTheme/ButtonCardBack", 0.5f);
            // A fresh data folder starts with 0 coins, and the store's coin label updates while
            // the dialog is open.
            Assert.Contains("Text \"0\"", Play.Look("DialogCanvas/DialogStoreCardBack/ButtonCoins"));
            // The wallet follows a gain while the store is open.
            ResourceController.GetInstance().GainCoins(120);
            Assert.Contains("Text \"120\"", Play.Look("DialogCanvas/DialogStoreCardBack/ButtonCoins"));
            Play.Click("DialogCanvas/DialogStoreCardBack/ButtonCoins");
            // Four pack buttons are tapped, and the billing answers for skus 3 to 6 are then
            // checked as a group rather than tap by tap.
            foreach (string pack in new[] { "2500", "5500", "10000", "27000" })
            {
                Play.Click("DialogCanvas/DialogCoins/ButtonCoins" + pack);
            }
            for (int sku = 3; sku <= 6; sku++)
            {
                Assert.Equal(2, log.Count("Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY -> skuId = " + sku + " isPurchase ? False"));
            }
            // Unpaid answers leave the wallet at 120, with no got-coins dialog.
            Assert.Equal(120, PlayerPrefs.GetInt(Prefs.COIN));
            Assert.Null(Play.Find("DialogCanvas/DialogGotCoins"));
            Assert.Contains("Text \"120\"", Play.Look("DialogCanvas/DialogStoreCardBack/ButtonCoins"));
        }
    }

    [Fact]
    public void TokenCoinPromptBuysOrAsksForFreePointsAndNeedsPermissionForThem()
    {
        const string prompt = "DialogCanvas/DialogTokenCoinPrompt";
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            // The message's numbers reach the prompt as 100 points held and 2500 needed, as the
            // text below shows.
            AndroidHost.Host.Send(4015, 100, 2500, "3");
            Play.Wait(0.25f);
            Assert.Contains("TextContent \"This pack needs 2500 points. You have 100 points.\"", Play.Look(prompt));
            Assert.Null(Play.Find(prompt + "/TextNoPermission"));
            // Buying closes the prompt and leads to one unpaid billing answer, logged twice.
            Play.Click(prompt + "/ButtonBuy", 1f);
            Assert.Null(Play.Find(prompt));
            Assert.Equal(2, log.Count("Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY -> skuId = 3 isPurchase ? False"));

            // Free points: the host's points wall answers that the player has none.
            AndroidHost.Host.Send(4015, 100, 2500, "3");
            Play.Wait(0.25f);
            // Asking for free points answers with a balance of 0, which refreshes the prompt text.
            Play.Click(prompt + "/ButtonGetFree", 1f);
            Assert.Contains("TextContent \"This pack needs 2500 points. You have 0 points.\"", Play.Look(prompt));
            Play.Click(prompt + "/ButtonClose", 1f);

            // After this host message the prompt shows its no-permission text in place of the
            // content.
            AndroidHost.Host.Send(4018, 3, 0, string.Empty);
            Play.Wait(0.25f);
            Assert.Null(Play.Find(prompt + "/TextContent"));
            Assert.NotNull(Play.Find(prompt + "/TextNoPermission"));
            Play.Click(prompt + "/ButtonGetFree", 1f);
            // Without permission, Get Free only shows a toast, once; the prompt stays open and no
            // coins are added.
            Assert.Equal(1, log.Count("[toast] No permission to get GMAIL account"));
            Assert.NotNull(Play.Find(prompt));
            Assert.Equal(0, PlayerPrefs.GetInt(Prefs.COIN));
        }
    }

    [Fact]
    public void UpdateCheckOffersANewerVersionAndOtherwiseSaysItIsTheLatest()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            // The update check starts at boot, so the test waits in real time for its
            // latest-version dialog to appear.
            Assert.True(Play.WaitFor(() => Play.Find("DialogCanvas/DialogNoUpdate") != null));
            Play.Wait(0.1f);
            Assert.Contains("TextContent \"This is the latest version.\\nv1.0.0(100)\"", Play.Look("DialogCanvas/DialogNoUpdate"));
            Play.Click("DialogCanvas/DialogNoUpdate/Button");

            // A host answer with a higher version number shows the detail text, and the right
            // button asks the host to open the answer's url.
            AndroidHost.Host.Send(4402, 100, 0, "{\"version_number\": 101, \"version_name\": \"1.0.1\", \"url\": \"http://127.0.0.1:8765/new\", \"detail\": \"Version 1.0.1\"}");
            Play.Wait(0.25f);
            Assert.Contains("Text \"Version 1.0.1\"", Play.Look("DialogCanvas/DialogScrollText"));
            Play.Click("DialogCanvas/DialogScrollText/ButtonRight", 1f);
            Assert.Equal(1, log.Count("[host] open http://127.0.0.1:8765/new"));
            Assert.Null(Play.Find("DialogCanvas/DialogScrollText"));
        }
    }

    [Fact]
    public void GoldFingerOpensOnFourQuickTapsAndItsDeadEndOffersTheMagicStick()
    {
        Play.Boot(5f);
        // Three taps 0.8 seconds apart followed by a fourth do not open the dialog, so the four
        // taps must come close together.
        for (int i = 0; i < 3; i++)
        {
            Play.Click(Finger, 0.8f);
        }
        Play.Click(Finger);
        Assert.Null(Play.Find("DialogCanvas/DialogGoldFinger"));
        for (int i = 0; i < 4; i++)
        {
            Play.Click(Finger);
        }
        Assert.NotNull(Play.Find("DialogCanvas/DialogGoldFinger"));
        // A dead end from the gold finger closes its dialog and offers the magic stick.
        Play.Click("DialogCanvas/DialogGoldFinger/ButtonOneKeyDeadend", 1f);
        Assert.Null(Play.Find("DialogCanvas/DialogGoldFinger"));
        Assert.Contains("\"No useful move detected. Do you want to use the Magic Stick?\"", Play.Look("DialogCanvas/DialogUseMagic"));
    }
}
