using UnityEngine;

/// <summary>
/// Coin packs for sale. A pack is only requested from the billing host here; coins are granted by
/// ResourceController when the host reports the purchase as paid.
/// </summary>
public class DialogCoinsController : DialogController
{
    public static void Show()
    {
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogCoins");
        DialogManager.Instance.ShowDialog(prefab);
    }

    public void OnClickButtonCoins2500()
    {
        IapManager.Purchase(IapManager.SKU_ID_COINS_2500);
    }

    public void OnClickButtonCoins5500()
    {
        IapManager.Purchase(IapManager.SKU_ID_COINS_5500);
    }

    public void OnClickButtonCoins10000()
    {
        IapManager.Purchase(IapManager.SKU_ID_COINS_10000);
    }

    public void OnClickButtonCoins27000()
    {
        IapManager.Purchase(IapManager.SKU_ID_COINS_27000);
    }
}
