/*
 * End-to-end tests that boot the game through Play, drive it by clicking named scene paths and
 * waiting simulated seconds, then check the scene tree, saved Prefs values and the exact lines
 * printed to the console. ConsoleLog sends Console output to a synchronized buffer for the length
 * of a using block, so tests can count log lines from the game and the host. Dispose puts the
 * earlier writer back, so each test that reads the log keeps it in a using. Spawn builds objects
 * from prefab JSON. MenuBarY reads the bottom bar's offset, which the ad test uses to tell whether
 * banner space is reserved.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// What the game and the host print while a test runs (Console.SetOut, restored on Dispose).
public sealed class ConsoleLog : IDisposable
{
    /// <summary>
    /// Captured at construction so Dispose can restore whatever writer was active before, even one
    /// set by another ConsoleLog.
    /// </summary>
    readonly TextWriter mOld = Console.Out;
    readonly StringWriter mText = new StringWriter();
    /// <summary>
    /// StringWriter has no locking of its own, so writes from worker threads and the read in Text
    /// both go through this synchronized wrapper.
    /// </summary>
    readonly TextWriter mSync;

    public ConsoleLog()
    {
        // Worker threads log too (config checks, downloads).
        mSync = TextWriter.Synchronized(mText);
        // From here until Dispose, every Console write in the process lands in mText, including
        // output from code running at the same time.
        Console.SetOut(mSync);
    }

    public string Text
    {
        // Locks the synchronized writer itself, which its writes also lock on, so a snapshot never
        // catches a line halfway through being written.
        get { lock (mSync) { return mText.ToString(); } }
    }

    /// Lines that start with line.
    public int Count(string line)
    {
        // The ^ anchor in Multiline mode counts only matches at a line start, and Regex.Escape
        // keeps brackets, dots and '=' literal. A prefix is enough: "[native-ad] 5726 rect"
        // matches each full rect line.
        return Regex.Matches(Text, "^" + Regex.Escape(line), RegexOptions.Multiline).Count;
    }

    public void Dispose()
    {
        // Without this, later tests would keep writing into this instance's buffer.
        Console.SetOut(mOld);
    }
}

public class ServiceTests
{
    /// <summary>
    /// Path prefix of the game menu's main frame; button names are appended to it.
    /// </summary>
    const string Menu = "DialogCanvas/DialogGameMenu/Frame/MainFrame/";
    /// <summary>
    /// Product id of the activity's buy button; the stat lines below carry it as the tab value.
    /// </summary>
    const string Sku = "com.solitaire.holiday_pack";

    static float MenuBarY()
    {
        // This offset is 150 lower while the banner is hidden, as the ad test asserts against the
        // value read at boot.
        return Play.Find("Canvas/MenuBarBottom").GetComponent<RectTransform>().offsetMin.y;
    }

    /// An object made from a prefab description, as the game's prefabs are, placed under parent.
    static GameObject Spawn(string prefabJson, string parent = "Canvas")
    {
        // Builds a GameObject asset named Test from the UTF-8 JSON, then Instantiate places a copy
        // under the object found at parent.
        var prefab = (GameObject)Resources.CreateAsset(typeof(GameObject), "Test", Encoding.UTF8.GetBytes(prefabJson));
        return UnityEngine.Object.Instantiate(prefab, Play.Find(parent).transform);
    }

    /// <summary>
    /// Boots, waits for the activity config, then reads activity.json from the host to check that
    /// its bundle was downloaded and saved with the configured MD5. The summary dialog must show a
    /// days/hours countdown, and the game menu must show the activity promotion in place of the
    /// regular one. A buy tap with no payment answer logs one failed pay stat and leaves coins,
    /// bought_skuids and the button unchanged.
    /// </summary>
    [Fact]
    public void ActivityConfigBringsItsBundleSummaryPromotionAndAnUnpaidBuyGrantsNothing()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            Assert.True(Play.WaitFor(() => Activity.isReady));
            JSONNode bundle = JSON.Parse(AndroidHost.Host.Get("activity.json"))["asset_bundle"];
            Assert.Contains("start Download file:" + bundle["url"], log.Text);
            // Comparing the saved file's MD5 shows the whole bundle was written, not only that a
            // download started.
            Assert.Equal((string)bundle["md5"], RemoteConfigHelper.GetFileMD5(RemoteConfigHelper.GetFilesPersistentPath("activity", "activity.bundle")));
            Assert.True(Play.WaitFor(() => Play.Find("DialogCanvas/ActivitySummary") != null, 1f));
            // Gives the countdown one update after the dialog appears before its text is read.
            Play.Wait(0.1f);
            Assert.Matches("TextCountDown \"Remaining: \\d+ days \\d+ hours\"", Play.Look("DialogCanvas/ActivitySummary"));

            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Assert.NotNull(Play.Find("DialogCanvas/DialogGameMenu/Frame/ActivityMenuPromotion(Clone)"));
            Assert.Null(Play.Find("DialogCanvas/DialogGameMenu/Frame/Promotion"));
            Play.Click("DialogCanvas/DialogGameMenu/ButtonClose");

            int coins = Prefs.Instance.GetInt(Prefs.COIN);
            Play.Click("DialogCanvas/ActivitySummary/ButtonBuy", 0.5f);
            // Exactly one line with success=False: the tap made one buy attempt, and it did not
            // succeed.
            Assert.Equal(1, log.Count("[stat] 101 solitaire_pay_buy object= entrance=1 tab=" + Sku + " success=False"));
            Assert.Equal(coins, Prefs.Instance.GetInt(Prefs.COIN));
            Assert.Equal(string.Empty, Prefs.Instance.GetString("bought_skuids"));
            Assert.Contains("ButtonBuy [button]", Play.Look("DialogCanvas/ActivitySummary"));
        }
    }

    /// <summary>
    /// Runs the ad rules in order on one booted game, so each step depends on the state the earlier
    /// ones leave: the boot banner, the menu's native ad, interstitial timing across replays, a
    /// host message that shows another ad, the banner hiding behind a dialog, the video that gives
    /// a magic stick, and ad removal.
    /// </summary>
    [Fact]
    public void AdsShowAtMostEvery30SecondsFollowDialogsGiveAVideoStickAndStopOnceRemoved()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            Assert.Equal(1, log.Count("VM shown === 5748"));
            // Offset with the banner shown; later checks compare against it.
            float bannerUp = MenuBarY();

            // The menu's native ad covers its header (pixels from the top left); interstitial on new
            // game, not again on a replay within 30 s, again after.
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            // The exact rect line pins the native ad's position, so a change to the menu header
            // layout changes these numbers.
            Assert.Equal(1, log.Count("[native-ad] 5726 rect left=90 right=990 top=155 bottom=476"));
            Play.Click(Menu + "ButtonNew", 3f);
            Assert.Equal(1, log.Count("[native-ad] 5726 destroyed"));
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonReplay", 3f);
            Assert.Equal(1, log.Count("VM shown === 5750"));
            // 3 s after the new game, 3 s for the first replay and this 25 s wait put the next
            // replay past 30 s, so the count goes from 1 to 2.
            Play.Wait(25f);
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonReplay", 3f);
            Assert.Equal(2, log.Count("VM shown === 5750"));
            // A message pushed from the host side; 0.1 s later exactly one ad with a different id
            // must have been shown.
            AndroidHost.Host.Send(4319, 0, 0, string.Empty);
            Play.Wait(0.1f);
            Assert.Equal(1, log.Count("VM shown === 5766"));

            // The banner goes while a store-like dialog is up and comes back after.
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonDailyChallenge");
            // The banner hides, so the bar's bottom offset sits 150 below its value at boot.
            Assert.Equal(bannerUp - 150, MenuBarY());
            Play.Click("DialogCanvas/DialogDailyChallenge/ButtonClose", 1f);
            Assert.Equal(bannerUp, MenuBarY());

            // With no stick left, the stick dialog plays a video that gives one (used at once).
            Play.Click("Canvas/ButtonMagicStick");
            Play.Click("DialogCanvas/DialogUseMagic/ButtonOK", 2f);
            Play.Click("Canvas/ButtonMagicStick");
            // Two OK taps give two uses but only one video start, so one use spent a stick already
            // held and the other used the stick the video gave.
            Play.Click("DialogCanvas/DialogUseMagic/ButtonOK", 2f);
            Assert.Equal(1, log.Count("[stat] 103 solitaire_video_start object= tab=1 entrance=1"));
            Assert.Equal(2, log.Count("[stat] 101 solitaire_magic_use"));
            // The dialog closes by itself after the last use.
            Assert.Null(Play.Find("DialogCanvas/DialogUseMagic"));

            // Remove ads: billing answers unpaid and nothing changes; then the store answers "paid"
            // (sent by code): the banner goes and no ad shows after.
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonRemoveAds");
            Play.Click("DialogCanvas/DialogGameMenu/ButtonClose");
            // The remove-ads tap got no paid answer, so the banner space is still reserved.
            Assert.Equal(bannerUp, MenuBarY());
            // Sends the store's answer for the remove-ads product. The 31 s wait leaves time to
            // handle it and lets the 30 s interstitial interval pass, so the next new game would
            // show an interstitial if removal had failed.
            AndroidHost.Host.Send(4005, IapManager.SKU_ID_REMOVE_AD, 1, string.Empty);
            Play.Wait(31f);
            Assert.Equal(bannerUp - 150, MenuBarY());
            // Counts taken now are the baseline; after removal, neither banner nor native-ad lines
            // may grow.
            int banners = log.Count("VM shown === 5748");
            int nativeAds = log.Count("[native-ad] 5726 rect");
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Assert.Null(Play.Find(Menu + "ButtonRemoveAds"));
            Assert.Equal(nativeAds, log.Count("[native-ad] 5726 rect"));
            Play.Click(Menu + "ButtonNew", 3f);
            // Still 2 after a new game past the 30 s interval, so the interstitial is gone too.
            Assert.Equal(2, log.Count("VM shown === 5750"));
            Assert.Equal(banners, log.Count("VM shown === 5748"));
        }
    }

    /// <summary>
    /// Checks that stat and tracking lines reach the console in their exact format: the open stat
    /// at boot, a hint's stat and item-use line, a video-ready answer from the host, and the
    /// activity gift stats when the dialog shows and when its buy button is tapped.
    /// </summary>
    [Fact]
    public void StatisticsAndTrackingLinesReachTheHost()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(5f);
            Assert.Equal(1, log.Count("[stat] 101 solitaire_game_open object= entrance=5 tab=1 success=True"));
            Play.Click("Canvas/MenuBarBottom/ButtonHint");
            Assert.Equal(1, log.Count("[stat] 101 solitaire_hint object= entrance= tab=1 success=True"));
            Assert.Equal(1, log.Count("[uac] solitaire_items_use count=3"));
            // The last argument shows up as object=video in the stat line checked below.
            AndroidHost.Host.Send(4313, 1, 0, "video");
            Play.Wait(0.1f);
            Assert.Equal(1, log.Count("[stat] 103 solitaire_video_ready object=video tab=1"));

            // Upload101On on the activity's buy button: once when shown, once per tap.
            Assert.True(Play.WaitFor(() => Play.Find("DialogCanvas/ActivitySummary") != null));
            Play.Wait(0.1f);
            Assert.Equal(1, log.Count("[stat] 101 solitaire_eventgift_show object= entrance=2 tab=" + Sku));
            Play.Click("DialogCanvas/ActivitySummary/ButtonBuy");
            Assert.Equal(1, log.Count("[stat] 101 solitaire_pay_click object= entrance=2 tab=" + Sku));
        }
    }

    /// <summary>
    /// Detects sounds through the AudioSource clips on the SoundManager object: with the effects
    /// setting off, no source may hold the draw clip after a hint, and with it back on, one must.
    /// </summary>
    [Fact]
    public void SoundEffectsPlayOnlyWhileTheSettingIsOn()
    {
        Play.Boot(5f);
        SoundManager sound = Play.Find("SoundManager").GetComponent<SoundManager>();
        // True when any AudioSource on the manager has a clip with exactly this name; the names
        // contain '&' and must match in full.
        Func<string, bool> playing = clip => Array.Exists(sound.gameObject.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == clip);

        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        Assert.True(playing("btn_game&btn_settings"));
        Play.Click(Menu + "ButtonSettings");
        Play.Click("DialogCanvas/DialogSettings/ToggleSoundEffect");
        Play.Click("DialogCanvas/DialogSettings/ButtonClose");
        // The toggle's new value is saved under sound_effect as soon as the dialog closes, before
        // any sound plays.
        Assert.False(Prefs.Instance.GetBool("sound_effect"));
        Play.Click("Canvas/MenuBarBottom/ButtonHint", 1f);
        Assert.False(playing("concat&draw"));

        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        Play.Click(Menu + "ButtonSettings");
        // Tapping the same toggle again turns the setting back on.
        Play.Click("DialogCanvas/DialogSettings/ToggleSoundEffect");
        Play.Click("DialogCanvas/DialogSettings/ButtonClose");
        Play.Click("Canvas/MenuBarBottom/ButtonHint", 1f);
        Assert.True(playing("concat&draw"));
    }

    /// <summary>
    /// Follows the backdrop red dot from unlock to clear. A forced first win sets
    /// UNSEEN_NEW_BACKDROP_COUNT to 1 and puts a dot on the theme button. The theme dialog shows
    /// the dot only on the backdrop tab, and opening that tab sets the count to 0 and removes both
    /// dots.
    /// </summary>
    [Fact]
    public void RedDotsShowTheUnlockedBackdropUntilItsStoreIsOpened()
    {
        Play.Boot(5f);
        Assert.Null(Play.Find("Canvas/MenuBarBottom/ButtonTheme/RedDot"));
        // A first win unlocks a backdrop (gold finger: four taps, then "one key win").
        for (int i = 0; i < 4; i++)
        {
            Play.Click("Canvas/StatusBar/ButtonGoldFinger");
        }
        Play.Click("DialogCanvas/DialogGoldFinger/ButtonOneKeyWin", 31f);
        Play.Click("Canvas/ButtonSkipCelebrate", 3f);
        Play.Click("DialogCanvas/DialogGameResult/panelResult/ButtonGetReward", 1f);
        Play.Click("DialogCanvas/DialogGameResult/panelReward/ButtonNewGame", 3f);
        Assert.Equal(1, Prefs.Instance.GetInt(Prefs.UNSEEN_NEW_BACKDROP_COUNT));
        Assert.NotNull(Play.Find("Canvas/MenuBarBottom/ButtonTheme/RedDot"));

        Play.Click("Canvas/MenuBarBottom/ButtonTheme");
        Assert.NotNull(Play.Find("DialogCanvas/DialogPickTheme/ButtonBackdrop/RedDot"));
        Assert.Null(Play.Find("DialogCanvas/DialogPickTheme/ButtonCardFace/RedDot"));
        Play.Click("DialogCanvas/DialogPickTheme/ButtonBackdrop");
        Assert.Equal(0, Prefs.Instance.GetInt(Prefs.UNSEEN_NEW_BACKDROP_COUNT));
        Assert.Null(Play.Find("DialogCanvas/DialogPickTheme/ButtonBackdrop/RedDot"));
        Assert.Null(Play.Find("Canvas/MenuBarBottom/ButtonTheme/RedDot"));
    }

    /// <summary>
    /// Each mode is checked 1.8 s into a 1 s walk. Once stops at the end, x = 3. Loop has restarted
    /// and is 0.8 of the way, x = 2.4. PingPong is on its way back at 1 - 0.8 = 0.2, x = 0.6.
    /// </summary>
    [Theory]
    [InlineData(SplineWalkerMode.Once, 3f)]
    [InlineData(SplineWalkerMode.Loop, 2.4f)]
    [InlineData(SplineWalkerMode.PingPong, 0.6f)]
    public void SplineWalkerGoesOnceLoopsOrPingPongsAlongTheGameSpline(SplineWalkerMode mode, float x)
    {
        Play.Boot(0f);
        BezierSpline spline = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/BezierSpline")).GetComponent<BezierSpline>();
        spline.transform.position = new Vector3(5, 5, 0);
        for (int i = 0; i < 4; i++)
        {
            spline.SetControlPoint(i, new Vector3(i, 1, 0));
        }
        SplineWalker walker = new GameObject("Walker").AddComponent<SplineWalker>();
        walker.spline = spline;
        walker.duration = 1f;
        walker.mode = mode;
        // The points lie evenly on a line, so x is 3 times the progress; 1.8 s of 1 s walks.
        Play.Wait(1.8f);
        // The 0.15 tolerance absorbs frame steps around 1.8 s.
        Assert.Equal(x, walker.transform.position.x, 0.15f);
        Assert.Equal(1f, walker.transform.position.y, 0.001f);
    }

    /// <summary>
    /// Checks several small components in one booted game, using new objects or existing scene
    /// parts: spline decoration spacing, a default curve, theme font settings, gradient colouring,
    /// countdown text, the progress head position, the grey material swap and the log line from
    /// parsing the sample store answer.
    /// </summary>
    [Fact]
    public void ComponentsDecorateColourCountDownFollowFillGreyOutAndParse()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(3f);

            // SplineDecorator: 2 x 2 copies at even steps, both ends included on an open spline.
            GameObject decorated = Spawn("{\"components\":[{\"BezierSpline\":{\"points\":[[0,0,0],[1,0,0],[2,0,0],[3,0,0]]}},"
                + "{\"SplineDecorator\":{\"spline\":\"\",\"frequency\":2,\"items\":[\"A\",\"B\"]}}],\"children\":[{\"name\":\"A\"},{\"name\":\"B\"}]}", "GameView");
            var xs = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // Children 0 and 1 are the A and B templates, so the four copies start at index 2.
                // Four copies at steps of 1/3 along a 3-unit line give x 0, 1, 2 and 3. Rounding
                // to 3 places absorbs float error.
                xs[i] = (float)Math.Round(decorated.transform.GetChild(i + 2).position.x, 3);
            }
            Assert.Equal(new float[] { 0, 1, 2, 3 }, xs);

            // BezierCurve: the default straight curve, in world space.
            BezierCurve curve = new GameObject("Curve").AddComponent<BezierCurve>();
            curve.transform.position = new Vector3(0, 5, 0);
            curve.Reset();
            // The object's position is included, so y is 5; the direction is normalized, length 1
            // along x.
            Assert.Equal(new Vector3(2.5f, 5, 0), curve.GetPoint(0.5f));
            Assert.Equal(new Vector3(1, 0, 0), curve.GetDirection(0.5f));

            // ThemeFont: the status bar style from the main theme's Font/config.json, with its gradient and shadow.
            Text label = Play.Find("Canvas/StatusBar/TextScore").GetComponent<Text>();
            Assert.Equal(36, label.fontSize);
            Assert.Equal("theme_font", label.font.name);
            Gradient gradient = label.GetComponent<Gradient>();
            Assert.True(gradient.enabled);
            // This test overwrites the bottom colour below, so the theme value must be checked
            // first.
            Assert.Equal(new Color32(0xE0, 0xE0, 0xE0, 0xFF), gradient.bottomColor);
            Assert.Equal(new Vector2(1, -1), label.GetComponent<Shadow>().effectDistance);
            Assert.Equal(28, Play.Find("Canvas/MenuBarBottom/ButtonGame/Text").GetComponent<Text>().fontSize);

            // Gradient: each vertex coloured by its height between bottom and top.
            var vh = new VertexHelper();
            // The heights 0, 100 and 25 span the range: the lowest gets the bottom colour, the
            // highest the top, and 25 sits a quarter of the way up.
            vh.AddUIVertexTriangleStream(new System.Collections.Generic.List<UIVertex>
            {
                new UIVertex { position = new Vector3(0, 0, 0) },
                new UIVertex { position = new Vector3(0, 100, 0) },
                new UIVertex { position = new Vector3(0, 25, 0) }
            });
            gradient.topColor = new Color32(200, 0, 0, 255);
            gradient.bottomColor = new Color32(0, 0, 200, 255);
            gradient.ModifyMesh(vh);
            var verts = new System.Collections.Generic.List<UIVertex>();
            vh.GetUIVertexStream(verts);
            Assert.Equal(new Color32(0, 0, 200, 255), verts[0].color);
            Assert.Equal(new Color32(200, 0, 0, 255), verts[1].color);
            // A quarter of the way up: red 200 * 0.25 = 50, blue 200 * 0.75 = 150.
            Assert.Equal(new Color32(50, 0, 150, 255), verts[2].color);

            // TextCountDownControl: whole days and hours left; nothing left once past.
            string soon = DateTime.Now.AddDays(1).AddHours(3).AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss");
            Text left = Spawn("{\"components\":[{\"UnityEngine.UI.Text\":{}},{\"TextCountDownControl\":{\"text\":\"\",\"endDateString\":\"" + soon + "\"}}]}").GetComponent<Text>();
            Text past = Spawn("{\"components\":[{\"UnityEngine.UI.Text\":{}},{\"TextCountDownControl\":{\"text\":\"\",\"endDateString\":\"2020-01-01\"}}]}").GetComponent<Text>();
            Play.Wait(0.1f);
            Assert.Equal("Remaining: 1 days 3 hours", left.text);
            // A date already past shows zeros, not a negative count.
            Assert.Equal("Remaining: 0 days 0 hours", past.text);

            // ProgressBar: the daily challenge head sits at the end of the fill.
            Play.Click("Canvas/MenuBarBottom/ButtonGame");
            Play.Click(Menu + "ButtonDailyChallenge", 1f);
            Image bar = Play.Find("DialogCanvas/DialogDailyChallenge/Progress/Bar").GetComponent<Image>();
            // The head follows the fill within a frame; 150 is its expected x at 0.75 fill.
            bar.fillAmount = 0.75f;
            Play.Wait(0.1f);
            Assert.Equal(150f, Play.Find("DialogCanvas/DialogDailyChallenge/Progress/ProgressHead").transform.localPosition.x, 0.01f);

            // ButtonGreyOnDisable: grey material while disabled, its own material back after.
            GameObject button = Spawn("{\"rect\":{},\"components\":[{\"UnityEngine.UI.Image\":{}},{\"ButtonGreyOnDisable\":{}}]}");
            Material own = new Material();
            button.GetComponent<Image>().material = own;
            Play.Wait(0.1f);
            ButtonGreyOnDisable grey = button.GetComponent<ButtonGreyOnDisable>();
            grey.interactable = false;
            Assert.Equal("GreyScaleMat", button.GetComponent<Image>().material.name);
            grey.interactable = true;
            // The same reference, not an equal copy: the component restores the material it found.
            Assert.Same(own, button.GetComponent<Image>().material);

            // AssetBundleTest parses the sample store answer: three items in the full list.
            new GameObject("AssetBundleTest").AddComponent<AssetBundleTest>();
            Play.Wait(0.1f);
            // The component logs the size of the parsed full list; 3 matches the sample answer.
            Assert.Equal(1, log.Count("result all list size = 3"));
        }
    }
}
