/// <summary>
/// SoundManager source ids by purpose.
/// </summary>
public static class AudioID
{
    public const int Dialog = SoundManager.AUDIO_SOURCE_DIALOG_GAME_RESULT;
}
