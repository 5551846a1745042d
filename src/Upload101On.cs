/*
 * Sends AppUtils.Upload101 events set in the inspector. events and statistics are parallel arrays:
 * the first OnStart and the first OnClicked entry in events pick which statistics entry is sent at
 * start, or on each click of a Button on the same GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Upload101On : MonoBehaviour
{
    public enum Event
    {
        OnStart,
        OnClicked
    }

    [SerializeField]
    private Stats[] statistics;

    [Serializable]
    public struct Stats
    {
        public string operationCode;

        public string statisticsObject;

        public string entrance;

        public string tab;
    }

    [SerializeField]
    private Event[] events;

    void Start ()
    {
        int onStartEventIdx = Array.IndexOf(events, Event.OnStart);
        // IndexOf returns -1 when the event is absent, so no upload happens; statistics must have
        // an entry at the found index.
        if (onStartEventIdx >= 0 && onStartEventIdx < events.Length)
        {
            AppUtils.Upload101(statistics[onStartEventIdx].operationCode, statistics[onStartEventIdx].statisticsObject, statistics[onStartEventIdx].entrance, statistics[onStartEventIdx].tab, true);
        }

        int onclickEventIdx = Array.IndexOf(events, Event.OnClicked);
        if (onclickEventIdx >= 0 && onclickEventIdx < events.Length) {
            // Without a Button component the click upload is skipped.
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    AppUtils.Upload101(statistics[onclickEventIdx].operationCode, statistics[onclickEventIdx].statisticsObject, statistics[onclickEventIdx].entrance, statistics[onclickEventIdx].tab, true);
                });
            }
        }
	}
}
