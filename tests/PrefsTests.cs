/*
 * Tests Prefs on its own without booting the game. Each test resets the engine loop onto a new
 * temporary data folder and creates Prefs through its non-public constructor. They check that
 * defaults are seeded only for missing keys, which writes change listeners hear, and that values
 * survive a PlayerPrefs reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PrefsTests
{
    static Prefs FreshPrefs()
    {
        EngineLoop.Reset();
        EngineLoop.Init(AppContext.BaseDirectory, Path.Combine(Path.GetTempPath(), "solitaire-tests", Guid.NewGuid().ToString("N")));
        // The constructor is not public, so Activator is given nonPublic true.
        return (Prefs)Activator.CreateInstance(typeof(Prefs), true);
    }

    [Fact]
    public void DefaultsAreSeededOnlyForMissingKeys()
    {
        Prefs prefs = FreshPrefs();
        Assert.Equal(1, prefs.GetInt(Prefs.DRAW_MODE));
        Assert.True(prefs.GetBool(Prefs.SOUND_EFFECT));
        Assert.Equal(ScoringMethod.STANDARD, prefs.GetScoringMethod());
        Assert.Equal("{\"array\":[]}", prefs.GetString(Prefs.DAILY_CHALLENGE_RECORD));
        prefs.SetInt(Prefs.DRAW_MODE, 3);
        // A second instance reads 3, which shows that seeding left the stored value alone.
        Prefs again = (Prefs)Activator.CreateInstance(typeof(Prefs), true);
        Assert.Equal(3, again.GetInt(Prefs.DRAW_MODE));
    }

    [Fact]
    public void ListenersHearSettersButNotJsonWrites()
    {
        Prefs prefs = FreshPrefs();
        List<string> heard = new List<string>();
        Action<string> listener = key => heard.Add(key + "=" + prefs.GetBool(key));
        prefs.AddOnValueChangeListener(Prefs.VEGAS, listener);
        prefs.SetBool(Prefs.VEGAS, true);
        // The listener is registered only for VEGAS, so this write is not heard even though it
        // changes the scoring method.
        prefs.SetBool(Prefs.VEGAS_CUMULATIVE, true);
        Assert.Equal(ScoringMethod.VEGAS_CUMULATIVE, prefs.GetScoringMethod());
        prefs.SetJson(Prefs.VEGAS, new SimpleJSON.JSONClass());
        prefs.RemoveOnValueChangeListener(Prefs.VEGAS, listener);
        prefs.SetBool(Prefs.VEGAS, false);
        // Neither the SetJson write nor the setter after removal reaches the listener.
        Assert.Equal(new[] { "vegas=True" }, heard);
    }

    [Fact]
    public void ValuesSurviveAReloadOfPlayerPrefs()
    {
        Prefs prefs = FreshPrefs();
        prefs.SetInt(Prefs.COIN, 250);
        prefs.SetString(Prefs.START_GAME_TIME_LAST, "2026-12-18");
        // The values are saved before the reload, which is why they are still there after it.
        prefs.Save();
        PlayerPrefs.Reload();
        Assert.Equal(250, prefs.GetInt(Prefs.COIN));
        Assert.Equal("2026-12-18", prefs.GetString(Prefs.START_GAME_TIME_LAST));
    }
}
