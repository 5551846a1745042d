/*
 * Maps each calendar day to a game number by cycling through a list loaded from a JSON resource,
 * counting days from a fixed start day. Load must run first: with an empty list, the modulo
 * divides by zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class CardDistributionSelector
{
    private const string PATH_FILE = "Excel2Json/card_library_Tablib Dataset";
    private static bool isLoaded = false;
    private static List<int> sData = new List<int>();
    private static DateTime sStartDate;

    public static void Load()
    {
        isLoaded = true;
        TextAsset txtAsset = Resources.Load<TextAsset>(PATH_FILE);
        JSONArray strs = JSON.Parse(txtAsset.text)["array"].AsArray;
        for (int i = 0; i < strs.Count; ++i)
        {
            // Each entry needs an integer "value" string, or int.Parse throws; repeated Load calls
            // append to the list again.
            sData.Add(int.Parse(strs[i]["value"]));
        }

        sStartDate = new DateTime(2017, 8, 1);
        Resources.UnloadAsset(txtAsset);
    }

    public static int GetDistributionValue(DateTime time)
    {
        int diffDays = GetIntervalDays(time);
        // Worked: with 100 entries, 105 days gives index 5, and 5 days before the start gives -5,
        // which is adjusted to 95.
        int index = diffDays % sData.Count;
        if (index < 0)                      // If the target date is earlier than the start day...
        {
            index += sData.Count;           // make the index positive...
        }
        return sData[index];
    }

    public static int GetIntervalDays(DateTime date)
    {
        // The time of day is dropped, so every moment of one date maps to the same day count.
        date = new DateTime(date.Year, date.Month, date.Day);
        int diffDays = (date - sStartDate).Days;
        return diffDays;
    }

    public static int GetCapacity()
    {
        return sData.Count;
    }

    public static int GetGameNumber(int index)
    {
        return sData[index];
    }
}
