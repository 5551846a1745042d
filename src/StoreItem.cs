/*
 * One store cell for a single theme bean, showing its price or win-count label, the owned or
 * download label, a lock, and a thumbnail preview. Awake subscribes to the thumbnail loader and,
 * for priced beans, to coin changes. Start requests the thumbnail and hooks the toggle.
 * UpdateSelectables and UpdateState are rerun whenever ownership, the toggle, or the bundle file
 * changes. The toggle can only be clicked once the theme is owned and present on disk; otherwise
 * the button takes the click, so the dialog can buy or download the theme.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
public class StoreItem : MonoBehaviour, Observer
{

    [HideInInspector]
	public ThemeBean bean;

    /// <summary>
    /// Backing field for owned. Set it through the property so the selectables and labels are
    /// refreshed.
    /// </summary>
    bool _owned;
	
    [SerializeField] Button _button;
	
    [SerializeField] Toggle _toggle;
	public Toggle toggle{ get { return _toggle; } }
	public Button button{ get { return _button; } }

    /// <summary>
    /// Becomes true once a thumbnail arrives. Until then, an unowned item shows no lock image.
    /// </summary>
    bool _previewLoaded = false;
	
    /// <summary>
    /// Set from the thumbnail loader's flag. It decides whether OnDestroy frees the preview
    /// texture.
    /// </summary>
    bool needDestroy;
	
    [SerializeField] GameObject labelOwned;
	
    [SerializeField] GameObject labelCoinPrice;
	
    [SerializeField] GameObject labelWinCount;
	
    [SerializeField] GameObject labelDownload;
	
    [SerializeField][FormerlySerializedAs("preview")] GameObject defaultPreview; // the color default
	
    [SerializeField][FormerlySerializedAs("imageBackground")] RawImage preview; // the preview image

    [SerializeField] Image imageLock;
	
    /// <summary>
    /// The setter reads toggle.isOn, so _toggle must already be assigned when owned is set.
    /// </summary>
    public bool owned{ get { return _owned; } set { _owned = value; UpdateSelectables(toggle.isOn); UpdateState(); } }


	// for background
	public ThemeConfigType itemType;
	/// <summary>
	/// Locally drawn bundles always count as loaded. For every other bundle, each read checks the
	/// file system for the bundle file again.
	/// </summary>
	public bool resourceLoaded {
		get {
            if (bean.bundleType == ThemeBundleType.LocalDrawble)
                return true;
			return File.Exists(ThemePathUtils.GetBundlePath(bean.id.ToString()));
		}
	}
	public static StoreItem Create (GameObject prefab, Transform parent, ThemeBean bean)
	{
        // The bean is assigned on the prefab before Instantiate, because the clone's Awake runs
        // inside Instantiate and already reads bean.
        prefab.GetComponent<StoreItem>().bean = bean;
		GameObject obj = Instantiate (prefab, parent);
		return obj.GetComponent<StoreItem> ();
	}
    private void Awake()
    {
        ThemeThumbLoader.instance.AddObserver(this);

        // Priced beans show the price, in white when affordable and red otherwise, and keep
        // tracking the coin balance. Beans with no price show "Win x/y" instead, using the saved
        // win_count and bean.winCount.
        if (bean.price > 0)
        {
            labelCoinPrice.transform.Find("Text").GetComponent<Text>().text = bean.price + string.Empty;
            labelCoinPrice.gameObject.SetActive(true);
            labelCoinPrice.transform.Find("Text").GetComponent<Text>().color = IsAffordable() ? Color.white : Color.red;
            Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);
        }
        else
        {
            labelWinCount.transform.Find("Text").GetComponent<Text>().text = string.Format("Win {0}/{1}",Prefs.Instance.GetInt("win_count"), bean.winCount + string.Empty);
            labelWinCount.gameObject.SetActive(true);
        }
    }
    // Use this for initialization
    void Start()
    {
       ThemeThumbLoader.instance.GetThumbTexture(bean, itemType, OnThumbnailCreated);

        toggle.onValueChanged.AddListener((isOn) =>
        {
            UpdateSelectables(isOn);
            UpdateState();
        });

        UpdateSelectables(toggle.isOn);
        UpdateState();

    }
    void OnDestroy()
    {
        ThemeThumbLoader.instance.DeleteObserver(this);
        // This mirrors Awake, which registers the coin listener only for priced beans.
        if (bean.price > 0)
            Prefs.Instance.RemoveOnValueChangeListener("coin", OnOwnedCoinsChange);
        if (needDestroy)
        {
            Destroy(preview.texture);
        }
    }

    bool IsAffordable()
    {
        return Prefs.Instance.GetInt("coin") >= bean.price;
    }

    void UpdateSelectables(bool isOn)
    {
        // Example: owned, not selected, bundle file missing gives a disabled toggle and an enabled
        // button, so a click goes to the dialog's download path.
        toggle.interactable = owned && !isOn && resourceLoaded;
        toggle.GetComponent<CanvasGroup>().blocksRaycasts = toggle.interactable;
        button.interactable = !toggle.interactable;
    }

    void OnOwnedCoinsChange(string key)
    {
        if (bean.price > 0)
            labelCoinPrice.transform.Find("Text").GetComponent<Text>().color = IsAffordable() ? Color.white : Color.red;
    }
    /// <summary>
    /// The loader passes the theme id as arg. Only the cell with a matching bean id asks for its
    /// thumbnail again.
    /// </summary>
    public void OnUpdate(Observable o, object arg)
    {
        if (o is ThemeThumbLoader)
        {
            int id = (int)arg;
            if (bean.id == id)
            {
                ThemeThumbLoader.instance.GetThumbTexture(bean, itemType, OnThumbnailCreated);
            }
        }
    }
    /// <summary>
    /// This rechecks the bundle file and refreshes the UI only when the file is now present. It is
    /// used after a download completes.
    /// </summary>
    public bool CheckResourceAsset()
    {

        bool result = resourceLoaded;
        if (result)
        {
            UpdateSelectables(toggle.isOn);
            UpdateState();
        }
        return result;
    }
    void OnThumbnailCreated(Texture2D tex, bool needDestroy)
    {
        defaultPreview.SetActive(false);
        preview.gameObject.SetActive(true);
        preview.texture = tex;
        this.needDestroy = needDestroy;
        _previewLoaded = true;
        UpdateState();
    }
    /// <summary>
    /// Owned: show the owned label if the file exists, otherwise show download. Unowned: show the
    /// win label only when winCount &gt; 0, the price only when price &gt; 0, and the lock once the
    /// preview has loaded.
    /// </summary>
    void UpdateState()
    {
        if (owned)
        {
            labelOwned.gameObject.SetActive(resourceLoaded);
            labelWinCount.gameObject.SetActive(false);
            labelCoinPrice.gameObject.SetActive(false);
            labelDownload.gameObject.SetActive(!resourceLoaded);
            imageLock.gameObject.SetActive(false);
        }
        else
        {
            labelOwned.gameObject.SetActive(false);
            labelWinCount.gameObject.SetActive(bean.winCount > 0);
            labelCoinPrice.gameObject.SetActive(bean.price > 0);
            labelDownload.gameObject.SetActive(false);
            imageLock.gameObject.SetActive(_previewLoaded);
        }
    }

}
