/*
 * Holds one lazily created, process-wide map from item id to owned count. It is loaded from the
 * owned_items preference on first use and written back as a JSON array of id/count entries by
 * OutputToPrefs. Loading makes sure id 90000 is owned. SetOwnedCount changes only memory, so
 * callers follow it with OutputToPrefs to persist the change.
 */
using System;
using System.Collections.Generic;

public class OwnedItems
{
    [Serializable]
    public struct Entry
    {
        public int id;

        public int count;

        public Entry(int id, int count)
        {
            this.id = id;
            this.count = count;
        }
    }

    private static OwnedItems sInstance;
    private Dictionary<int, int> entries = new Dictionary<int, int>();

    private OwnedItems()
    {
        LoadFromPrefs();
        sInstance = this;
    }

    public static OwnedItems GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new OwnedItems();
        }
        return sInstance;
    }

    public void LoadFromPrefs()
    {
        Entry[] array = JsonHelper.GetArrayFromJsonSimple<Entry>(Prefs.Instance.GetString("owned_items"));
        for (int i = 0; i < array.Length; ++i)
        {
            // Dictionary.Add throws if the stored array repeats an id.
            entries.Add(array[i].id, array[i].count);
        }

        // add the default basic theme
        if (GetOwnedCount(90000) == 0)
        {
            SetOwnedCount(90000, 1);
            OutputToPrefs();
        }
    }

    public void OutputToPrefs()
    {
        List<Entry> entryList = new List<Entry>();
        foreach (KeyValuePair<int, int> entry in entries)
        {
            entryList.Add(new Entry(entry.Key, entry.Value));
        }

        string json = JsonHelper.GetJsonFromArraySimple(entryList.ToArray());
        Prefs.Instance.SetString("owned_items", json);
    }

    public int GetOwnedCount(int id)
    {
        int count = 0;
        // TryGetValue leaves count at 0 when the id is absent, so unknown ids read as not owned.
        entries.TryGetValue(id, out count);
        return count;
    }

    public void SetOwnedCount(int id, int count)
    {
        if (entries.ContainsKey(id))
        {
            entries[id] = count;
        }
        else
        {
            entries.Add(id, count);
        }
    }

    public void ConvertOldId()
    {
        List<int> idsToDelete = new List<int>();
        // Mapped ids are collected first because the dictionary cannot be modified while it is
        // being enumerated. A missing mapping sets newId to 0, which the > 0 test skips. Each
        // positive mapped id then gets count 1, and the keys it was mapped from stay in place.
        foreach (KeyValuePair<int, int> entry in entries)
        {
            int newId = -1;
            ThemeParser.IDMap.TryGetValue(entry.Key, out newId);
            if (newId > 0) {
                idsToDelete.Add(newId);
            }
        }

        for (int i = 0; i < idsToDelete.Count; ++i)
        {
            SetOwnedCount(idsToDelete[i], 1);
        }
        OutputToPrefs();
    }
}
