/*
 * A theme picker item for the scroll picker. It works like the store cell but always loads
 * MainTheme thumbnails, always listens for coin changes, and shows only the price, owned and
 * download labels. Awake subscribes to the thumbnail loader and coin changes, and OnDestroy
 * removes both. Start fills the price, hooks the toggle, and runs the first
 * UpdateSelectables/UpdateState. The toggle can only be clicked when the theme is owned, not
 * selected, and its bundle file exists; otherwise the button takes the click.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static ScrollPicker;
using UnityEngine.Serialization;
public class ThemeItem : ScrollPickItem, Observer
{

	 
    [SerializeField] Toggle toggleWidget;
	
	[SerializeField] Button _button;
	
	[SerializeField] GameObject labelCoinPrice;
	
    [SerializeField] GameObject labelDownload;
	
	[SerializeField] GameObject labelOwned;
	
	[SerializeField] GameObject defaultPreview; // the color default
	
    [SerializeField] RawImage preview; // the preview image

	[HideInInspector]
	public ThemeBean bean;

	/// <summary>
	/// Exposes the serialized toggle through the base class's toggle property.
	/// </summary>
	public override Toggle toggle{ get { return toggleWidget; } }
	public Button button{ get { return _button; } }

	bool _owned;
    /// <summary>
    /// Set from the thumbnail loader. It decides whether OnDestroy frees the preview texture.
    /// </summary>
    bool needDestroy;

	public bool owned{ get { return _owned; } set { _owned = value; UpdateSelectables(toggle.isOn); UpdateState(); } }


    /// <summary>
    /// Locally drawn bundles count as loaded. Others are checked on disk every time this is read,
    /// and each read is logged.
    /// </summary>
    public bool resourceLoaded
    {
        get
        {
            if (bean.bundleType == ThemeBundleType.LocalDrawble)
            {
                UnityEngine.MonoBehaviour.print("resource loaded id = " + bean.id + " local");
                return true;
            }
            UnityEngine.MonoBehaviour.print("resource loaded id = " + bean.id);
            return File.Exists(ThemePathUtils.GetBundlePath(bean.id.ToString()));

        }
    }

    void Awake()
    {
        ThemeThumbLoader.instance.AddObserver(this);
        Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);
    }

    // Use this for initialization
    void Start()
    {
        ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.MainTheme, OnThumbnailCreated);

        Text text = labelCoinPrice.transform.Find("Text").GetComponent<Text>();
        text.text = bean.price.ToString();
        text.color = IsAffordable() ? Color.white : Color.red;
        // The price label's parent layout is rebuilt at once, so it is sized to the new price
        // text.
        LayoutRebuilder.ForceRebuildLayoutImmediate(text.transform.parent.GetComponent<RectTransform>());

        toggle.onValueChanged.AddListener((isOn) =>
        {
            UpdateSelectables(isOn);
            UpdateState();
        });

        UpdateSelectables(toggle.isOn);
        UpdateState();
    }

	void OnDestroy () {
        ThemeThumbLoader.instance.DeleteObserver(this);
        Prefs.Instance.RemoveOnValueChangeListener("coin", OnOwnedCoinsChange);
        if (needDestroy)
        {
            Destroy(preview.texture);
        }
	}
    public void OnUpdate(Observable o, object arg)
    {
        if (o is ThemeThumbLoader)
        {
            // arg is the theme id. Only the matching item requests its thumbnail again.
            int id = (int)arg;
            if (bean.id == id)
            {
                ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.MainTheme, OnThumbnailCreated);
            }
        }
    }

    bool IsAffordable()
    {
        return Prefs.Instance.GetInt("coin") >= bean.price;
    }

    void UpdateSelectables(bool isOn)
    {
        toggle.interactable = owned && !isOn && resourceLoaded;
        toggle.GetComponent<CanvasGroup>().blocksRaycasts = toggle.interactable;
        button.interactable = !toggle.interactable;
    }

    void OnOwnedCoinsChange(string key)
    {
        if (bean.price > 0)
        {
            Text text = labelCoinPrice.transform.Find("Text").GetComponent<Text>();
            text.color = IsAffordable() ? Color.white : Color.red;
        }
    }

    /// <summary>
    /// Unlike StoreItem, labels are not refreshed here, because none of them depend on the preview.
    /// </summary>
    public void OnThumbnailCreated(Texture2D tex, bool needDestroy)
    {
        defaultPreview.SetActive(false);

        this.needDestroy = needDestroy;
        preview.gameObject.SetActive(true);
        preview.texture = tex;
    }
    /// <summary>
    /// Owned: show owned or download depending on the bundle file. Unowned: show the price only
    /// when it is above 0.
    /// </summary>
    public void UpdateState()
    {
        if (owned)
        {
            labelOwned.SetActive(resourceLoaded);
            labelCoinPrice.SetActive(false);
            labelDownload.SetActive(!resourceLoaded);
        }
        else
        {
            labelOwned.SetActive(false);
            labelCoinPrice.SetActive(bean.price > 0);
            labelDownload.SetActive(false);
        }
    }
}
