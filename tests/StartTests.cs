/*
 * Checks startup: the splash hands over to the game scene within 2.5 s of boot, the first deal
 * shows 52 cards and a zero score, and host lines typed through Program.Run reach the game, except
 * billing answers, which grant no coins.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLoadsTheGameSceneAfterTwoSeconds()
    {
        Play.Boot(1f);
        Assert.NotNull(Play.Find("SplashScreen"));
        Assert.Null(Play.Find("Game"));
        Play.Wait(1.5f);
        Assert.Null(Play.Find("SplashScreen"));
        Assert.NotNull(Play.Find("Game"));
    }

    [Fact]
    public void GameSceneStartsWithTheFirstDealAndAVersionAnswer()
    {
        Play.Boot();
        string screen = Play.Look();
        Assert.Contains("TextScore \"SCORE: 0\"", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("game_count"));
        // Counts " card:" entries in the screen dump, one per card of a full deck.
        Assert.Equal(52, System.Text.RegularExpressions.Regex.Matches(screen, " card:").Count);
        Assert.True(Play.WaitFor(() => Play.Find("DialogCanvas/DialogNoUpdate") != null));
    }

    /// Purchases are answered by the billing stand-in alone: a typed host line pays for nothing.
    [Fact]
    public void TheStartsHostLineRefusesBillingAnswersAndPassesTheRest()
    {
        Play.Boot();
        Program.Run("host 4005 3 1");
        Program.Run("host 4016 3 1");
        Assert.Equal(0, PlayerPrefs.GetInt(Prefs.COIN));
        Assert.Null(Play.Find("DialogCanvas/DialogGotCoins"));
        // A message that is not a billing answer passes through and opens its dialog.
        Program.Run("host 4015 120 2500 3");
        Assert.NotNull(Play.Find("DialogCanvas/DialogTokenCoinPrompt"));
    }
}
