namespace Notification
{
    public enum SimpleCheckEvent
    {
        // the available theme applied in Schedule
        UnseenBackdropChange,
        UnseenCardFaceChange,
        UnseenCardBackChange,

        UnseenThemeChange
    }
}
