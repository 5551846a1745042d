/*
 * Checks service rules of the running game: config caching, activity bundle download and retry,
 * precheck functions, purchase states, how often the resume interstitial shows, and when the
 * banner is hidden. Every test boots the game, then feeds it host messages, files in the data
 * folder or injected events. Results are read from the console log, saved values or the menu bar's
 * layout.
 */
using System;
using System.IO;
using System.Net.Http;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ServiceRuleTests
{
    static float MenuBarY()
    {
        // The menu bar's bottom offset shows the banner's state: it sits 150 units lower while the
        // banner is hidden.
        return Play.Find("Canvas/MenuBarBottom").GetComponent<RectTransform>().offsetMin.y;
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(7, false)]
    public void RemoteConfigComesFromACacheYoungerThanSixHoursElseOnline(int hoursOld, bool fromCache)
    {
        Play.Boot(2.5f);
        string cache = RemoteConfigHelper.GetFilesPersistentPath("version", "version");
        Directory.CreateDirectory(Path.GetDirectoryName(cache));
        File.WriteAllText(cache, "cached");
        // The cache file is back-dated by hoursOld: 1 hour is under the six-hour limit and is read
        // from cache, while 7 hours is fetched from the host's version.json.
        File.SetLastWriteTime(cache, DateTime.Now.AddHours(-hoursOld));
        string content = null;
        // The handler keeps its current value for other config names, so only the version answer
        // ends the wait.
        RemoteConfigHelper.Instance.configLoadedEvent += (name, text) => content = name == "version" ? text : content;
        RemoteConfigHelper.Instance.GetConfigOnlineOrFromCacheAsync("version");
        Assert.True(Play.WaitFor(() => content != null));
        Assert.Equal(fromCache ? "cached" : AndroidHost.Host.Get("version.json"), content);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ActivityBundleIsDownloadedOnlyWhenItsMd5DiffersFromTheConfig(bool goodCopy)
    {
        byte[] bundle = new HttpClient().GetByteArrayAsync(AndroidHost.Host.Server + "activity/activity.bundle").GetAwaiter().GetResult();
        if (!goodCopy)
        {
            // Flipping every bit of the middle byte changes the file's MD5, so the copy no longer
            // matches the config.
            bundle[bundle.Length / 2] ^= 0xFF;
        }
        using (var log = new ConsoleLog())
        {
            // Splash only: the game scene's config check finds the copy already there.
            Play.Boot(1f);
            string path = Path.Combine(Play.data, RemoteConfigHelper.DIR_NAME, "activity", "activity.bundle");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bundle);
            Play.Wait(1.5f);
            Assert.True(Play.WaitFor(() => Activity.isReady));
            Assert.Equal(goodCopy, !log.Text.Contains("start Download file:"));
            // Whether the copy was kept or downloaded again, the file's MD5 ends up equal to the
            // one in the config.
            Assert.Equal(JSON.Parse(AndroidHost.Host.Get("activity.json"))["asset_bundle"]["md5"], RemoteConfigHelper.GetFileMD5(path));
        }
    }

    [Fact]
    public void AnActivityBundleThatKeepsFailingIsTriedThreeTimesMoreThenLeft()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot();
            Assert.True(Play.WaitFor(() => Activity.isReady));
            string dead = AndroidHost.Host.Server + "activity/missing.bundle";
            JSONNode config = JSON.Parse(AndroidHost.Host.Get("activity.json"));
            config["asset_bundle"]["url"] = dead;
            config["asset_bundle"]["md5"] = "0";
            // The config is sent with a url that cannot be fetched and an MD5 that cannot match,
            // so every attempt fails.
            EngineLoop.UnitySendMessage("RemoteConfigHelper", "OnConfigRetrieveSuccess", "activity," + config.ToString());
            Play.Wait(3f);
            // Four starts mean the first try plus three retries within 3 seconds.
            Assert.Equal(4, log.Count("start Download file:" + dead));
        }
    }

    [Theory]
    [InlineData("AlwaysTrue", "{}", true)]
    [InlineData("NotAlwaysTrue", "{}", false)]
    [InlineData("NotNotAlwaysTrue", "{}", true)]
    [InlineData("NoSuchCheck", "{}", false)]
    [InlineData("SkuNotBought", "{\"skuids\":[\"a.pack\"]}", false)]
    [InlineData("SkuNotBought", "{\"skuids\":[\"c.pack\"]}", true)]
    [InlineData("NotSkuNotBought", "{\"skuids\":[\"c.pack\",\"a.pack\"]}", true)]
    [InlineData("ItemsNotBought", "{\"items\":[{\"category\":\"theme\",\"id\":1030001},{\"category\":\"theme\",\"id\":1010001}]}", false)]
    [InlineData("ItemsNotBought", "{\"items\":[{\"category\":\"coin\",\"id\":1010001},{\"category\":\"theme\",\"id\":1030001}]}", true)]
    [InlineData("ItemsNotBought", "{\"items\":[]}", true)]
    public void PrecheckFunctionsAndTheirNotForms(string function, string parameters, bool expected)
    {
        // Booting with no game time is enough to set the bought skus and the owned item that the
        // cases check against.
        Play.Boot(0f);
        Prefs.Instance.SetString("bought_skuids", "b.pack,a.pack");
        OwnedItems.GetInstance().SetOwnedCount(1010001, 1);
        JSONNode precheck = JSON.Parse("{\"function\":\"" + function + "\",\"params\":" + parameters + "}");
        // A Not prefix inverts the check, an unknown name gives false, SkuNotBought fails if any
        // listed sku is bought, and for ItemsNotBought the owned id counts only under the theme
        // category.
        Assert.Equal(expected, Prechecker.RunCheck(precheck));
    }

    [Fact]
    public void PurchaseStatesFollowTheHostAnswers()
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(2.5f);
            // A fresh run has queried ad removal and found it not purchased.
            Assert.True(IapManager.IsQueriedNotPurchased(IapManager.SKU_ID_REMOVE_AD));
            int updates = 0;
            IapManager.AddPurchaseUpdateListener((id, purchased) => updates++);
            string paidFor = null;
            IapManager.AddHandle("x.pack", sku => paidFor = sku);

            // A coin pack is one-off: reported, then buyable again. Ad removal stays owned, reported once.
            AndroidHost.Host.Send(4005, IapManager.SKU_ID_COINS_2500, 1, string.Empty);
            AndroidHost.Host.Send(4005, IapManager.SKU_ID_REMOVE_AD, 1, string.Empty);
            AndroidHost.Host.Send(4005, IapManager.SKU_ID_REMOVE_AD, 1, string.Empty);
            // A string sku: its handler runs for a paid answer only.
            AndroidHost.Host.Send(4005, -1, 0, "x.pack");
            Play.Wait(0.1f);
            Assert.Null(paidFor);
            AndroidHost.Host.Send(4005, -1, 1, "x.pack");
            Play.Wait(0.1f);
            Assert.Equal("x.pack", paidFor);
            // Two updates come from five answers: the repeated ad-removal answer and the
            // string-sku answers add none, and the handler runs only for the paid string answer.
            Assert.Equal(2, updates);
            Assert.True(IapManager.IsQueriedNotPurchased(IapManager.SKU_ID_COINS_2500));
            Assert.True(IapManager.IsPurchased(IapManager.SKU_ID_REMOVE_AD));

            // Owned items are not asked for again; an owned ad-free bundle buys the plain 27000 pack.
            AndroidHost.Host.Send(4005, IapManager.SKU_ID_COINS_27000_AND_REMOVE_AD, 1, string.Empty);
            Play.Wait(0.1f);
            const string Answer = "Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY";
            int answers = log.Count(Answer);
            int plainPack = log.Count(Answer + " -> skuId = 6 ");
            IapManager.Purchase(IapManager.SKU_ID_REMOVE_AD);
            IapManager.Purchase(IapManager.SKU_ID_COINS_27000_AND_REMOVE_AD);
            Play.Wait(0.1f);
            // Buying owned ad removal sends nothing, and the owned ad-free bundle leads to exactly
            // one answer, on the plain pack's sku 6.
            Assert.Equal(answers + 1, log.Count(Answer));
            Assert.Equal(plainPack + 1, log.Count(Answer + " -> skuId = 6 "));
        }
    }

    [Theory]
    [InlineData(59.5f, 1)]
    [InlineData(60.5f, 2)]
    public void ResumeInterstitialShowsAtMostOncePerMinute(float secondsBetween, int shown)
    {
        using (var log = new ConsoleLog())
        {
            Play.Boot(3f);
            AndroidHost.Host.Send(4319, 0, 0, string.Empty);
            Play.Wait(secondsBetween);
            AndroidHost.Host.Send(4319, 0, 0, string.Empty);
            Play.Wait(0.1f);
            // Two resume messages 59.5 seconds apart show the ad once, while 60.5 seconds apart
            // show it twice.
            Assert.Equal(shown, log.Count("VM shown === 5766"));
        }
    }

    [Fact]
    public void BannerStaysHiddenWhileAnyDialogIsUpOrAWinIsShowing()
    {
        Play.Boot(5f);
        float up = MenuBarY();
        BannerManager banner = BannerManager.GetInstance();
        banner.InjectEvent(BannerManager.SourceEvent.DialogShown);
        // Two dialogs are shown and one is hidden, so one stays up and the banner remains hidden
        // until the second hide.
        banner.InjectEvent(BannerManager.SourceEvent.DialogShown);
        banner.InjectEvent(BannerManager.SourceEvent.DialogHide);
        Play.Wait(0.1f);
        Assert.Equal(up - 150, MenuBarY());
        banner.InjectEvent(BannerManager.SourceEvent.DialogHide);
        Play.Wait(0.1f);
        Assert.Equal(up, MenuBarY());

        banner.InjectEvent(BannerManager.SourceEvent.GameWinBegin);
        banner.InjectEvent(BannerManager.SourceEvent.DialogShown);
        // Once a win begins, the banner stays hidden even with no dialog up, until the win ends.
        banner.InjectEvent(BannerManager.SourceEvent.DialogHide);
        Play.Wait(0.1f);
        Assert.Equal(up - 150, MenuBarY());
        banner.InjectEvent(BannerManager.SourceEvent.GameWinEnd);
        Play.Wait(0.1f);
        Assert.Equal(up, MenuBarY());
    }
}
