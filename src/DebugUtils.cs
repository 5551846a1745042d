/*
 * Offers a static hook for showing a message, with a display time that defaults to five seconds.
 */
using UnityEngine;

public class DebugUtils {
	private static ActionRun mShowingMsg = null;
	public static void ShowMsgForAWhile(string msg, float dt = 5)
	{
	}
}
