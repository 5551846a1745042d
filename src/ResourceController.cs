/*
 * Keeps the player's coin balance in memory, persists each change to Prefs.COIN with an immediate
 * save, and passes the new total to registered callbacks. The singleton reads COIN from Prefs only
 * when first created, and it registers itself for purchase results, so successful coin purchases
 * arrive through OnPurchaseResult and are credited with GainCoins. Spending goes through
 * ConsumeCoins, which refuses and opens the coins dialog when the balance would go negative.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceController
{
    public delegate void OnResourceChangeCallback (int currentValue);

    private static ResourceController sInstance;

     private Prefs mPrefsInstance;

    /// <summary>
    /// Cached balance; after construction it is the value written back to Prefs, not re-read from
    /// it.
    /// </summary>
    private int mCurCoins;

    private List<OnResourceChangeCallback> mCallbacks = new List<OnResourceChangeCallback>();

    private ResourceController ()
    {
        mPrefsInstance = Prefs.Instance;
        mCurCoins = mPrefsInstance.GetInt(Prefs.COIN);
        IapManager.AddPurchaseUpdateListener(new IapManager.OnPurchaseUpdateMethod(this.OnPurchaseResult));
    }

    public static ResourceController GetInstance() 
    {
        if (sInstance == null) 
        {
            sInstance = new ResourceController ();
        }
        return sInstance;
    }

    #region interact with the user interface 
    public bool ConsumeCoins(int cost)
    {
        // E.g. 100 coins and a cost of 150 gives -50, so nothing is deducted and false is
        // returned; a cost equal to the balance is allowed and leaves 0.
        if(mCurCoins - cost < 0) 
        {
            OnCoinsNotEnough();
            return false;
        }
        mCurCoins -= cost;
        mPrefsInstance.SetInt(Prefs.COIN, mCurCoins);
        mPrefsInstance.Save();
        NotifyCallback();
        return true;
    }

    public void GainCoins(int addend, bool showDialog)
    {
        mCurCoins += addend;
        mPrefsInstance.SetInt(Prefs.COIN, mCurCoins);
        mPrefsInstance.Save();
        NotifyCallback();
        if(showDialog)
        {
            GameObject prefab = DialogManager.Instance.LoadDialog("DialogGotCoins");
            // The dialog is given the amount just gained, not the new total.
            DialogGotCoinsController dialogGotCoinsController = DialogManager.Instance.ShowDialog(prefab) as DialogGotCoinsController;
            dialogGotCoinsController.coinsCount = addend;
        }
    }

    public void GainCoins(int addend)
    {
        GainCoins(addend, false);
    }
    #endregion

    #region monitor the vale of the resource
    public void AddResourceChangeCallback(OnResourceChangeCallback callback)
    {
        mCallbacks.Add(callback);
    }

    public void RemoveResourceChangeCallback(OnResourceChangeCallback callback)
    {
        mCallbacks.Remove(callback);
    }
    #endregion


     
    private void OnCoinsNotEnough()
    {
        DialogCoinsController.Show();
        AppUtils.Upload101WithEntrance("solitaire_coin", string.Empty, "2");
    }

    private void NotifyCallback()
    {
        if(mCallbacks.Count > 0)
        {
            // Each callback receives the balance after the change.
            for(int i = 0; i < mCallbacks.Count; i++)
            {
                mCallbacks[i](mCurCoins);
            }
        }
    }

    public void OnPurchaseResult(int skuId, bool isSuccess)
    {
        if (isSuccess)
        {
            int gainCoins = 0;
            // An unlisted sku leaves gainCoins at 0, so nothing is credited; a matched sku credits
            // its amount and shows the got-coins dialog.
            switch(skuId) 
            {
                case 3:
                gainCoins = 2500;
                break;

                case 4:
                gainCoins = 7150;
                break;

                case 5:
                gainCoins = 15625;
                break;

                case 6:
                gainCoins = 32250;
                break;

                case 2:
                gainCoins = 7000;
                break;

                case 1:
                gainCoins = 32250;
                break;
                default:
                break;
            }
            Debug.Log("SkuId = " + skuId + " gainCoins = " + gainCoins);
            if (gainCoins > 0)
            {
                this.GainCoins(gainCoins, true);
            }
        }
    }
}
