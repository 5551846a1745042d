/*
 * Starts an in-app purchase whose SKU and rewards come from the callback's name/value parameters,
 * and registers a handler with IapManager that grants those rewards and records the SKU as bought.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class OnClickCallback : GenericCallback {

	public OnClickCallback() { }

    public void OnClickIap() {
        string skuid = string.Empty;
        JSONArray rewardsJson = JSON.Parse("[]").AsArray;

        // If a name appears more than once the last value wins; without a skuid entry the SKU
        // stays empty, and without rewards the list stays empty.
        for (int i = 0; i < parameters.Length; i++) {
            if (parameters[i].name == "skuid") {
                skuid = parameters[i].value;
            } else if (parameters[i].name == "rewards") {
                rewardsJson = JSON.Parse(parameters[i].value).AsArray;
            }
        }

        // The handler captures skuid and rewardsJson as parsed above. Coin rewards add their
        // count, theme rewards mark the mapped id as owned and save owned items, and other
        // categories are skipped.
        Action<string> callback = (productId) => {
            for (int i = 0; i < rewardsJson.Count; i++) {
                JSONClass rewardJson = rewardsJson[i].AsObject;
                string category = rewardJson["category"];
                Debug.Log("category = " + category);
                if (category == "coin") {
                    int amount = rewardJson["count"].AsInt;
                    ResourceController.GetInstance().GainCoins(amount, true);
                    Debug.Log("coin ++ " + amount);
                }
                else if (category == "theme") {
                    int id = rewardJson["id"].AsInt;

                    // Ids absent from ThemeParser.IDMap are used unchanged.
                    if (!ThemeParser.IDMap.TryGetValue(id, out int newId)) {
                        newId = id;
                    }

                    OwnedItems.GetInstance().SetOwnedCount(newId, 1);
                    OwnedItems.GetInstance().OutputToPrefs();

                    Debug.Log("item ++ " + newId);
                }
            }

            // Bought SKUs are kept as one comma-separated string, which Prechecker.SkuNotBought
            // searches later.
            string boughtSkus = Prefs.Instance.GetString("bought_skuids");
            if (boughtSkus == string.Empty) {
                Prefs.Instance.SetString("bought_skuids", skuid);
            } else {
                Prefs.Instance.SetString("bought_skuids", boughtSkus + "," + skuid);
            }

            Prefs.Instance.Save();
        };

        // The handler is registered before the purchase starts.
        IapManager.AddHandle(skuid, callback);
        IapManager.Purchase(skuid);

        Debug.Log("OnClickIap skuid = " + skuid + " rewards = " + rewardsJson.ToString());
    }
}
