/*
 * Drives the store screen: it points its screen-placement components at a camera, removes other
 * item screens, initializes the store front view from the shop config and picks which group to
 * show. Static fields remember the last non-bank group and its fold state across instances.
 * SaveLastGroup writes them on destroy and when switching to the bank group, and Init reads them
 * back. Back navigation uses a delegate that re-runs Init on a new screen and reselects the group
 * captured when the delegate was built. Controller mapping turns every UIButton in the scene into
 * a controlled element bound to one action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StoreScreen : MonoBehaviour
{
	/// <summary>
	/// Static so the fold state outlives this instance; only SaveLastGroup sets it and only Init
	/// reads it.
	/// </summary>
	private static bool _isFolding						= false;
	private readonly string BANK_GROUP_NAME				= "bank";
	/// <summary>
	/// Single mapping: action A in the Down state maps to "Click" for each button gathered in
	/// OnMappingActiveElements.
	/// </summary>
	private readonly List<ControllerManager.MappingInfo> _mappingInfo	= new List<ControllerManager.MappingInfo>() {
			new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "Click", "Click")
		};
	
	/// <summary>
	/// Id of the last selected non-bank group. It stays null until SaveLastGroup first stores a
	/// group, and while it is null Init restores nothing.
	/// </summary>
	private static string _lastGroupName				= null;
	
	/// <summary>
	/// Binds every placement, including ones on inactive children, to the camera of the object
	/// named "BackgroundCamera". ReplaceScreen later moves them to the UI camera.
	/// </summary>
	void Awake()
	{
		Camera _bgCamera = GameObject.Find("BackgroundCamera").camera;
		EZScreenPlacement[] screens = GetComponentsInChildren<EZScreenPlacement>(true);
		foreach (EZScreenPlacement screen in screens)
		{
			screen.renderCamera = _bgCamera;
		}
	}

	public void ReplaceScreen()
	{
		EZScreenPlacement[] screens = GetComponentsInChildren<EZScreenPlacement>(true);
		foreach (EZScreenPlacement screen in screens)
		{
			screen.renderCamera = Singleton.UI.UICamera;
			// UpdateCamera runs here but not in Awake, so each placement recomputes against the
			// newly assigned UI camera.
			screen.UpdateCamera();
		}
	}
	
	/// <summary>
	/// Compare and upgrade screens found in the scene are destroyed before the view is built and a
	/// group is chosen. A forced tutorial purchase takes priority over everything else: it selects
	/// "machine_guns" and ignores both shouldOpenCombo and the saved group.
	/// </summary>
	public void Init(bool shouldOpenCombo)
	{
		CompareItemsScreen compareScreen = FindObjectOfType(typeof(CompareItemsScreen)) as CompareItemsScreen;
		if (compareScreen != null)
		{
			DestroyImmediate(compareScreen);
		}
		UpgradeScreen upgradeScreen = FindObjectOfType(typeof(UpgradeScreen)) as UpgradeScreen;
		if (upgradeScreen != null)
		{
			DestroyImmediate(upgradeScreen);
		}
		GetComponent<StoreFrontView>().Init(Singleton.ShopData.shopConfig);
		//Force set GUI layer to all store controls
		Utils.SetLayerToRenderers(gameObject, Const.GUILayer);
		if (TutorialHelper.IsForcingPurchase)
		{
			SelectGroupByName("machine_guns");
		}
		else
		{
			if (shouldOpenCombo)
			{
				OpenCombo();
			}
			// Restoring the saved group unfolds the combo container only if it was not folded when
			// saved. For example, with a saved _isFolding of false, Unfold runs even when
			// shouldOpenCombo is false.
			if (_lastGroupName != null)
			{
				SelectGroupByName(_lastGroupName);
				if (!_isFolding) {
					GetComponentInChildren<ComboStoreFrontGroupContainer>().Unfold();
				}
			}
		}
	}
	
	public void OpenCombo() {
		GetComponentInChildren<ComboStoreFrontGroupContainer>().Unfold();
	}
	public void ResetPreviousGroup() {
		GetComponentInChildren<CK2StoreFrontItemContainer>().ResetPreviousGroupe();
	}
	/// <summary>
	/// Unknown names are ignored: when FindGroup returns null, the current selection stays as it
	/// is.
	/// </summary>
	public void SelectGroupByName(string name)
	{
		StoreFrontView shopView = GetComponent<StoreFrontView>();
		ShopConfigGroup group = shopView.shopConfig.FindGroup(name);
		if (group != null)
		{
			shopView.groupContainer.SelectGroup(group);
		}
	}
	
	public void ScrollToItem(InventoryShopItem item)
	{
		CK2StoreFrontItemContainer itemContainer = FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
		itemContainer.ScrollShopToItem(item);
		// Syncs the selected group tab to whichever group the container ends on after scrolling.
		GetComponent<StoreFrontView>().groupContainer.SelectGroup(itemContainer.CurGroup);
	}
	
	public void ScrollGroupToFirstItemOfType(Type scrollTo) {
		CK2StoreFrontItemContainer itemContainer = FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
		itemContainer.ScrollGroupToFirstItemOfType(scrollTo);
	}
	
	/// <summary>
	/// Saves first so that the bank group itself never becomes the remembered group.
	/// </summary>
	public void SelectCurrencyGroup()
	{
		SaveLastGroup();
		SelectGroupByName(BANK_GROUP_NAME);
	}
	
	public bool IsCurrentGroupCurrency()
	{
		return GetCurrentGroupConfig().id.Equals(BANK_GROUP_NAME);
	}

	public ShopConfigGroup GetCurrentGroupConfig() {
		return GetComponent<StoreFrontView>().groupContainer.GetSelectedGroup();
	}
	/// <summary>
	/// The selected group is captured when the delegate is built, not when it runs. The delegate
	/// calls Init(false) on the target screen and then overrides whatever group Init restored.
	/// </summary>
	public GUIUtils.Backwarder BackwarderGenerator()
	{
		StoreFrontView shopView = GetComponent<StoreFrontView>();
		ShopConfigGroup selectedGroup = shopView.groupContainer.GetSelectedGroup();
		return delegate(GameObject storeScreen) 
		{
			StoreScreen backscreen = storeScreen.GetComponent<StoreScreen>();
			backscreen.Init(false);
			StoreFrontView backShopView = storeScreen.GetComponent<StoreFrontView>();
			backShopView.groupContainer.SelectGroup(selectedGroup);
		};
	}
	
	private void SaveLastGroup()
	{
		ShopConfigGroup bankGroup = GetComponent<StoreFrontView>().shopConfig.FindGroup(BANK_GROUP_NAME);
		ShopConfigGroup curGroup = GetComponent<StoreFrontView>().groupContainer.GetSelectedGroup();
		// Nothing is saved while the bank group is selected, so returning from the bank restores
		// the group shown before it. When there is no combo container, the fold state is stored as
		// folded.
		if (bankGroup != curGroup)
		{
			_lastGroupName = curGroup.id;
			ComboStoreFrontGroupContainer container = GetComponentInChildren<ComboStoreFrontGroupContainer>();
			if (null != container)
			{
				_isFolding = container.IsFolding();
			}
			else
			{
				_isFolding = true;
			}
		}
	}
	
	void OnDestroy()
	{
		SaveLastGroup();
	}
	
	public ShopConfigGroup GetSelectedGroup()
	{
		return GetComponentInChildren<ComboStoreFrontGroupContainer>().GetSelectedGroup();
	}
	
	public void OpenStoreFromFlow()
	{
		ComboStoreFrontGroupContainer containder = GetComponentInChildren<ComboStoreFrontGroupContainer>();
		if (containder != null && containder.IsFolding())
		{
			GetComponentInChildren<ComboStoreFrontGroupContainer>().Unfold();
		}
	}
	
	/// <summary>
	/// Collects every UIButton in the scene, not only this screen's children, keyed by button name,
	/// and converts them using the single mapping above.
	/// </summary>
	public List<BaseControlledElement> OnMappingActiveElements() {
		List<BaseControlledElement> element = new List<BaseControlledElement>();
		List<StringControlledElement> list = new List<StringControlledElement>();
		
		Debug.Log("======================================== StoreScreen.OnMappingActiveElements");
		//Find buttons group
		foreach (UIButton groupButton in FindObjectsOfType(typeof(UIButton))) {
			Debug.Log("======================================== StoreScreen.OnMappingActiveElements(): groupButton.button = " + groupButton.name);
			list.Add(new StringControlledElement(groupButton.name, groupButton));
		}
		
		element = ControllerManager.ParseListToControlledElements (list, _mappingInfo);
		return element;
	}
}
