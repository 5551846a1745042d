using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main themes on a scroll picker, plus buttons opening the store of each theme part. Turning an
/// item on applies it; its button buys a priced theme with coins or downloads an owned one.
/// </summary>
public class DialogPickThemeController : DialogController
{
    [SerializeField]
    ScrollPicker scrollPicker = null;

    [SerializeField]
    GameObject itemPrefab = null;

    [HideInInspector]
    public Game game;

    /// <summary>
    /// Under a common theme (a backdrop picked alone) no main theme is marked as applied.
    /// </summary>
    protected override void Start()
    {
        List<ScrollPicker.ScrollPickItem> items = new List<ScrollPicker.ScrollPickItem>();
        string appliedId = GameTheme.instance.IsUseCommonTheme() ? null : GameTheme.instance.GetAppliedID(ThemeConfigType.MainTheme);
        int appliedIndex = -1;
        foreach (ThemeBean bean in ThemeStore.Instance.GetResourceData(ThemeConfigType.MainTheme).allList)
        {
            ThemeItem item = Instantiate(itemPrefab, scrollPicker.content).GetComponent<ThemeItem>();
            item.bean = bean;
            item.owned = OwnedItems.GetInstance().GetOwnedCount(bean.id) > 0;
            if (bean.id.ToString() == appliedId)
            {
                appliedIndex = items.Count;
            }
            items.Add(item);
        }
        scrollPicker.AddAllChildren(items);
        if (appliedIndex >= 0)
        {
            scrollPicker.SelectIndex(appliedIndex);
            scrollPicker.FocusIndex(appliedIndex);
        }
        // Listeners come after the first selection, so opening applies nothing.
        foreach (ThemeItem item in items)
        {
            ThemeItem themeItem = item;
            themeItem.toggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    GameTheme.instance.ChangeConfig(ThemeConfigType.MainTheme, themeItem.bean.id.ToString());
                }
            });
            themeItem.button.onClick.AddListener(() => OnClickItem(themeItem));
        }
        base.Start();
    }

    /// <summary>
    /// The button is interactable only when the toggle is not: for an unowned item, an owned one
    /// still to be downloaded, or the selected one, which is applied again (a backdrop picked alone
    /// since has left it out of use). With too few coins ConsumeCoins opens the coins dialog.
    /// </summary>
    void OnClickItem(ThemeItem item)
    {
        if (!item.owned)
        {
            if (item.bean.price <= 0 || !ResourceController.GetInstance().ConsumeCoins(item.bean.price))
            {
                return;
            }
            OwnedItems.GetInstance().SetOwnedCount(item.bean.id, 1);
            OwnedItems.GetInstance().OutputToPrefs();
            Prefs.Instance.Save();
            item.owned = true;
        }
        if (item.resourceLoaded && item.toggle.isOn)
        {
            GameTheme.instance.ChangeConfig(ThemeConfigType.MainTheme, item.bean.id.ToString());
        }
        else if (item.resourceLoaded)
        {
            item.toggle.isOn = true;
        }
        else
        {
            DownloadAndApply(item);
        }
    }

    void DownloadAndApply(ThemeItem item)
    {
        if (!AppUtils.IsNetworkConnected())
        {
            AppUtils.SendHostMessage(GameConstants.MSG_SHOW_TOAST, 0, 0, "No network, connect your device to 3G or Wi-Fi");
            return;
        }
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogDownloadProgress");
        DialogDownloadProgressController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogDownloadProgressController;
        dialog.themeBean = item.bean;
        dialog.onTaskComplete = (d, task) =>
        {
            if (item.resourceLoaded)
            {
                // Setting owned again refreshes the item's labels and selectables.
                item.owned = true;
                item.toggle.isOn = true;
            }
        };
    }

    public void OnClickButtonBackdrop()
    {
        OpenStore(ThemeConfigType.Backdrop, Notification.SimpleCheckEvent.UnseenBackdropChange);
    }

    public void OnClickButtonCardFace()
    {
        OpenStore(ThemeConfigType.CardFace, Notification.SimpleCheckEvent.UnseenCardFaceChange);
    }

    public void OnClickButtonCardBack()
    {
        OpenStore(ThemeConfigType.CardBack, Notification.SimpleCheckEvent.UnseenCardBackChange);
    }

    /// <summary>
    /// Opens the store prefab "DialogStore" + type name; entering it marks that type's new items
    /// as seen, as the themes button does for main themes.
    /// </summary>
    void OpenStore(ThemeConfigType type, Notification.SimpleCheckEvent unseen)
    {
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogStore" + type);
        DialogManager.Instance.ShowDialog(prefab);
        Prefs.Instance.SetInt(Notification.Events.PrefKeysToCheck[(int)unseen], 0);
        Prefs.Instance.Save();
        Notification.Publisher.Instance.Publish(Notification.Events.EventNames[(int)unseen], null);
    }
}
