using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void J1SplashLoadsTheGameSceneAfterTwoSeconds()
    {
        Play.Boot(1f);
        Assert.NotNull(Play.Find("SplashScreen"));
        Assert.Null(Play.Find("Game"));
        Play.Wait(1.5f);
        Assert.Null(Play.Find("SplashScreen"));
        Assert.NotNull(Play.Find("Game"));
    }

    [Fact]
    public void J2GameSceneStartsWithTheFirstDealAndAVersionAnswer()
    {
        Play.Boot();
        string screen = Play.Look();
        Assert.Contains("TextScore \"SCORE: 0\"", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("game_count"));
        Assert.Equal(52, System.Text.RegularExpressions.Regex.Matches(screen, " card:").Count);
        Assert.True(Play.WaitFor(() => Play.Find("DialogCanvas/DialogNoUpdate") != null));
    }
}
