/*
 * Wires a stats button for a shop item. Weapons and turrets with empty infoText switch the store
 * to the compare screen. Other items, and those with info text, open an OK popup with the item's
 * info and a stripped-down copy of its store plate, while bundles open a bundle popup instead.
 * Init must run before RenameButton, since it sets _button.
 */
using UnityEngine;
using System.Xml.Serialization;
using Zenmetor.Localization;
using LitJson;

public class StatsButtonHandler : MonoBehaviour
{
	private WeaponShopItem _weaponShopItem;
	private TurretShopItem _turretShopItem;
	private PlayerWeaponData _weapon;
	private InventoryShopItem _item;
	private UIButton _button;
	private InventoryShopItem _lastItem;

	public void Init(InventoryShopItem item)
	{
		_item = item;
		_weaponShopItem = item as WeaponShopItem;
		_turretShopItem = item as TurretShopItem;
		// A non-empty infoText sends weapons and turrets down the popup path instead of the
		// compare screen.
		if (_weaponShopItem != null && string.IsNullOrEmpty(_weaponShopItem.infoText))
		{
			Init(_weaponShopItem.Weapon);
		}
		else if (_turretShopItem != null && string.IsNullOrEmpty(_turretShopItem.infoText))
		{
			Init(_turretShopItem.Turret);
		}
		else
		{
			_button = Utils.FindComponent<UIButton>(transform, "Button");
			GUIUtils.HookButton(_button, OnStatsPressed);
		}
	}

	public void Init(PlayerWeaponData weapon)
	{
		_button = Utils.FindComponent<UIButton>(transform, "Button");
		_weapon = weapon;
		// The analytics stats event is recorded when the button is set up, not when it is pressed.
		GameAnalytics.StoreStats(_weapon.NameId);
		var storeScreen = MapFlowScript.StoreScreen;
		// With no store screen, the button is left unhooked on this path.
		if (storeScreen != null)
		{
			GUIUtils.HookScreenSwitchButton<StoreScreen, CompareItemsScreen>(_button, null, AdjustCompareItemsScreen, storeScreen.BackwarderGenerator);
		}
	}

	public void AdjustCompareItemsScreen(GameObject compareItemsScreen)
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
		var mapFlow = MapFlowScript.MapFlow;
		StartCoroutine(mapFlow.GoToView(MapFlowScript.TypeView.Statistic));
		if (_weaponShopItem != null)
		{
			_lastItem = _weaponShopItem;
		}
		else if (_turretShopItem != null)
		{
			_lastItem = _turretShopItem;
		}
		var compareScreen = compareItemsScreen.GetComponent<CompareItemsScreen>();
		if (_weaponShopItem != null)
		{
			// The item is marked discovered before the compare screen is filled with it.
			_weaponShopItem.Discover();
			compareScreen.Init(_weaponShopItem);
		}
		else if (_turretShopItem != null)
		{
			_turretShopItem.Discover();
			compareScreen.Init(_turretShopItem);
		}
		else if (_lastItem != null)
		{
			_lastItem.Discover();
			var wItem = _lastItem as WeaponShopItem;
			var tItem = _lastItem as TurretShopItem;
			if (wItem != null)
			{
				compareScreen.Init(wItem);
			}
			else if (tItem != null)
			{
				compareScreen.Init(tItem);
			}
		}
		// Every screen placement under the compare screen is pointed at the UI camera.
		foreach (var epQuad in compareScreen.GetComponentsInChildren<EZScreenPlacement>())
		{
			epQuad.RenderCamera = Singleton.UI.UICamera;
		}
	}

	public void RenameButton(string newName)
	{
		_button.GetComponent<CompositeButton>().SetCaptionText(newName);
	}
	
	private void OnStatsPressed()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
		_item.Discover();
		var isBundlePack = _item as BundleShopItem;
		if (isBundlePack == null)
		{
			var popup = PopupManager.CreateOKPopupWindow(_item.LocalizatedName, _item.GetLocalizatedInfo());
			// The popup holds two layout variants, and the text is looked up inside the one
			// matching the mission state.
			var stateName = (Utils.IsInMission) ? "InMission" : "Regular";

			var textTransform = Utils.FindTransform(Utils.FindTransform(popup.transform, stateName), "CustomText");
			var text = textTransform.GetComponent<SpriteText>();
			if (text != null)
			{
				var scaler = text.gameObject.AddComponent<TextScale>();
				scaler.maxWidth = text.maxWidth;
				// The width limit moves to TextScale and is cleared on the text, so the scaler
				// controls fitting.
				text.maxWidth = 0;
				scaler.Scale();
			}

			var item = Utils.LoadAndInstantiateAssetByPath(_item.prefab);
			var itemPlate = item.GetComponentInChildren<InventoryStoreFrontItemPlate>();
			itemPlate.Init(_item);
			// The buy, stats, equip, equipped, upgrade and sale-badge parts are removed, so the
			// copied plate is display only.
			var offset = Utils.FindTransform(item.transform, "BuyButtonOffset");
			if (offset != null)
			{
				Destroy(offset.gameObject);
			}
			offset = Utils.FindTransform(item.transform, "StatsButtonOffset");
			if (offset != null)
			{
				Destroy(offset.gameObject);
			}
			offset = Utils.FindTransform(item.transform, "EquipButtonOffset");
			if (offset != null)
			{
				Destroy(offset.gameObject);
			}
			offset = Utils.FindTransform(item.transform, "EquippedOffset");
			if (offset != null)
			{
				Destroy(offset.gameObject);
			}
			offset = Utils.FindTransform(item.transform, "UpgradeButtonOffset");
			if (offset != null)
			{
				Destroy(offset.gameObject);
			}
			offset = Utils.FindTransform(item.transform, "SaleBadgeOffset");
			if (offset != null)
			{
				Destroy(offset.gameObject);
			}
			var frame = Utils.FindTransform(item.transform, "Background").GetComponent<CompositeFrame>();
			var height = frame.height;
			var lineMargin = 2;
			item.transform.parent = textTransform;
			// This places the plate above the text and centres it. For example, a frame height of
			// 100, LineSpan of 20 and 4 lines give 100+2+40=142 up, shifted left by half the frame
			// width.
			item.transform.localPosition = Vector3.up * (height + lineMargin + text.LineSpan * text.GetDisplayLineCount() / 2) + Vector3.left * frame.width / 2;
			// The plate goes on the GUI layer so it renders with the popup.
			Utils.SetLayerToRenderers(item, Const.GUILayer);
			// The text is pushed down to make room. With a height of 100, it moves (100+2-8)/2 =
			// 47 down.
			textTransform.localPosition += (Vector3.down * (height + lineMargin - 8) / 2);
		}
		else
		{
			PopupManager.CreateBundlePackPopup(isBundlePack);
		}
	}
}
