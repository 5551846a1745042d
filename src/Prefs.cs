/*
 * Wraps Unity PlayerPrefs as a lazily created singleton holding the game's settings, counters and
 * JSON-encoded records under the key constants below. Construction runs Init, which writes a
 * default for each key not yet stored and creates the listener table last. SetInt, SetBool and
 * SetString write through and then call every listener registered for that key; SetJson and Init's
 * default writes do not notify. No setter flushes to disk, so callers call Save after changes that
 * must persist.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class Prefs {
    /// <summary>
    /// Store version counters, one per theme category, each defaulting to 0 in Init.
    /// </summary>
    public const string STORE_VERSION_BACKDROP = "store_version_backdrop";
    public const string STORE_VERSION_CARDFACE = "store_version_cardface";
    public const string STORE_VERSION_CARDBACK = "store_version_cardback";
    public const string STORE_VERSION_THEME = "store_version_theme";

    public const string DRAW_MODE = "draw_mode";
    public const string VEGAS = "vegas";
    public const string VEGAS_CUMULATIVE = "vegas_cumulative";
    public const string VEGAS_CUMULATIVE_SCORE = "vegas_cumulative_score";
    public const string AUTO_HINT = "auto_hint";
    public const string SOUND_EFFECT = "sound_effect";
    public const string HIGH_SCORE_STANDARD = "high_score_standard";
    public const string HIGH_SCORE_VEGAS = "high_score_vegas";
    public const string HIGH_SCORE_VEGAS_CUMULATIVE = "high_score_vegas_cumulative";
    public const string COIN = "coin";
    public const string SELECTED_BACKGROUND = "selected_background";
    public const string SELECTED_THEME = "selected_theme";
    public const string OWNED_ITEMS = "owned_items";
    public const string GAME_COUNT = "game_count";
    public const string WIN_COUNT = "win_count";
    public const string GET_REWARD_COUNT_FREE = "get_reward_count_free";
    public const string GET_REWARD_COUNT_DAILY = "get_reward_count_daily";
    public const string GET_REWARD_TIME_LAST = "get_reward_time_last";
    public const string HAS_REDEEMED_NEW_BACKDROP = "has_redeem_new_backdrop";
    public const string UNSEEN_NEW_BACKDROP_COUNT = "unseen_new_backdrop_count";
    public const string UNSEEN_NEW_CARDFACE_COUNT = "unseen_new_cardface_count";
    public const string UNSEEN_NEW_CARDBACK_COUNT = "unseen_new_cardback_count";
    public const string UNSEEN_NEW_THEME_COUNT = "unseen_new_theme_count";
    public const string COINS_PACK_2500_GET_FREE_COUNT_INT = "coins_pack_2500_get_free_count";
    public const string DAILY_CHALLENGE_RECORD = "daily_challenge_record";
    public const string TOTAL_WIN_TOKEN = "total_win_token";
    public const string VALID_WIN_TOKEN = "valid_win_token";
    public const string DAILY_CHALLENGE_CHEST_3 = "daily_chest_3";
    public const string DAILY_CHALLENGE_CHEST_5 = "daily_chest_5";
    public const string DAILY_CHALLENGE_CHEST_7 = "daily_chest_7";
    public const string START_GAME_TIME_LAST = "start_game_time_last";
    public const string ENTER_DAILY_CHALLENGE_TIME_LAST = "enter_daily_challenge_time_last";
    public const string LEFT_HAND_MODE = "left_hand_mode";
    public const string CLIENT_VERSION = "client_version";
    public const string BOUGHT_SKUIDS = "bought_skuids";



    /// <summary>
    /// Maps each key to the callbacks run after that key changes through SetInt, SetBool or
    /// SetString; it is created at the end of Init, so it is null while Init runs.
    /// </summary>
    Dictionary<string, List<Action<string>>> listeners;
    bool forceSetDefault;

    /// <summary>
    /// These delegates do the raw writes for both Init's defaults and the public setters, so both
    /// paths store values the same way.
    /// </summary>
    Action<string, int> intSetter = PlayerPrefs.SetInt;
    Action<string, string> stringSetter = PlayerPrefs.SetString;
    /// <summary>
    /// Booleans are stored as the ints 1 and 0; GetBool reads any value other than 1 as false.
    /// </summary>
    Action<string, bool> boolSetter = (key, value) => { PlayerPrefs.SetInt(key, value ? 1 : 0); };

    static Prefs sInstance = null;
    Prefs() {
        Init();
    }

    public static Prefs Instance {
        get {
            // The first access constructs the instance, so Init's defaults are in place before any
            // getter returns.
            if (sInstance == null) {
                sInstance = new Prefs();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Never called. It overwrites the values unconditionally and fires
    /// listeners.
    /// </summary>
    private void SetPreviousValues1() {
        SetInt(DRAW_MODE, 1);
        SetBool(VEGAS, false);
        SetBool(VEGAS_CUMULATIVE, false);
        SetInt(VEGAS_CUMULATIVE_SCORE, 0);
        SetBool(AUTO_HINT, false);
        SetBool(SOUND_EFFECT, true);
        SetInt(GAME_COUNT, 0);
        SetInt(COIN, 99999);
        SetInt(SELECTED_BACKGROUND, 10006);
        SetInt(WIN_COUNT, 0);
        SetBool(HAS_REDEEMED_NEW_BACKDROP, false);
        SetInt(GET_REWARD_COUNT_FREE, 0);
        SetInt(GET_REWARD_COUNT_DAILY, 0);
        SetString(GET_REWARD_TIME_LAST, "-1");
    }

    /// <summary>
    /// Never called. Unlike Init, it grants extra owned items and starts with
    /// two win tokens.
    /// </summary>
    private void SetPreviousValues2()
    {
        SetInt(DRAW_MODE, 1);
        SetBool(VEGAS, false);
        SetBool(VEGAS_CUMULATIVE, false);
        SetInt(VEGAS_CUMULATIVE_SCORE, 0);
        SetBool(AUTO_HINT, false);
        SetBool(SOUND_EFFECT, true);
        SetInt(GAME_COUNT, 0);
        SetInt(COIN, 0);
        SetInt(SELECTED_THEME, 90002);
        SetString(OWNED_ITEMS, "{\"array\":[{\"id\":10000, \"count\":1}, {\"id\":90000, \"count\":1}, {\"id\":90002, \"count\":1}, {\"id\":90006, \"count\":1}]}");
        SetInt(WIN_COUNT, 0);
        SetBool(HAS_REDEEMED_NEW_BACKDROP, false);
        SetInt(GET_REWARD_COUNT_FREE, 0);
        SetInt(GET_REWARD_COUNT_DAILY, 0);
        SetString(GET_REWARD_TIME_LAST, "-1");
        SetInt(COINS_PACK_2500_GET_FREE_COUNT_INT, 0);
        SetString(DAILY_CHALLENGE_RECORD, "{\"array\":[]}");
        SetInt(TOTAL_WIN_TOKEN, 2);
        SetInt(VALID_WIN_TOKEN, 2);
        SetInt(DAILY_CHALLENGE_CHEST_3, 0);
        SetInt(DAILY_CHALLENGE_CHEST_5, 0);
        SetInt(DAILY_CHALLENGE_CHEST_7, 0);
        SetString(START_GAME_TIME_LAST, "0-00-00");
        SetString(ENTER_DAILY_CHALLENGE_TIME_LAST, "0-00-00");
		}

    void Init() {
        SetDefaultValue(DRAW_MODE, 1, intSetter);
        SetDefaultValue(VEGAS, false, boolSetter);
        SetDefaultValue(VEGAS_CUMULATIVE, false, boolSetter);
        SetDefaultValue(VEGAS_CUMULATIVE_SCORE, 0, intSetter);
        SetDefaultValue(AUTO_HINT, false, boolSetter);
        SetDefaultValue(SOUND_EFFECT, true, boolSetter);
        SetDefaultValue(GAME_COUNT, 0, intSetter);
        SetDefaultValue(COIN, 0, intSetter);
        SetDefaultValue(SELECTED_THEME, 90000, intSetter);
        // OWNED_ITEMS holds a JSON object whose "array" lists id and count pairs; new players
        // start owning ids 10000 and 90000, and 90000 is also the default SELECTED_THEME.
        SetDefaultValue(OWNED_ITEMS, "{\"array\":[{\"id\":10000, \"count\":1}, {\"id\":90000, \"count\":1}]}", stringSetter);
        SetDefaultValue(WIN_COUNT, 0, intSetter);
        SetDefaultValue(HAS_REDEEMED_NEW_BACKDROP, false, boolSetter);
        SetDefaultValue(GET_REWARD_COUNT_FREE, 0, intSetter);
        SetDefaultValue(GET_REWARD_COUNT_DAILY, 0, intSetter);
        SetDefaultValue(GET_REWARD_TIME_LAST, "-1", stringSetter);
        SetDefaultValue(COINS_PACK_2500_GET_FREE_COUNT_INT, 0, intSetter);
        SetDefaultValue(DAILY_CHALLENGE_RECORD, "{\"array\":[]}", stringSetter);
        SetDefaultValue(TOTAL_WIN_TOKEN, 0, intSetter);
        SetDefaultValue(VALID_WIN_TOKEN, 0, intSetter);
        SetDefaultValue(DAILY_CHALLENGE_CHEST_3, 0, intSetter);
        SetDefaultValue(DAILY_CHALLENGE_CHEST_5, 0, intSetter);
        SetDefaultValue(DAILY_CHALLENGE_CHEST_7, 0, intSetter);
        SetDefaultValue(START_GAME_TIME_LAST, "0-00-00", stringSetter);
        SetDefaultValue(ENTER_DAILY_CHALLENGE_TIME_LAST, "0-00-00", stringSetter);
        SetDefaultValue(STORE_VERSION_BACKDROP, 0, intSetter);
        SetDefaultValue(STORE_VERSION_CARDFACE, 0, intSetter);
        SetDefaultValue(STORE_VERSION_CARDBACK, 0, intSetter);
        SetDefaultValue(STORE_VERSION_THEME, 0, intSetter);
        SetDefaultValue(LEFT_HAND_MODE, false, boolSetter);
        SetDefaultValue(CLIENT_VERSION, 0, intSetter);
        SetDefaultValue(BOUGHT_SKUIDS, string.Empty, stringSetter);

        // A pending redeemed-backdrop flag becomes an unseen count of 1, but only if no unseen
        // count is stored yet; the flag is then cleared so this happens once. This SetBool fires
        // no listener because listeners is still null here.
        if (GetBool(HAS_REDEEMED_NEW_BACKDROP)) {
            SetDefaultValue(UNSEEN_NEW_BACKDROP_COUNT, 1, intSetter);
            SetBool(HAS_REDEEMED_NEW_BACKDROP, false);
        } else {
            SetDefaultValue(UNSEEN_NEW_BACKDROP_COUNT, 0, intSetter);
        }
        SetDefaultValue(UNSEEN_NEW_CARDBACK_COUNT, 0, intSetter);
        SetDefaultValue(UNSEEN_NEW_CARDFACE_COUNT, 0, intSetter);
        // Created after all defaults, so OnValueChange skips listener lookups during Init.
        listeners = new Dictionary<string, List<Action<string>>>();
    }

    public bool ContainsKey(string key) {
        return PlayerPrefs.HasKey(key);
    }

    public void RemoveKey(string key) {
        PlayerPrefs.DeleteKey(key);
    }



    /// <summary>
    /// forceSetDefault is never set, so an existing key is always kept.
    /// </summary>
    void SetDefaultValue<T>(string key, T value, Action<string, T> setter) {
        // E.g. a player with COIN already stored at 500 keeps 500; only a missing key receives the
        // default.
        if (forceSetDefault || !PlayerPrefs.HasKey(key)) {
            setter(key, value);
        }
    }

    public void SetInt(string key, int value) {
        // Writes first and then notifies, so a listener reading the key sees the new value.
        intSetter(key, value);
        OnValueChange(key);
    }

    public int GetInt(string key) {
        // A missing key reads as 0, matching the int defaults written in Init.
        return PlayerPrefs.GetInt(key);
    }

    public void SetBool(string key, bool value) {
        boolSetter(key, value);
        OnValueChange(key);
    }

    public bool GetBool(string key) {
        return PlayerPrefs.GetInt(key) == 1;
    }

    public string GetString(string key) {
        return PlayerPrefs.GetString(key);
    }

    /// <summary>
    /// A missing key is parsed as "{}", giving callers such as AssetBundleUtils an empty object
    /// rather than nothing.
    /// </summary>
    public JSONClass GetJson(string key) {
        string JSONString = PlayerPrefs.GetString(key, "{}");
        return JSON.Parse(JSONString).AsObject;
    }

    /// <summary>
    /// Unlike SetString, this writes straight to PlayerPrefs and notifies no listener; callers
    /// still need Save to flush it.
    /// </summary>
    public void SetJson(string key, JSONClass json) {
        PlayerPrefs.SetString(key, json.ToString());
    }

    public void SetString(string key, string value) {
        stringSetter(key, value);
        OnValueChange(key);
    }

    void OnValueChange(string key) {
        // Null only during Init, when SetBool can run before the table exists.
        if (listeners != null) {
            List<Action<string>> actions = null;
            if (listeners.TryGetValue(key, out actions)) {
                // Listeners run in the order they were added, and each receives the changed key.
                foreach (Action<string> action in actions) {
                    action(key);
                }
            }
        }
    }

    public void AddOnValueChangeListener(string key, Action<string> listener) {

        List<Action<string>> actions = null;
        // Adding the same delegate twice stores it twice, and it then runs twice per change.
        if (!listeners.TryGetValue(key, out actions)) {
            actions = new List<Action<string>>();
            actions.Add(listener);
            listeners.Add(key, actions);
        } else {
            actions.Add(listener);
            listeners[key] = actions;
        }
    }

    public void RemoveOnValueChangeListener(string key, Action<string> listener) {
        List<Action<string>> actions = null;
        if (listeners.TryGetValue(key, out actions)) {
            // List.Remove drops only the first matching occurrence, so a delegate added twice
            // needs two removals; an unknown key is ignored.
            actions.Remove(listener);
            listeners[key] = actions;
        }
    }

    public ScoringMethod GetScoringMethod() {
        // VEGAS_CUMULATIVE matters only when VEGAS is on; with VEGAS off, the result is STANDARD
        // whatever the cumulative flag holds.
        if (GetBool(VEGAS)) {
            return GetBool(VEGAS_CUMULATIVE) ? ScoringMethod.VEGAS_CUMULATIVE : ScoringMethod.VEGAS;
        } else {
            return ScoringMethod.STANDARD;
        }
    }

    /// <summary>
    /// Maps each scoring method to the key its high score is stored under; a value outside the
    /// three cases falls through with key unchanged.
    /// </summary>
    public static string GetBestScoreKey(ScoringMethod scoringMethod) {
        string key = string.Empty;
        switch (scoringMethod) {
            case ScoringMethod.STANDARD:
                key = HIGH_SCORE_STANDARD;
                break;
            case ScoringMethod.VEGAS:
                key = HIGH_SCORE_VEGAS;
                break;
            case ScoringMethod.VEGAS_CUMULATIVE:
                key = HIGH_SCORE_VEGAS_CUMULATIVE;
                break;
        }
        return key;
    }

    /// <summary>
    /// Flushes every pending PlayerPrefs write to disk, including those made by SetJson and Init.
    /// </summary>
    public void Save() {
        PlayerPrefs.Save();
    }
}
