/*
 * A shop dialog for one theme config type (itemType), which lists "hot", "new" and "all" sections
 * from ThemeStore data. When no network manifest has been loaded, Start hides hot/new, shows the
 * no-connection panel, and fills only "all". Each section keeps an id-to-cell dictionary, so a
 * refresh reuses existing cells. Because one theme can appear in several sections, selection,
 * ownership and file checks are applied to all three dictionaries. A button click leads to
 * purchase or download. Turning a toggle on applies the theme through GameTheme, and
 * manuallyChangeToggle stops programmatic toggle changes from applying it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class StoreResourceDialog : DialogController {
	[SerializeField] ScrollRect scrollView;

	[SerializeField] Text textOwnedCoin;

	// ============================================
	
	[SerializeField] GameObject optionPrefab;

	[SerializeField] GameObject tagHot;
	[SerializeField] GameObject tagNew;
	[SerializeField] GameObject tagAll;

	// start item container
	[SerializeField] GameObject itemsHotContainer;
	[SerializeField] GameObject itemsNewContainer;
	[SerializeField] GameObject itemsAllContainer;
	[SerializeField] GameObject panelNoConnection;
	// store item type
	[SerializeField] ThemeConfigType itemType;

	/// <summary>
	/// Theme id to cell for each section. Entries are added when cells are created and are never
	/// removed, so later rebuilds reuse the same GameObjects.
	/// </summary>
	Dictionary<int, GameObject> itemsHot = new Dictionary<int, GameObject>();
	Dictionary<int, GameObject> itemsNew = new Dictionary<int, GameObject>();
	Dictionary<int, GameObject> itemsAll = new Dictionary<int, GameObject>();
	// end

	ActionRun animate;

	/// <summary>
	/// isRefreshing and refreshTime together throttle OnClickRefresh.
	/// </summary>
	bool isRefreshing;
	float refreshTime;

	/// <summary>
	/// This is true only while SelectItemOfId sets toggle.isOn, so OnToggleResourceOption can
	/// ignore those changes.
	/// </summary>
	bool manuallyChangeToggle;

	// ============================================
	void Awake () {
		// The balance is shown at once and kept in sync through the "coin" listener, which
		// OnDestroy removes.
		textOwnedCoin.text = Prefs.Instance.GetInt("coin").ToString();
		Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);

		BannerManager.GetInstance ().InjectEvent (BannerManager.SourceEvent.DialogShown);
	}

	protected override void OnDestroy ()
	{
		Prefs.Instance.RemoveOnValueChangeListener ("coin", OnOwnedCoinsChange);

		BannerManager.GetInstance ().InjectEvent (BannerManager.SourceEvent.DialogHide);
		// This unregisters the callback that Start registers.
		ThemeStore.Instance.UnregisterRefreshCallback (itemType, OnRefreshFinished);
		base.OnDestroy ();
	}
	protected override void Start ()
	{
		// The network manifest decides the layout. Without it, only the "all" section is built.
		if (!HasDownloadedManifest ()) {
			ShowNoConnection();
		} else {
			ShowAllItems ();	
		}
		

		base.Start ();
		AppUtils.UACTrackEvent ("solitaire_shop_enter");
		ThemeStore.Instance.RegisterRefreshCallback (itemType, OnRefreshFinished);
	}


    bool HasDownloadedManifest() {
		return GetResourceData().hasLoadNetData;
	}
	void ShowNoConnection () {
		UpdateHotNewAsNoConnection ();

        // load from local xml
        UpdatePanelAll();

		scrollView.verticalNormalizedPosition = 1;
	}

	void ShowAllItems () {
        UpdatePanelHot ();
		UpdatePanelNew ();
		UpdatePanelAll ();
		scrollView.verticalNormalizedPosition = 1;
	}
	void UpdateHotNewAsNoConnection(){
		tagHot.SetActive (false);
		tagNew.SetActive (false);

		itemsHotContainer.SetActive (false);
		itemsNewContainer.SetActive (false);
		panelNoConnection.SetActive (true);
	}

	/// <summary>
	/// Detaches the current children, then re-parents the reused and new cells in dataList order,
	/// so the panel follows the data order. Every listed cell is first deselected, and the
	/// currently applied id is selected last. When dataList is null, no cells are added and only
	/// that selection step runs. Returns the cells placed in the panel.
	/// </summary>
	List<GameObject> UpdatePanel(Transform parent, List<ThemeBean> dataList, Dictionary<int, GameObject> itemsDict){
		List<GameObject> itemsToAdd = new List<GameObject>();

		if (dataList != null) {
			// clear old
			parent.DetachChildren ();
			
			// create items
			for (int i = 0; i < dataList.Count; i ++) {
				if (itemsDict.ContainsKey(dataList[i].id)) {
					itemsToAdd.Add(itemsDict[dataList[i].id]);
				}else{
					GameObject obj = CreateResourceOption (dataList[i], parent);
					itemsDict.Add(dataList[i].id, obj);
					itemsToAdd.Add(obj);
				}
				SelectItemOfId(dataList[i].id, false, itemsDict);
			}
		}

		foreach (GameObject obj in itemsToAdd) {
			obj.transform.SetParent(parent);
		}
		GridLayoutGroup gridLayout = parent.GetComponent<GridLayoutGroup>();
		if (gridLayout != null &&itemsToAdd.Count > 0) {
			float panelWith =  gridLayout.GetComponent<RectTransform>().rect.width;
			float cellItemWidth = gridLayout.cellSize.x;
			// Columns per row: floor((width - padLeft - padRight + spacing) / (cell + spacing)).
			// Example: width 1000, padding 20+20, spacing 20, cell 220 gives floor(980/240) = 4.
			// With 2 items, 2 "Blank" cells are added, so the first row holds 4 cells.
			int horizontalNum = Mathf.FloorToInt((panelWith - (gridLayout.padding.left + gridLayout.padding.right) + gridLayout.spacing.x) / (cellItemWidth + gridLayout.spacing.x));
			for (int i = itemsToAdd.Count; i < horizontalNum; ++i) {
				var go = new GameObject ("Blank");
				RectTransform rectTransform = go.AddComponent<RectTransform> ();
				rectTransform.anchorMin = rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
				rectTransform.offsetMin = new Vector2 (0, 0);
				rectTransform.offsetMax = gridLayout.cellSize;
				go.transform.SetParent(gridLayout.transform);
			}
		}
		// The applied id is stored as a string, so it is parsed to int here.
		SelectItemOfId(int.Parse(GameTheme.instance.GetAppliedID(itemType)),true, itemsDict);

		return itemsToAdd;
	}
	// =========== panelAll start ================
	void UpdatePanelAll(){
		
		var datalist = GetResourceData ().allList;
		UpdatePanel(itemsAllContainer.transform, datalist, itemsAll);
	}
	// ===========  panelAll end ================

	// =========== panelHot start ================
	void UpdatePanelHot () {
		// Reached only from ShowAllItems, so a successful refresh also hides the no-connection
		// panel.
		panelNoConnection.SetActive(false);

		var datalist = GetResourceData ().hotList;

		string tmpLog = "itemType = " + itemType + "UpdatePanelHot "; 
		foreach (var bean in datalist) {
			tmpLog += "\n id = " + bean.id;
		}
		Debug.Log (tmpLog);

		int count = UpdatePanel (itemsHotContainer.transform, datalist, itemsHot).Count;
		// The tag and container are hidden when the hot list yields no cells.
		tagHot.SetActive (count > 0);
		itemsHotContainer.SetActive (count > 0);
	}
	// ===========  panelHot end ================

	// =========== panelNew start ================
	void UpdatePanelNew () {
		tagNew.SetActive(true);
		var datalist = GetResourceData ().newList;
		int count = UpdatePanel (itemsNewContainer.transform, datalist, itemsNew).Count;
		tagNew.SetActive (count > 0);
		itemsNewContainer.SetActive (count > 0);
	}
	// ===========  panelNew end ================
	public void OnClickRefresh () {
		// A new request is allowed when none is pending, or 5 seconds after the last one, so a
		// missing callback cannot block refresh forever. Example: a request at t=100 means a click
		// at 103 is ignored and a click at 105 goes through.
		if (!isRefreshing || refreshTime + 5f <= Time.realtimeSinceStartup) {
			if( AppUtils.IsNetworkConnected() ){
				ThemeStore.Instance.RequestRefresh (itemType);
				isRefreshing = true;
				refreshTime = Time.realtimeSinceStartup;
			} else {
				AppUtils.SendHostMessage(GameConstants.MSG_SHOW_TOAST, 0, 0, "No network, connect your device to 3G or Wi-Fi");
			}
			// This event is sent for every accepted click, even when offline.
			AppUtils.Upload101WithEntrance ("solitaire_theme_refresh", string.Empty, "1");
		}
	}

	void OnRefreshFinished () {

		isRefreshing = false;

		var data = GetResourceData ();

		// Null data means the refresh failed, so a toast is shown and the current panels stay as
		// they are.
		if (data != null) {
			ShowAllItems ();			
		} else {
			AppUtils.SendHostMessage(GameConstants.MSG_SHOW_TOAST, 0, 0, "Connection failed, please try again later.");
		}
	}

	public void OnClickCoins () {
		// animate is non-null during the show or dismiss slide, and coin clicks are ignored then.
		if (animate == null) {
			DialogCoinsController.Show ();
			AppUtils.Upload101WithEntrance ("solitaire_coin", string.Empty, "1");
		}
	}


	GameObject CreateResourceOption (ThemeBean bean, Transform parent) {
		StoreItem opt = StoreItem.Create (optionPrefab, parent, bean);
		// isOn is cleared before owned is set, because the owned setter computes interactivity
		// from toggle.isOn.
		opt.toggle.isOn = false;
        opt.owned = OwnedItems.GetInstance().GetOwnedCount(bean.id) > 0;

		// The toggle applies the theme, and the button handles purchase or download. StoreItem
		// also adds its own toggle listener in Start.
		opt.toggle.onValueChanged.AddListener ((isOn) => {
			OnToggleResourceOption (bean, isOn, opt);	
		});

		opt.button.onClick.AddListener (() => {
			OnClickResourceOption (bean, opt);
		});

		return opt.gameObject;
	}

	/// <summary>
	/// Rechecks the bundle file for this id's cell in one section. Ids that are absent are ignored.
	/// </summary>
	void CheckItemResrouceOfId(int id , Dictionary<int, GameObject> itemsDict)
	{
		GameObject go = null;

		if (itemsDict.TryGetValue (id, out go)) {
			StoreItem opt = go.GetComponent<StoreItem>();
			opt.CheckResourceAsset();
		}
	}
	/// <summary>
	/// Marks one section's cell as owned, which refreshes its labels and selectables through the
	/// owned setter.
	/// </summary>
	void SetOwnItemOfId(int id, Dictionary<int, GameObject> itemsDict){
		GameObject go = null;
		if (itemsDict.TryGetValue (id, out go)) {
			StoreItem opt = go.GetComponent<StoreItem>();
			opt.owned = true;
		}
	}
	/// <summary>
	/// Sets the toggle without triggering OnToggleResourceOption, then repeats StoreItem's
	/// interactivity rule: owned, not selected, and bundle present. Does nothing if the id is not
	/// in this dictionary.
	/// </summary>
	void SelectItemOfId (int id, bool value, Dictionary<int, GameObject> itemsDict) {
		Debug.Log("SelectedItemOfId -> pass id  = " +  id + " item type = " + itemType.ToString() + " ThemeConfig id = " + GameTheme.instance.GetAppliedID(itemType));
		GameObject go = null;

        if (itemsDict.TryGetValue(id, out go))
        {
            var toggle = go.GetComponent<StoreItem> ().toggle;

            manuallyChangeToggle = true;
            toggle.isOn = value;
            manuallyChangeToggle = false;

            bool shouldBeInteractable = !value;
            bool owned = go.GetComponent<StoreItem>().owned;

            toggle.interactable = owned && shouldBeInteractable && go.GetComponent<StoreItem>().resourceLoaded;
        }
	}

	// ===========  DownloadResourceAndUse start - =============
	void DownloadResourceAndUse (ThemeBean bean) {
		// Offline, only a toast is shown and nothing is downloaded.
		if (AppUtils.IsNetworkConnected ()) {

			GameObject prefab = DialogManager.Instance.LoadDialog ("DialogDownloadProgress");
			// When the download succeeds the theme is applied and every panel copy of the item
			// checks the file again; a failed download leaves the theme as it was.
			var controller = new WeakReference( DialogManager.Instance.ShowDialog  (prefab) as DialogDownloadProgressController); 
			(controller.Target as DialogDownloadProgressController).themeBean = bean;
			(controller.Target as DialogDownloadProgressController).onTaskComplete = (dialogController, task) => {
					// The theme is applied only when the asset check finds the download. Otherwise
					// the callback returns early.
					if (!AssetBundleUtils.CheckIfAssetDownloaded (bean))
						return;
					OnToggleResourceOption (bean, true, null);
					CheckItemResrouceOfId(bean.id, itemsAll);
					CheckItemResrouceOfId(bean.id, itemsHot);
					CheckItemResrouceOfId(bean.id, itemsNew);
				};
		} else {
			AppUtils.SendHostMessage(GameConstants.MSG_SHOW_TOAST, 0, 0, "No network, connect your device to 3G or Wi-Fi");
		}
	}
	/// <summary>
	/// Only toggling on has an effect; toggle-off events do nothing here.
	/// </summary>
	void OnToggleResourceOption (ThemeBean bean, bool isOn, StoreItem opt) {
		if (manuallyChangeToggle)
			return;

		if (isOn) {
			// unselect last selected item
			int lastThemeID = int.Parse (GameTheme.instance.GetAppliedID (itemType));
			SelectItemOfId (lastThemeID, false, itemsHot);
			SelectItemOfId (lastThemeID, false, itemsNew);
			SelectItemOfId (lastThemeID, false, itemsAll);
			// select current new item
			SelectItemOfId (bean.id, true, itemsHot);
			SelectItemOfId (bean.id, true, itemsNew);
			SelectItemOfId (bean.id, true, itemsAll);

			//apply
			string uploadEvent = string.Empty;
			// Other item types leave uploadEvent empty, so no event is uploaded for them.
			switch (itemType) {
			case ThemeConfigType.Backdrop:
				uploadEvent = "solitaire_background_use";
				break;
			case ThemeConfigType.CardBack:
				uploadEvent = "solitaire_cardback_use";
				break;
			case ThemeConfigType.CardFace:
				uploadEvent = "solitaire_cardface_use";
                break;
            }

            GameTheme.instance.ChangeConfig(itemType, "" + bean.id);
            if (!string.IsNullOrEmpty(uploadEvent))
                AppUtils.Upload101WithTab(uploadEvent, string.Empty, bean.tab);
		}
	}

	void OnClickResourceOption (ThemeBean bean, StoreItem opt) {
		
		// An owned item whose file exists needs nothing here, because its toggle handles
		// selection. Unowned items with no price, which are unlocked by win count, are also
		// ignored.
		if (opt.owned) {
			if (!opt.resourceLoaded) {
				DownloadResourceAndUse (bean);
			}
		}
		else if (bean.price > 0) {
			PurchaseResourceOption (bean, opt);
		}
	}

	void PurchaseResourceOption (ThemeBean bean, StoreItem opt) {
        // If ConsumeCoins fails, nothing changes.
        bool succeed = ResourceController.GetInstance().ConsumeCoins(bean.price);
		if (succeed) {
			// Ownership is saved to prefs first, then every section's copy of the cell is marked
			// as owned.
			OwnedItems.GetInstance ().SetOwnedCount (bean.id, 1);
			OwnedItems.GetInstance ().OutputToPrefs ();
			Prefs.Instance.Save ();

            SetOwnItemOfId(bean.id, itemsHot);
            SetOwnItemOfId(bean.id, itemsNew);
            SetOwnItemOfId(bean.id, itemsAll);

			string uploadEvent = string.Empty;
			switch (itemType) {
                case ThemeConfigType.Backdrop:
                    uploadEvent = "solitaire_background_unlock";
                    break;
                case ThemeConfigType.CardBack:
                    uploadEvent = "solitaire_cardback_unlock";
                    break;
                case ThemeConfigType.CardFace:
                    uploadEvent = "solitaire_cardface_unlock";
                    break;
				default :
               		break;
			}
            if (!string.IsNullOrEmpty(uploadEvent))
                AppUtils.Upload101(uploadEvent, string.Empty, "1", bean.tab, true);
			
			if (itemType == ThemeConfigType.Backdrop) {
				AppUtils.UACTrackEvent ("solitaire_background_unlock");
			}

			// unlocked
			if (opt.resourceLoaded) {
				OnToggleResourceOption (bean, true, null);
			} else {
				DownloadResourceAndUse (bean);
			}
		}
	}
	// ===========  DownloadResourceAndUse end - =============

	void OnOwnedCoinsChange (string key) {
		textOwnedCoin.text = Prefs.Instance.GetInt("coin").ToString ();
	}

	protected override void AnimateShow () {
		Vector3 position = transform.position;
		RectTransform rectTransform = GetComponent<RectTransform> ();
		float width = rectTransform.rect.width;
		// Moves the rect right by its own width, then animates it back to the saved position over
		// 0.25 s.
		rectTransform.offsetMin = new Vector2 (rectTransform.offsetMin.x + width, rectTransform.offsetMin.y);
		rectTransform.offsetMax = new Vector2 (rectTransform.offsetMax.x + width, rectTransform.offsetMax.y);

		animate = new ActionRunMoveTo (this, transform, position, 0.25f);
		animate.doneCallback = (control) => { 
			animate = null;
			OnDialogEventImpl(EventType.AnimateShowFinish);
		};
		animate.Run ();
	}

	protected override void AnimateDismiss () {
		RectTransform rectTransform = GetComponent<RectTransform> ();
		float width = rectTransform.rect.width;
		Canvas canvas = GetComponentInParent<Canvas> ();
		// The target x is shifted right by the rect width divided by the canvas
		// referencePixelsPerUnit.
		Vector3 position = new Vector3 (transform.position.x + (width / canvas.referencePixelsPerUnit), transform.position.y, transform.position.z);

		animate = new ActionRunMoveTo (this, transform, position, 0.25f);
		animate.doneCallback = (control) => {
			animate = null;
			OnDialogEventImpl(EventType.AnimateDismissFinish);
		};
		OnDialogEventImpl(EventType.AnimateDismissStart);

		animate.Run ();
	}

	/// <summary>
	/// All sections read from the ThemeStore data for this dialog's itemType.
	/// </summary>
	public ThemeBeanResult GetResourceData(){
		return ThemeStore.Instance.GetResourceData (itemType);
		
	}
}
