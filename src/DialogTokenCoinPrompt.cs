/*
 * A purchase prompt that shows one of two texts depending on a permission flag and fills point
 * values into its content text. The buy button dismisses, starts a purchase for skuId and logs an
 * event. The free button either shows a toast and logs a failure when permission is off, or sends
 * a host message carrying skuId and dismisses.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogTokenCoinPrompt : DialogController
{
    [SerializeField]
    Text textContent = null;

    [SerializeField]
    Text textNoPermission = null;

    public int skuId = 0;

    bool mHasPermission = true;

    /// <summary>
    /// Setting this switches the two texts at once, so exactly one of them is visible.
    /// </summary>
    public bool hasPermission 
    { 
        get { return mHasPermission; } 
        set 
        {
            mHasPermission = value;
            textContent.gameObject.SetActive(mHasPermission);
            textNoPermission.gameObject.SetActive(!mHasPermission);
        }
    }

    public void SetPoints (int currentPoints, int extraPoints) {
        // The current text serves as the format string: {0} receives extraPoints and {1}
        // currentPoints. After one call the placeholders are replaced, so later calls leave the
        // text unchanged.
        textContent.text = string.Format(textContent.text, extraPoints, currentPoints);
    }

    public void Awake()
    {
        // Applies the starting flag before any setter call, so the texts match even when
        // hasPermission is never assigned.
        textContent.gameObject.SetActive(mHasPermission);
        textNoPermission.gameObject.SetActive(!mHasPermission);
    }

    public void OnClickButtonBuy() 
    {
        Dismiss();
        IapManager.Purchase(skuId);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 2, false);
    }

    public void OnClickButtonGetFree() 
    {
        if (!mHasPermission)
        {
            AppUtils.SendHostMessage(GameConstants.MSG_SHOW_TOAST,0,0,"No permission to get GMAIL account, please enable it in Application Settings.");
            AppUtils.Upload101("solitaire_point_fail", string.Empty, "1", 1, true);
            return;
        }
        AppUtils.SendHostMessage(GameConstants.MSG_OPEN_INTEGRAL_WALL, skuId, 0);
        Dismiss();
        AppUtils.Upload101("solitaire_point_enter", string.Empty, "1", 1, true);
    }
}
