/*
 * Evaluates named boolean conditions read from JSON, each with a params object, and returns false
 * for any name it does not recognise.
 */
using SimpleJSON;
using UnityEngine;

public class Prechecker
{
    public Prechecker() { }

    public static bool RunCheck(JSONNode precheckJson)
    {
        string function = precheckJson["function"];
        JSONClass parameters = precheckJson["params"].AsObject;
        return RunCheck(function, parameters);
    }

    /// <summary>
    /// The three exact names are matched first. Any other name starting with Not has that prefix
    /// stripped and the result negated, recursively: NotAlwaysTrue gives false and NotNotAlwaysTrue
    /// gives true.
    /// </summary>
    public static bool RunCheck(string function, JSONNode parameters)
    {
        if (function == "ItemsNotBought")
        {
            return ItemsNotBought(parameters);
        }
        else if (function == "AlwaysTrue")
        {
            return AlwaysTrue(parameters);
        }
        else if (function == "SkuNotBought")
        {
            return SkuNotBought(parameters);
        }
        else if (function.IndexOf("Not") == 0)
        {
            string invertedFunction = function.Substring("Not".Length);
            return !RunCheck(invertedFunction, parameters);
        }
        else
        {
            return false;
        }
    }

    public static bool ItemsNotBought(JSONNode parameters)
    {
        bool result = true;
        JSONArray items = parameters["items"].AsArray;
        // Only theme items are checked, and the loop stops at the first owned theme. An empty
        // list, or one with no themes, returns true.
        for (int i = 0; result && i < items.Count; i++)
        {
            JSONClass item = items[i].AsObject;
            string category = item["category"];

            if (category == "theme")
            {
                result = OwnedItems.GetInstance().GetOwnedCount(item["id"].AsInt) == 0;
            }
        }

        return result;
    }

    public static bool SkuNotBought(JSONNode parameters)
    {
        bool result = true;
        JSONArray skuids = parameters["skuids"].AsArray;
        string boughtSkuids = Prefs.Instance.GetString("bought_skuids");
        for (int i = 0; result && i < skuids.Count; i++)
        {
            string skuid = skuids[i];
            // This is a substring test on the comma-joined string written by OnClickCallback; an
            // empty skuids list returns true.
            result = !boughtSkuids.Contains(skuid);
        }

        return result;
    }

    public static bool AlwaysTrue(JSONNode parameters)
    {
        return true;
    }
}
