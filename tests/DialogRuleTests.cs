/*
 * Exercises the rules for game results, daily challenges, reward chests, themes, settings and the
 * theme store through the booted game. Tests seed values with Prefs, or call dialog controllers
 * directly. They then click through dialogs by hierarchy path and check PlayerPrefs, the text from
 * Play.Look or the applied theme ids. Today formats today's date, shifted by a number of days, as
 * yyyyMMdd, the form the reward tests compare with the stored last reward day. Show loads a dialog
 * by name, shows it and waits 0.1 s. ShowResult shows the win dialog bound to the current Game
 * with a score of 100, then waits 2.5 s.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DialogRuleTests
{
    const string Result = "DialogCanvas/DialogGameResult";
    const string Daily = "DialogCanvas/DialogDailyChallenge";

    static string Today(int days = 0)
    {
        return DateTime.Now.AddDays(days).ToString("yyyyMMdd");
    }

    static void Show(string dialog)
    {
        DialogManager.Instance.ShowDialog(DialogManager.Instance.LoadDialog(dialog));
        Play.Wait(0.1f);
    }

    /// The win dialog as the game shows it after a won deal.
    static void ShowResult()
    {
        var result = (DialogGameResultController)DialogManager.Instance.ShowDialog(DialogManager.Instance.LoadDialog("DialogGameResult"));
        result.game = Game.GetInstance();
        result.score = 100;
        Play.Wait(2.5f);
    }

    [Theory]
    [InlineData(null, 0, true)]
    [InlineData(100, 100, false)]
    [InlineData(100, 99, false)]
    [InlineData(100, 101, true)]
    public void AScoreIsANewBestOnlyAboveTheRecordOfItsScoringMethod(int? record, int score, bool newBest)
    {
        // A null record leaves HIGH_SCORE_STANDARD unset, and then even 0 is a new best. With a
        // record of 100, a score of 100 or 99 is not a new best and 101 is. The Vegas check at -52
        // passes because the Standard record is stored under its own key.
        Play.Boot(1f);
        if (record != null)
        {
            Prefs.Instance.SetInt(Prefs.HIGH_SCORE_STANDARD, record.Value);
        }
        Assert.Equal(newBest, DialogGameResultController.IsNewBest(ScoringMethod.STANDARD, score));
        // Each method keeps its own record.
        Assert.True(DialogGameResultController.IsNewBest(ScoringMethod.VEGAS, -52));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(2, 3)]
    [InlineData(4, 5)]
    [InlineData(6, 7)]
    [InlineData(7, 0)]
    public void ADailyWinAddsATokenAndReadiesTheChestItReaches(int validBefore, int chest)
    {
        Play.Boot(2.5f);
        DateTime today = DateTime.Today;
        Game game = Game.GetInstance();
        // The game is set to daily challenge mode on today's date, so the win counts toward
        // today's record.
        game.mode = Game.Mode.DailyChallenge;
        game.year = today.Year;
        game.month = today.Month;
        game.day = today.Day;
        Prefs.Instance.SetInt(Prefs.VALID_WIN_TOKEN, validBefore);
        Prefs.Instance.SetInt(Prefs.TOTAL_WIN_TOKEN, 10);
        ShowResult();
        // The host's answer to the rating guide completes the challenge.
        EngineLoop.UnitySendMessage("DialogGameResult", "OnRatingResult", string.Empty);
        Play.Wait(5f);
        Assert.Equal(11, PlayerPrefs.GetInt(Prefs.TOTAL_WIN_TOKEN));
        // Valid tokens are capped at 7. A chest is readied only when the count lands on its slot:
        // 2 to 3 readies slot 3, 6 to 7 readies slot 7, and 0 to 1 readies none. A count already
        // at 7 stays at 7 and readies none, while the total always rises by one, from 10 to 11.
        Assert.Equal(Math.Min(validBefore + 1, 7), PlayerPrefs.GetInt(Prefs.VALID_WIN_TOKEN));
        Assert.True(DailyChallengeRecords.Instance.HasRecord(today.Year, today.Month, today.Day));
        foreach (int slot in new[] { 3, 5, 7 })
        {
            // Each daily_chest_N key is 1 only for the reached slot, and only that slot's chest
            // button is enabled.
            Assert.Equal(slot == chest ? 1 : 0, PlayerPrefs.GetInt("daily_chest_" + slot));
            Assert.Contains(slot == chest ? "Chest [button]" : "Chest [button disabled]", Play.Look(Daily + "/Progress/ChestSlot" + slot));
        }
    }

    [Theory]
    [InlineData(0, 0, "", true, false)]
    [InlineData(1, 0, "", true, false)]
    [InlineData(2, 0, "", true, true)]
    [InlineData(2, 2, "today", true, true)]
    [InlineData(2, 3, "today", false, false)]
    [InlineData(2, 3, "yesterday", true, true)]
    public void RewardChestIsFreeTwiceThenNeedsAVideoAtMostThreeTimesADay(int free, int daily, string last, bool offered, bool video)
    {
        Play.Boot(2.5f);
        Prefs.Instance.SetInt(Prefs.GET_REWARD_COUNT_FREE, free);
        Prefs.Instance.SetInt(Prefs.GET_REWARD_COUNT_DAILY, daily);
        // "today" and "yesterday" become dates in yyyyMMdd form. An empty value is stored as it
        // is.
        Prefs.Instance.SetString(Prefs.GET_REWARD_TIME_LAST, last == "today" ? Today() : last == "yesterday" ? Today(-1) : last);
        ShowResult();
        // Exactly one of Get Reward and New Game is shown. The offer is withheld only after 3
        // video chests on the same day; the row with 3 from yesterday is offered again.
        Assert.Equal(offered, Play.Find(Result + "/panelResult/ButtonGetReward") != null);
        Assert.Equal(!offered, Play.Find(Result + "/panelResult/ButtonNewGame") != null);
        if (!offered)
        {
            return;
        }
        Play.Click(Result + "/panelResult/ButtonGetReward");
        // The "shipin" slot is present only when the chest needs a video, which is the case once 2
        // free chests are used.
        Assert.Equal(video, Play.Find(Result + "/panelReward/ChestReady/Slots/shipin") != null);
        Play.Click(Result + "/panelReward/ButtonChest", 2.5f);
        Play.Click(Result + "/panelDrawReward/Card1/CardBack");
        // A free chest raises only the free count. A video chest sets the last day to today and
        // raises the daily count, or restarts it at 1 when the last day was not today. Trace for
        // (2, 3, "yesterday"): free stays 2, daily becomes 1 and the last day becomes today.
        Assert.Equal(video ? free : free + 1, PlayerPrefs.GetInt(Prefs.GET_REWARD_COUNT_FREE));
        Assert.Equal(video ? (last == "today" ? daily + 1 : 1) : daily, PlayerPrefs.GetInt(Prefs.GET_REWARD_COUNT_DAILY));
        Assert.Equal(video ? Today() : last, PlayerPrefs.GetString(Prefs.GET_REWARD_TIME_LAST));
    }

    [Fact]
    public void RewardsAreDrawnByWeightAndThemeRewardsAreUnownedPaidItemsOfTheirKindElseCoins()
    {
        Play.Boot();
        // The reward-type weights are out of 1000.
        Assert.Equal(1000, RewardCardController.probabilityRewardOfType.Sum());
        ThemeConfigType[] kinds = { ThemeConfigType.Backdrop, ThemeConfigType.CardFace, ThemeConfigType.CardBack };
        // A fixed seed makes the 300 draws repeatable, and they must cover six distinct stat tabs.
        UnityEngine.Random.InitState(7);
        var draws = Enumerable.Range(0, 300).Select(i => RewardCardController.GetRandomReward(2f)).ToList();
        Assert.Equal(6, draws.Select(r => r.statTab).Distinct().Count());
        foreach (RewardCardController.Reward reward in draws)
        {
            if (reward.rewardType == RewardCardController.RewardType.Coins)
            {
                Assert.Contains(reward.rewardValue, new[] { 1000, 1500, 2000 });
                continue;
            }
            ThemeBean bean = ThemeParser.GetBean(reward.rewardValue.ToString());
            // Theme reward types map through kinds[type - 1]: type 1 is Backdrop, 2 is CardFace
            // and 3 is CardBack. Each drawn item has a positive price and is not yet owned.
            Assert.Equal(kinds[(int)reward.rewardType - 1], bean.type);
            Assert.True(bean.price > 0);
            Assert.Equal(0, OwnedItems.GetInstance().GetOwnedCount(bean.id));
        }

        // With every item owned, theme draws fall back to coins and keep their tab.
        foreach (ThemeConfigType kind in kinds)
        {
            foreach (string id in ThemeLocalConfigReader.GetLocalResourceArray(kind))
            {
                // Marks every local item of the three kinds as owned, leaving no theme item to
                // draw.
                OwnedItems.GetInstance().SetOwnedCount(int.Parse(id), 1);
            }
        }
        UnityEngine.Random.InitState(7);
        var fallbacks = Enumerable.Range(0, 300).Select(i => RewardCardController.GetRandomReward(1f)).ToList();
        Assert.All(fallbacks, r => Assert.Equal(RewardCardController.RewardType.Coins, r.rewardType));
        // In the fallback draws with argument 1f, coins from tab 4 are worth 500 and coins from
        // tabs 5 and up are worth 1000.
        Assert.All(fallbacks.Where(r => r.statTab == 4), r => Assert.Equal(500, r.rewardValue));
        Assert.All(fallbacks.Where(r => r.statTab >= 5), r => Assert.Equal(1000, r.rewardValue));
    }

    [Theory]
    [InlineData("1010003", 1, ThemeConfigType.Backdrop, 3)]
    [InlineData("2030001", 2, ThemeConfigType.CardBack, 1)]
    [InlineData("1000000", 1, ThemeConfigType.MainTheme, 0)]
    [InlineData("1020001", 1, ThemeConfigType.CardFace, 1)]
    public void ThemeIdsTellBundleTypeKindAndSource(string id, int bundleType, ThemeConfigType kind, int source)
    {
        // From the rows: the first digit is the bundle type, the next two digits give the kind (00
        // MainTheme, 01 Backdrop, 02 CardFace, 03 CardBack) and the rest is the source. For
        // example, "2030001" is bundle 2, CardBack, source 1.
        Assert.Equal(bundleType, ThemeParser.GetBundleType(id));
        Assert.Equal(kind, ThemeParser.GetConfigType(id));
        Assert.Equal(source, ThemeParser.GetSourceId(id));
    }

    [Fact]
    public void LocalThemeBeansReadTheirPriceAndWinCountFromTheConfig()
    {
        Play.Boot(1f);
        ThemeBean paid = ThemeParser.GetBean("1010002");
        // 1010002 costs 300 and has winCount -1, while 1010001 unlocks at 1 win. The local
        // backdrop list starts with the main theme id 1000000.
        Assert.Equal(300, paid.price);
        Assert.Equal(-1, paid.winCount);
        Assert.Equal(1, ThemeParser.GetBean("1010001").winCount);
        Assert.Equal(new[] { "1000000", "1010001", "1010002" }, ThemeLocalConfigReader.GetLocalResourceArray(ThemeConfigType.Backdrop));
    }

    [Fact]
    public void OldIdsMigrateToNewOnes()
    {
        Play.Boot(1f);
        // Old id 10005 maps to "1010005", and an unknown old id maps to "0".
        Assert.Equal("1010005", ThemeParser.ParaseOldTheme(10005));
        Assert.Equal("0", ThemeParser.ParaseOldTheme(12345));
        OwnedItems owned = OwnedItems.GetInstance();
        owned.SetOwnedCount(90002, 1);
        owned.SetOwnedCount(10003, 1);
        owned.SetOwnedCount(12345, 1);
        // After conversion, old id 10003 is still owned and its new id 1010003 is owned too and
        // written to OWNED_ITEMS. Ids 1000000 and 1000002 also end up owned.
        owned.ConvertOldId();
        Assert.Equal(1, owned.GetOwnedCount(1000000));
        Assert.Equal(1, owned.GetOwnedCount(1000002));
        Assert.Equal(1, owned.GetOwnedCount(1010003));
        Assert.Equal(1, owned.GetOwnedCount(10003));
        Assert.Contains("1010003", PlayerPrefs.GetString(Prefs.OWNED_ITEMS));

        // An old saved backdrop becomes the applied backdrop under the default main theme.
        PlayerPrefs.SetInt(Prefs.SELECTED_BACKGROUND, 10002);
        // The old stored value 10002 is read as backdrop 1010002, while the card face stays on the
        // default 1000000.
        Assert.Equal("1010002", GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop));
        Assert.Equal("1000000", GameTheme.instance.GetAppliedID(ThemeConfigType.CardFace));
        Assert.True(GameTheme.instance.IsUseCommonTheme());
    }

    [Fact]
    public void ABackdropUnlocksAtItsWinCountOnce()
    {
        Play.Boot(1f);
        // No item is returned at 0 wins. The 1010001 entry is returned once WIN_COUNT reaches 1,
        // and null comes back once that item is owned, so the unlock is offered only once.
        Assert.Null(ThemeLocalConfigReader.GetItemReachWinCount());
        Prefs.Instance.SetInt(Prefs.WIN_COUNT, 1);
        Assert.Equal(1010001, ThemeLocalConfigReader.GetItemReachWinCount()["id"].AsInt);
        OwnedItems.GetInstance().SetOwnedCount(1010001, 1);
        Assert.Null(ThemeLocalConfigReader.GetItemReachWinCount());
    }

    [Fact]
    public void SettingsShowTheStoredChoicesAndEachToggleWritesItsKey()
    {
        const string settings = "DialogCanvas/DialogSettings/";
        Play.Boot(2.5f);
        Prefs.Instance.SetBool(Prefs.VEGAS, true);
        Prefs.Instance.SetBool(Prefs.VEGAS_CUMULATIVE, true);
        Show("DialogSettings");
                // The stored Vegas cumulative choice shows the toggle on when the dialog opens.
                Assert.Contains("ToggleVegasCumulative [on]", Play.Look(settings.TrimEnd('/')));
        // Each click is checked against its key in this order. Choosing plain Vegas after
        // cumulative writes 0 to VEGAS_CUMULATIVE. Clicking left hand twice turns it on and then
        // off. The last scoring click leaves Vegas selected, so GetScoringMethod returns VEGAS.
        var clicks = new (string toggle, string key, int value)[]
        {
            ("DrawMode/ToggleDrawThree", Prefs.DRAW_MODE, 3),
            ("DrawMode/ToggleDrawOne", Prefs.DRAW_MODE, 1),
            ("Scoring/ToggleStandard", Prefs.VEGAS, 0),
            ("Scoring/ToggleVegas", Prefs.VEGAS, 1),
            ("Scoring/ToggleVegasCumulative", Prefs.VEGAS_CUMULATIVE, 1),
            ("Scoring/ToggleVegas", Prefs.VEGAS_CUMULATIVE, 0),
            ("ToggleAutoHint", Prefs.AUTO_HINT, 1),
            ("ToggleSoundEffect", Prefs.SOUND_EFFECT, 0),
            ("ToggleLeftHand", Prefs.LEFT_HAND_MODE, 1),
            ("ToggleLeftHand", Prefs.LEFT_HAND_MODE, 0),
        };
        foreach (var click in clicks)
        {
            Play.Click(settings + click.toggle);
            Assert.Equal(click.value, PlayerPrefs.GetInt(click.key));
        }
        Assert.Equal(ScoringMethod.VEGAS, Prefs.Instance.GetScoringMethod());
    }

    [Fact]
    public void StoreListsReadHotNewAndAllWithIdsPricesAndUrls()
    {
        // The shapes of AssetBundleTest's sample: a paid entry with every field, free entries with
        // null fields, escaped slashes in urls.
        const string paid = "{\"contentInfo\":{\"resourcetype\":4,\"name\":\"background\",\"price\":\"5\",\"pkgname\":\"com.solitaire.1010023\",\"preview\":\"http:\\/\\/files.example\\/p\\/23.png\",\"versionName\":\"1.6.2\",\"zipdownurl\":null,\"downurl\":\"http:\\/\\/files.example\\/zip\\/23\"},\"cellsize\":null}";
        const string free = "{\"contentInfo\":{\"name\":\"solitaire_test1\",\"price\":\"Free\",\"pkgname\":\"com.solitaire.10100{0}\",\"preview\":\"http:\\/\\/files.example\\/p\\/{0}.png\",\"versionName\":null,\"zipdownurl\":null,\"downurl\":\"http:\\/\\/files.example\\/zip\\/{0}\"},\"cellsize\":null}";
        string json = "{\"list_hot\":{\"moduleId\":1,\"contents\":[" + paid + "]},\"list_new\":{\"childmodules\":[],\"contents\":[" + paid + "]},"
            + "\"list_all\":{\"contents\":[" + free.Replace("{0}", "25") + "," + paid + "," + free.Replace("{0}", "24") + "]}}";
        ThemeBeanResult result = ThemeStoreParaser.GetThemeBeanResult(json);
        Assert.Single(result.hotList);
        Assert.Single(result.newList);
        // Ids match the number at the end of each pkgname, and list order is kept. A price of
        // "Free" reads as 0 and "5" reads as 5. All three entries are typed Backdrop, including
        // the free ones that have no resourcetype.
        Assert.Equal(new[] { 1010025, 1010023, 1010024 }, result.allList.Select(b => b.id));
        Assert.Equal(new[] { 0, 5, 0 }, result.allList.Select(b => b.price));
        Assert.All(result.allList, b => Assert.Equal(ThemeConfigType.Backdrop, b.type));
        // Escaped slashes in urls come back unescaped.
        Assert.Equal("http://files.example/p/23.png", result.hotList[0].thumbUrl);
        Assert.Equal("http://files.example/zip/24", result.allList[2].downUrl);
        Assert.True(result.hasLoadNetData);
    }

    [Fact]
    public void OnlyAvailableDaysCanBePickedAndADoneDayIsComplete()
    {
        Play.Boot(2.5f);
        DateTime today = DateTime.Today;
        // Records today as won before the dialog opens.
        DailyChallengeRecords.Instance.AddRecord(today.Year, today.Month, today.Day);
        Show("DialogDailyChallenge");
        Play.Wait(0.5f);
        for (int day = 1; day <= DateTime.DaysInMonth(today.Year, today.Month); day++)
        {
            Solitaire.DayItem item = DialogTests.Day(day);
            // Days before today are available and clickable, today is achieved and later days are
            // unavailable. On the first of the month no day is available.
            var state = day < today.Day ? Solitaire.DayItem.State.AVAILABLE : day == today.Day ? Solitaire.DayItem.State.ACHIEVED : Solitaire.DayItem.State.UNAVAILABLE;
            Assert.Equal(state, item.state);
            Assert.Equal(state == Solitaire.DayItem.State.AVAILABLE, item.GetComponent<UnityEngine.UI.Button>().interactable);
        }
        // Today is picked first; it is won, so Start is off and says so.
        Assert.True(DialogTests.Day(today.Day).selected);
        Assert.Contains("ButtonStart [button disabled]", Play.Look(Daily));
        Assert.Contains("TextComplete \"Completed\"", Play.Look(Daily));

        // Days of past months are not played any more.
        Play.Click(Daily + "/ButtonPrevMonth");
        // In a past month a click on day 1 selects nothing and removes the Start button.
        EventSystem.current.Click(DialogTests.Day(1).gameObject);
        Play.Wait(0.25f);
        Assert.False(DialogTests.Day(1).selected);
        Assert.Null(Play.Find(Daily + "/ButtonStart"));
    }

    [Fact]
    public void APendingPickOfAnotherAvailableDayIsTheDayStartDeals()
    {
        Play.Boot(2.5f);
        DateTime today = DateTime.Today;
        // Uses yesterday, or today on the first of the month.
        int day = Math.Max(1, today.Day - 1);
        var dialog = (DialogDailyChallengeController)DialogManager.Instance.ShowDialog(DialogManager.Instance.LoadDialog("DialogDailyChallenge"));
        dialog.game = Game.GetInstance();
        // The pending pick must win over the default selection of today, and Start then deals the
        // picked day.
        dialog.SelectMostRecentDayItemOnStart(today.Year, today.Month, day);
        Play.Wait(0.5f);
        Assert.True(DialogTests.Day(day).selected);
        Assert.Equal(day == today.Day, DialogTests.Day(today.Day).selected);
        Play.Click(Daily + "/ButtonStart", 4f);
        Assert.Equal(day, Game.GetInstance().day);
    }

    [Fact]
    public void FailedStoreDownloadsLeaveTheThemeAndThePreviewAsTheyWere()
    {
        const string store = "DialogCanvas/DialogStoreCardBack";
        // ConsoleLog captures console output, so the test can wait for a logged stat line.
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            // The store list the host gave earlier (cached) names a bundle and a preview the server does not have.
            string cache = RemoteConfigHelper.GetFilesPersistentPath("theme_store_CardBack", "theme_store_CardBack");
            Directory.CreateDirectory(Path.GetDirectoryName(cache));
            // The cached store list is the host's list with the bundle and preview names replaced
            // by names the server lacks. GainCoins supplies enough coins to buy the item.
            File.WriteAllText(cache, AndroidHost.Host.Get("theme_store_CardBack.json").Replace("2030001.bundle", "missing.bundle").Replace("2030001.png", "missing.png"));
            ResourceController.GetInstance().GainCoins(1000);
            CardController card = Play.Find("card:KH").GetComponent<CardController>();
            Sprite before = card.backSprite;
            Play.Click("Canvas/MenuBarBottom/ButtonTheme");
            Play.Click("DialogCanvas/DialogPickTheme/ButtonCardBack", 0.5f);
            Play.Click(store + "/ButtonRefresh");
            StoreItem item = null;
            Assert.True(Play.WaitFor(() => (item = DialogTests.StoreItemOf(store, 2030001)) != null
                && log.Count("[stat] 101 solitaire_cardback_preview object= entrance=2030001 tab=0") > 0));
            // With its preview missing, the item shows DefaultPreview and no lock image.
            Assert.True(item.transform.Find("DefaultPreview").gameObject.activeSelf);
            Assert.False(item.transform.Find("ImageLock").gameObject.activeSelf);
            EventSystem.current.Click(item.button.gameObject);
            // Waits until the download progress dialog closes after the failed download.
            Assert.True(Play.WaitFor(() => Play.Find("DialogCanvas/DialogDownloadProgress") == null));
            Play.Wait(0.1f);
            // The applied card back stays on 1000000 and the card keeps its old back sprite.
            Assert.Equal("1000000", GameTheme.instance.GetAppliedID(ThemeConfigType.CardBack));
            Assert.Same(before, card.backSprite);
            // Bought, still to be downloaded.
            Assert.True(item.owned);
            Assert.Contains("LabelDownload", Play.Look(store + "/ScrollView/Viewport/Content/ItemsAll"));
        }
    }

    [Fact]
    public void AfterABackdropPickedAloneTappingTheSelectedMainThemeAppliesItAgain()
    {
        Play.Boot(5f);
        ResourceController.GetInstance().GainCoins(300);
        Play.Click("Canvas/MenuBarBottom/ButtonTheme");
        // Keeps the first picker item, the default main theme, to tap later.
        ThemeItem main = Play.Find("DialogCanvas/DialogPickTheme/Picker/Viewport/Content").transform.GetChild(0).GetComponent<ThemeItem>();
        Play.Click("DialogCanvas/DialogPickTheme/ButtonBackdrop", 0.5f);
        // Buys and applies backdrop 1010002 alone, with 300 coins granted just before.
        EventSystem.current.Click(DialogTests.StoreItemOf("DialogCanvas/DialogStoreBackdrop", 1010002).button.gameObject);
        Play.Click("DialogCanvas/DialogStoreBackdrop/ButtonClose", 1f);
        Assert.Equal("1010002", GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop));
        // A card back bought then keeps the backdrop's common theme.
        ResourceController.GetInstance().GainCoins(200);
        Play.Click("DialogCanvas/DialogPickTheme/ButtonCardBack", 0.5f);
        EventSystem.current.Click(DialogTests.StoreItemOf("DialogCanvas/DialogStoreCardBack", 1030001).button.gameObject);
        Play.Click("DialogCanvas/DialogStoreCardBack/ButtonClose", 1f);
        Assert.Equal("1030001", GameTheme.instance.GetAppliedID(ThemeConfigType.CardBack));
        // Applying a card back after a lone backdrop keeps the common theme in use.
        Assert.True(GameTheme.instance.IsUseCommonTheme());
        // The picker still shows the default theme selected; a tap on it must bring it back.
        EventSystem.current.Click(main.button.gameObject);
        Play.Wait(0.25f);
        // Tapping the still-selected main theme must reapply its backdrop 1000000 and end the
        // common theme.
        Assert.Equal("1000000", GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop));
        Assert.False(GameTheme.instance.IsUseCommonTheme());
    }
}
