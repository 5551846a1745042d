/*
 * Shows the time left until a configured date, refreshing a UI text five times a second for as
 * long as the component runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TextCountDownControl : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private string endDateString;
    private DateTime endDate;

    void Start()
    {
        // DateTime.Parse throws FormatException if the serialized string is not a date.
        endDate = DateTime.Parse(endDateString);
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        while (true)
        {
            text.text = string.Format("Remaining: {0}", GetCurrentResult());
            yield return new WaitForSeconds(0.2f);
        }
    }

    private string GetCurrentResult()
    {
        DateTime now = DateTime.Now;
        if (now.CompareTo(endDate) < 0)
        {
            TimeSpan span = endDate.Subtract(now);
            // Only whole days and leftover hours are shown: 2 days 5 hours 40 minutes left prints
            // "2 days 5 hours". Once the end passes, it prints zeros.
            return string.Format("{0} days {1} hours", span.Days, span.Hours);
        }
        return string.Format("0 days 0 hours");
    }
}
