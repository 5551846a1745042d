namespace Notification
{
    /// <summary>
    /// Per SimpleCheckEvent (indexed by its value): the published event name and the prefs key
    /// that counts the unseen items.
    /// </summary>
    public static class Events
    {
        public static readonly string[] EventNames =
        {
            "unseen_backdrop_change",
            "unseen_cardface_change",
            "unseen_cardback_change",
            "unseen_theme_change"
        };

        public static readonly string[] PrefKeysToCheck =
        {
            Prefs.UNSEEN_NEW_BACKDROP_COUNT,
            Prefs.UNSEEN_NEW_CARDFACE_COUNT,
            Prefs.UNSEEN_NEW_CARDBACK_COUNT,
            Prefs.UNSEEN_NEW_THEME_COUNT
        };
    }
}
