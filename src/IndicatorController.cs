/*
 * A badge that is visible only while the summed unread counts stored in prefs for its configured
 * events are above zero. It rechecks that sum on start and whenever any of those events is
 * published. Handlers are registered in Awake and removed in OnDestroy rather than on enable and
 * disable, so a hidden badge still hears events and can show itself again.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class IndicatorController : MonoBehaviour
{
	[SerializeField]
	Notification.SimpleCheckEvent[] _events = null;

    void Awake()
    {
		for (int i = 0; i < _events.Length; ++i)
		{
			// The enum value indexes both EventNames and PrefKeysToCheck, so those two arrays must
			// stay aligned with the enum.
			Notification.Publisher.Instance.Register(Notification.Events.EventNames[(int)_events[i]], OnReceiveUnseenItemNotification);
		}
    }

    void Start()
    {
        gameObject.SetActive(CheckPref());
    }

    private void OnDestroy()
    {
		for (int i = 0; i < _events.Length; ++i)
		{
			Notification.Publisher.Instance.Unregister(Notification.Events.EventNames[(int)_events[i]], OnReceiveUnseenItemNotification);
		}
	}

	private void OnReceiveUnseenItemNotification(string eventKey, object eventData)
	{
		gameObject.SetActive(CheckPref());
	}

	private bool CheckPref()
	{
		int unreadCount = 0;
		for (int i = 0; i < _events.Length; ++i)
		{
			unreadCount += Prefs.Instance.GetInt(Notification.Events.PrefKeysToCheck[(int)_events[i]]);
		}
		return (unreadCount > 0);
	}
}
