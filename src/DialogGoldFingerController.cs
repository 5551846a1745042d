using UnityEngine;

/// <summary>
/// Debug-only cheat dialog, opened by four quick taps: ends the current game at once as a win or as
/// a dead end.
/// </summary>
public class DialogGoldFingerController : DialogController
{
    /// <summary>
    /// Only development builds open the dialog and keep logging on.
    /// </summary>
    public static bool allowGoldFinger
    {
        get { return Debug.isDebugBuild; }
    }

    [HideInInspector]
    public Game game;

    public void OnClickButtonOneKeyWin()
    {
        game.OneKeyWin();
        Dismiss();
    }

    public void OnClickButtonOneKeyDeadend()
    {
        game.OneKeyDeadend();
        Dismiss();
    }
}
