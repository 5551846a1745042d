/*
 * Locks a button or destroys its object according to purchase conditions set in the inspector. At
 * Start, each event entry is checked by Prechecker with its JSON parameters. If the check passes,
 * the matching action runs at once. Otherwise a listener on the relevant Prefs key checks again
 * whenever that key changes. OnDestroy removes any listeners that were added.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoActionOn : MonoBehaviour {
    public enum Event
    {
        ItemsNotBought,
        NotItemsNotBought,
        NotSkuNotBought,
        SkuNotBought
    }

    public enum Action
    {
       DeactivateButton,
       DestroyGameObject
    }

    /// <summary>
    /// events, eventsParams and actions are parallel arrays. Every index used in events must also
    /// exist in the other two arrays.
    /// </summary>
    [SerializeField]
    private Event[] events;
    [SerializeField]
    private string[] eventsParams;
    [SerializeField]
    private Action[] actions;
    /// <summary>
    /// One field per event kind. When several entries share a kind, the field holds the listeners of
    /// all entries of that kind, registered as one.
    /// </summary>
    System.Action<string> itemsNotBoughtListener;
    System.Action<string> notItemsNotBoughtListener;
    System.Action<string> skuBoughtListener;
    System.Action<string> notSkuBoughtListener;

    // Use this for initialization
    void Start () {
        for (var i = 0; i < events.Length; i++)
        {
            // A for-loop variable is shared by all iterations, so this copy gives each lambda its
            // own index.
            var idx = i;
            switch(events[idx])
            {
                case Event.NotItemsNotBought:
                    if (Prechecker.RunCheck("NotItemsNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                    {
                        DoAction(idx);
                    } else
                    {
                        // A listener is registered only when the condition does not already pass
                        // at Start.
                        Prefs.Instance.RemoveOnValueChangeListener("owned_items", notItemsNotBoughtListener);
                        notItemsNotBoughtListener += (key) =>
                        {
                            // The listener ignores changes to any key other than the owned-items
                            // key.
                            if (key == "owned_items")
                            {
                                // The parameters are parsed again on each change, and the action
                                // runs once the condition passes.
                                if (Prechecker.RunCheck("NotItemsNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                                {
                                    DoAction(idx);
                                }
                            }
                        };
                        Prefs.Instance.AddOnValueChangeListener("owned_items", notItemsNotBoughtListener);
                    }
                    break;
                case Event.ItemsNotBought:
                    if (Prechecker.RunCheck("ItemsNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                    {
                        DoAction(idx);
                    }
                    else
                    {
                        // Same pattern as above, for the ItemsNotBought check.
                        Prefs.Instance.RemoveOnValueChangeListener("owned_items", itemsNotBoughtListener);
                        itemsNotBoughtListener += (key) =>
                        {
                            if (key == "owned_items")
                            {
                                if (Prechecker.RunCheck("ItemsNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                                {
                                    DoAction(idx);
                                }
                            }
                        };
                        Prefs.Instance.AddOnValueChangeListener("owned_items", itemsNotBoughtListener);
                    }
                    break;
                case Event.NotSkuNotBought:
                    if (Prechecker.RunCheck("NotSkuNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                    {
                        DoAction(idx);
                    }
                    else
                    {
                        // Same pattern, but it watches the bought-SKU key.
                        Prefs.Instance.RemoveOnValueChangeListener("bought_skuids", skuBoughtListener);
                        skuBoughtListener += (key) =>
                        {
                            if (key == "bought_skuids")
                            {
                                if (Prechecker.RunCheck("NotSkuNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                                {
                                    DoAction(idx);
                                }
                            }
                        };
                        Prefs.Instance.AddOnValueChangeListener("bought_skuids", skuBoughtListener);
                    }
                    break;
                case Event.SkuNotBought:
                    if (Prechecker.RunCheck("SkuNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                    {
                        DoAction(idx);
                    }
                    else
                    {
                        // Same pattern, for the SkuNotBought check.
                        Prefs.Instance.RemoveOnValueChangeListener("bought_skuids", notSkuBoughtListener);
                        notSkuBoughtListener += (key) =>
                        {
                            if (key == "bought_skuids")
                            {
                                if (Prechecker.RunCheck("SkuNotBought", SimpleJSON.JSON.Parse(eventsParams[idx])))
                                {
                                    DoAction(idx);
                                }
                            }
                        };
                        Prefs.Instance.AddOnValueChangeListener("bought_skuids", notSkuBoughtListener);
                    }
                    break;
            }
        }
	}

    /// <summary>
    /// Destroying the object, including through the DestroyGameObject action, removes the listeners
    /// held in the four fields.
    /// </summary>
    void OnDestroy()
    {
        if (itemsNotBoughtListener != null)
        {
            Prefs.Instance.RemoveOnValueChangeListener("owned_items", itemsNotBoughtListener);
        }

        if (notItemsNotBoughtListener != null)
        {
            Prefs.Instance.RemoveOnValueChangeListener("owned_items", notItemsNotBoughtListener);
        }

        if (skuBoughtListener != null)
        {
            Prefs.Instance.RemoveOnValueChangeListener("bought_skuids", skuBoughtListener);
        }

        if (notSkuBoughtListener != null)
        {
            Prefs.Instance.RemoveOnValueChangeListener("bought_skuids", notSkuBoughtListener);
        }
    }

    void ActionDeactivateButton()
    {
        // Requires a Button on the same game object.
        var btn = GetComponent<Button>();
        btn.interactable = false;
    }

    void ActionDestroyGameObject()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs the action stored at the same index as the event that triggered it.
    /// </summary>
    void DoAction(int idx)
    {
        print("DoAction idx = " + idx);
        switch(actions[idx])
        {
            case Action.DeactivateButton:
                ActionDeactivateButton();
                break;
            case Action.DestroyGameObject:
                ActionDestroyGameObject();
                break;
        }
    }
}
