/*
 * Keeps one lazily created, process-wide set of calendar dates as year, month and day, loaded from
 * the daily_challenge_record preference on first use. AddRecord and HasRecord work only in memory;
 * OutputToPrefs writes the set back as a JSON array.
 */
using System;
using System.Collections.Generic;

public class DailyChallengeRecords
{
    [Serializable]
    public struct Entry
    {
        public int year;
        public int month;
        public int day;

        public Entry(int year, int month, int day)
        {
            this.year = year;
            this.month = month;
            this.day = day;
        }
    }

    private static DailyChallengeRecords sInstance;
    /// <summary>
    /// Entry is a struct, so the set compares dates field by field and a repeated date is stored
    /// once.
    /// </summary>
    private HashSet<Entry> entries = new HashSet<Entry>();

    public static DailyChallengeRecords Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new DailyChallengeRecords();
            }
            return sInstance;
        }
    }

    private DailyChallengeRecords()
    {
        LoadFromPrefs();
        sInstance = this;
    }

    public void LoadFromPrefs()
    {
        Entry[] array = JsonHelper.GetArrayFromJsonSimple<Entry>(Prefs.Instance.GetString("daily_challenge_record"));
        for (int i = 0; i < array.Length; ++i)
        {
            entries.Add(array[i]);
        }
    }

    public void OutputToPrefs()
    {
        // Copies the set into an array for the JSON helper; the order of dates follows set
        // enumeration.
        List<Entry> entryList = new List<Entry>();
        foreach (Entry e in entries)
        {
            entryList.Add(e);
        }

        string json = JsonHelper.GetJsonFromArraySimple(entryList.ToArray());
        Prefs.Instance.SetString("daily_challenge_record", json);
    }

    public bool HasRecord(int year, int month, int day)
    {
        return entries.Contains(new Entry(year, month, day));
    }

    public void AddRecord(int year, int month, int day)
    {
        entries.Add(new Entry(year, month, day));
    }
}
