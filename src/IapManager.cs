/*
 * Tracks the purchase state of numbered in-app products and relays purchase requests to the native
 * host. States live in a static array indexed by SKU id, and Awake queries ids 0 to 6.
 * HandleMessage decodes host messages and updates the array through OnNotifyPurchase.
 * OnNotifyPurchase notifies registered listeners only when an id known as not purchased becomes
 * purchased. Coin packs are one-off: their state always returns to not purchased so they can be
 * bought again, while the remove-ad SKUs stay purchased. Products named by string go through
 * per-SKU handlers registered with AddHandle, and points purchases that cannot go ahead open
 * DialogTokenCoinPrompt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// will handle all the pay purchase event here, 2014.7.13
/// </summary>
public class IapManager : MonoBehaviour
{
    /// <summary>
    /// 暂时设计64个商品，商品代号设为 0 ~ 63
    /// 每个物品状态为 0 未query， -1 -> query 到未购买， 1：query到并且已购买
    /// </summary>
    private static int[] sPurchased = new int[64];

    /// <summary>
    /// Handlers keyed by string SKU. They are called when the host reports a purchase with a
    /// negative numeric id and the SKU in extra; there is one handler per SKU.
    /// </summary>
    private static Dictionary<string, Action<string>> mPurchaseDelg = new Dictionary<string, Action<string>>();
	/// <summary>
	/// Static, so a listener stays registered until it is removed.
	/// </summary>
	private static List<OnPurchaseUpdateMethod> mPurchaseUpdateListeners = new List<OnPurchaseUpdateMethod>();
	public delegate void OnPurchaseUpdateMethod(int id, bool purchased);

    // 发送给plugin 
    private const int MSG_GP_START_PURCHASE = 4004;
    private const int MSG_IAP_NOTIFY_PURCHASE_TO_UNITY = 4005;
    private const int MSG_IAP_START_QUERY = 4006;

    private const int MSG_TOKEN_COIN_START_PURCHASE = 4010;
    private const int MSG_TOKEN_COIN_NOT_ENOUGH_COST = 4015;
    private const int MSG_IAP_NOTIFY_PURCHASE_BY_POINTS_TO_UNITY = 4016;
    /// <summary>
    /// Same value as GameConstants.MSG_TOKEN_COIN_UNAVAILABLE.
    /// </summary>
    private const int MSG_TOKEN_COIN_UNAVAILABLE = 4018;

    // 收到plugin消息 purchased 的商品是否已经购买？
    public const int SKU_ID_REMOVE_AD = 0;
    public const int SKU_ID_COINS_27000_AND_REMOVE_AD = 1;
    public const int SKU_ID_COINS_7000_AND_REMOVE_AD = 2;
    //coin one off
    public const int SKU_ID_COINS_2500 = 3;
    public const int SKU_ID_COINS_5500 = 4;
    public const int SKU_ID_COINS_10000 = 5;
    public const int SKU_ID_COINS_27000 = 6;
    /// <summary>
    /// The inclusive range 3 to 6 marks the coin packs as one-off products.
    /// </summary>
    private const int INDEX_SKU_ONE_OFF_START = SKU_ID_COINS_2500;
    private const int INDEX_SKU_ONE_OFF_END = SKU_ID_COINS_27000;


    void Awake()
    {
        QueryAll();
        GameObject.DontDestroyOnLoad(this);
    }

    private void QueryAll()
    {
        // Covers ids 0 through 6, every SKU constant defined here; the array has room for 64.
        for (int i = 0; i <= 6; i++)
        {
            Query(i);
        }
    }

    public void Query(int id)
    {
        // Only unqueried ids (state 0) are sent, so each id is asked about once until its state is
        // set; an id outside 0..63 throws.
        if (sPurchased[id] == 0)
        {
            AppUtils.SendHostMessage(MSG_IAP_START_QUERY, id, 0);
        }
    }

    public static void AddHandle(string skuid, Action<string> delg)
    {
        // Replaces any existing handler for the same SKU.
        if (mPurchaseDelg.ContainsKey(skuid))
        {
            mPurchaseDelg[skuid] = delg;
        }
        else
        {
            mPurchaseDelg.Add(skuid, delg);
        }
    }

    ///query test
    public void QueryCurrentConfigSku()
    {
        string skuid = String.Empty;
        AppUtils.SendHostMessage(MSG_IAP_START_QUERY, -1, 0, skuid);
    }

    //end query test

    public static void AddPurchaseUpdateListener(OnPurchaseUpdateMethod deleg)
    {
        mPurchaseUpdateListeners.Add(deleg);
    }
    public static void RemovePurchaseUpdateListener(OnPurchaseUpdateMethod deleg)
    {
        mPurchaseUpdateListeners.Remove(deleg);
    }

    public static bool IsQueried(int id)
    {
        return sPurchased[id] != 0;
    }

    public static bool IsPurchased(int id)
    {
        // True only for state 1; coin packs never reach it because OnNotifyPurchase resets them.
        return sPurchased[id] > 0;
    }

    public static bool IsQueriedNotPurchased(int id)
    {
        return sPurchased[id] < 0;
    }

    public static void Purchase(int id)
    {
        Debug.Log("IapManager -> Purchase : skuId = " + id + " curState = " + sPurchased[id]);
        // Once the 27000-coins-plus-ad-removal bundle is owned, buying it again buys the plain
        // 27000 pack instead. Example: state[1] = 1 turns id 1 into id 6, which is sent if its
        // state is -1.
        if (id == SKU_ID_COINS_27000_AND_REMOVE_AD && sPurchased[id] == 1)
        {
            id = SKU_ID_COINS_27000;
        }
        Debug.Log("purchase ?? " + sPurchased[id]);
        // A request goes out only for state -1, so an unqueried or owned id sends nothing.
        if (sPurchased[id] < 0)
        {
            AppUtils.SendHostMessage(MSG_GP_START_PURCHASE, id, 0);
        }
    }

    public static void Purchase(string skuID)
    {
        Debug.Log("IapManager -> Purchase : skuId = " + skuID);
		// -1 marks a string-SKU purchase; results with a negative id are handled by the string
		// branch of HandleMessage.
		AppUtils.SendHostMessage(MSG_GP_START_PURCHASE, -1, 0, skuID);
    }
	
	public static void GetFree(int id)
	{
        Debug.Log("IapManager -> GetFree skuId = " + id + " state -> " + sPurchased[id]);
		// Points purchase under the same rule as Purchase: only ids in state -1 are sent.
		if (sPurchased[id] < 0)
		{
            AppUtils.SendHostMessage(MSG_TOKEN_COIN_START_PURCHASE, id, 0);
		}
	}

    public void HandleMessage(string msgString)
    {
        var msg = Message.Obtain(msgString);
        switch (msg.what)
        {
            case MSG_IAP_NOTIFY_PURCHASE_TO_UNITY:
                {
                    int skuId = msg.arg1;
                    // Any nonzero arg2 means purchased.
                    bool isPurchase = (msg.arg2 == 0 ? false : true);
                    Debug.Log("Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY -> skuId = " + skuId + " isPurchase ? " + isPurchase);
                    // Negative ids name string SKUs carried in extra. The array is not touched,
                    // and the registered handler runs only for a successful purchase. The analytics
                    // upload happens whether or not a handler exists or the purchase succeeded.
                    if (skuId < 0)
                    {
                        string id = msg.extra;
                        if (isPurchase && mPurchaseDelg.ContainsKey(id))
                        {
                            mPurchaseDelg[id](id);
                        }
                        string payType = "1";
                        AppUtils.Upload101("solitaire_pay_buy", String.Empty, payType, id, isPurchase);
                    }
                    else
                    {
                        OnNotifyPurchase(skuId, isPurchase);
                    }
                }
                break;
            case MSG_IAP_NOTIFY_PURCHASE_BY_POINTS_TO_UNITY:
                {
                    int skuId = msg.arg1;
                    bool isPurchase = (msg.arg2 == 0 ? false : true);
                    Debug.Log("Received an message : MSG_IAP_NOTIFY_PURCHASE_BY_POINTS_TO_UNITY -> skuId = " + skuId + " isPurchase ? " + isPurchase);
                    OnNotifyPurchase(skuId, isPurchase, true);
                }
                break;
            case MSG_TOKEN_COIN_NOT_ENOUGH_COST:
                {
                    int totalPoints = msg.arg1;
                    int coins = msg.arg2;
                    // extra must hold the numeric SKU, or Parse throws; arg1 and arg2 feed the
                    // prompt's SetPoints.
                    int skuId = int.Parse(msg.extra);

                    var go = DialogManager.Instance.LoadDialog("DialogTokenCoinPrompt");
                    var ins = DialogManager.Instance.ShowDialog(go) as DialogTokenCoinPrompt;
                    ins.SetPoints(totalPoints, coins);
                    ins.skuId = skuId;
                }
                break;
            case MSG_TOKEN_COIN_UNAVAILABLE:
                {
                    int skuId = msg.arg1;

                    var go = DialogManager.Instance.LoadDialog("DialogTokenCoinPrompt");
                    var ins = DialogManager.Instance.ShowDialog(go) as DialogTokenCoinPrompt;
                    ins.skuId = skuId;
                    // Same prompt with no points shown, marked as having no permission.
                    ins.hasPermission = false;
                }
                break;
            default:
                break;
        }
    }

    private void OnNotifyPurchase(int index, bool purchased, bool purchaseByPoints = false)
    {
        // Listeners and analytics run only when an id known as not purchased (-1) becomes
        // purchased. A report while the state is still 0, or a repeat for an owned id, only
        // records the state below.
        if (sPurchased[index] == -1 && purchased)
        {
            Debug.Log(" dev : OnNotifyPurchase -> skuID = " + index + " is purchased");
            int curSkuIndex = -1;
            string purchaseWay = String.Empty;
            //purchaseByPoints
            if (purchaseByPoints)
            {
                // Among points purchases, only the 2500 pack gets an analytics index and a counter
                // in Prefs; other ids keep -1 and are not uploaded.
                if (index == SKU_ID_COINS_2500)
                {
                    curSkuIndex = 1;
                    int coins2500PackGetFreeNum = Prefs.Instance.GetInt("coins_pack_2500_get_free_count");
                    Prefs.Instance.SetInt("coins_pack_2500_get_free_count", ++coins2500PackGetFreeNum);
                }
                purchaseWay = "1";
            }
            else
            {
                switch (index)
                {
                    case SKU_ID_REMOVE_AD:
                        curSkuIndex = 1;
                        break;
                    case SKU_ID_COINS_2500:
                        curSkuIndex = 2;
                        break;
                    case SKU_ID_COINS_5500:
                        curSkuIndex = 3;
                        break;
                    case SKU_ID_COINS_10000:
                        curSkuIndex = 4;
                        break;
                    case SKU_ID_COINS_27000:
                        curSkuIndex = 5;
                        break;
                    // The bundle shares index 5 with the plain 27000 pack.
                    case SKU_ID_COINS_27000_AND_REMOVE_AD:
                        curSkuIndex = 5;
                        break;
                    case SKU_ID_COINS_7000_AND_REMOVE_AD:
                        curSkuIndex = 6;
                        break;
                    default:
                        break;
                }
                // Paid purchases report way "1" for remove-ad and "2" for every other SKU.
                purchaseWay = (index == SKU_ID_REMOVE_AD ? "1" : "2");
            }

            //notify...
            foreach (var update in mPurchaseUpdateListeners)
            {
                // Listeners run before the array is updated, so IsPurchased(index) is still false
                // inside them.
                update(index, purchased);
            }
            //purchase by coins do not upload
            if (curSkuIndex != -1)
            {
                AppUtils.Upload101(purchaseByPoints ? "solitaire_point_buy" : "solitaire_pay_buy", String.Empty, purchaseWay, curSkuIndex, true);
            }
        }
        //如果是永久商品，避免重复购买，采用一直销毁购买的方式
        if (IsOneOffPurchase(index))
        {
            // Example: the 10000-coin pack (id 5) returns to -1 after every report, so Purchase
            // can send it again and IsPurchased never turns true for it.
            sPurchased[index] = -1;
        }
        else
        {
            // Other ids keep the reported result, so a remove-ad purchase stays 1 for
            // IsBelverioAdRemoved.
            sPurchased[index] = purchased ? 1 : -1;
        }
        print("index == " + index + "   purchased == " + sPurchased[index] + " PurchasedListeners's size = " + mPurchaseUpdateListeners.Count);
    }

    private static bool IsOneOffPurchase(int id)
    {
        return id >= INDEX_SKU_ONE_OFF_START && id <= INDEX_SKU_ONE_OFF_END;
    }
}
