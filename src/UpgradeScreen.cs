/*
 * Shows the upgrade tree and stats for one weapon or armor shop item. Init resolves the item's
 * upgrade data and already-bought points from the weapon or armor manager by gameId, passes them
 * to the tree and stats children, fills the name and power labels, and subscribes to the item's
 * upgrade event; OnDestroy unsubscribes. SaveUpgradePoint records a bought point only when it is
 * the start point or its parent is already bought, then refreshes the stats and tree. Controller
 * mapping exposes the tree's controlled elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeScreen : MonoBehaviour
{
	private UpgradeData							_upgrade;
	private UpgradeStats						_stats;
	private UpgradeTree							_tree;
	private SpriteText							_powerText;
	private List<String>						_upgradedItems;
	/// <summary>
	/// Placeholder item until Init replaces it; OnDestroy clears it after unsubscribing.
	/// </summary>
	private InventoryShopItem					_upgradeableShopItem									= new InventoryShopItem();
	private List<BaseControlledElement> _controlledElements;
	
	public InventoryShopItem UpgradeableShopItem
	{
		get { return _upgradeableShopItem; }
	}
	
	/// <summary>
	/// Creates an empty list on demand, so callers get a list instead of null before Init.
	/// </summary>
	public List<String> UpgradedItems
	{
		get {
			if (_upgradedItems == null) {
				_upgradedItems = new List<String>();
			}
			return _upgradedItems;
		}
	}
	
	/// <summary>
	/// For an item that is neither a weapon nor an armor, _upgrade keeps its previous value and the
	/// point list stays empty, yet the tree and stats are still initialized with them.
	/// </summary>
	public void Init(InventoryShopItem item)
	{
		_upgradedItems = new List<String>();
		_upgradeableShopItem = item;
		int itemId = int.Parse(_upgradeableShopItem.gameId);
		if (_upgradeableShopItem is WeaponShopItem)
		{
			_upgrade = Singleton.WeaponManager.GetItemUpgradeById(itemId);
			_upgradedItems = Singleton.WeaponManager.GetWeaponUpgradedPointsByWeaponID(itemId);
		}
		else
		{
			if (_upgradeableShopItem is ArmorShopItem)
			{
				_upgrade = Singleton.ArmorManager.GetItemUpgradeById(itemId);
				_upgradedItems = Singleton.ArmorManager.GetArmorUpgradedPointsByArmorID(itemId);
			}
		}
		Transform attemptButtonOffset = Utils.FindTransform(base.transform, "AttemptButtonOffset");
		_tree = base.transform.GetComponentInChildren<UpgradeTree>();
		if (_tree != null)
		{
			_tree.InitTree(_upgrade, attemptButtonOffset, this);
		}
		_stats = base.transform.GetComponentInChildren<UpgradeStats>();
		if (_stats != null)
		{
			_stats.InitStats(_upgrade, this);
		}
		Transform weaponNameText = Utils.FindTransform(base.transform, "WeaponName");
		SpriteText nameText = Utils.FindComponent<SpriteText>(weaponNameText, "Text");
		if (nameText != null)
		{
			nameText.Text = _upgradeableShopItem.LocalizatedName;
		}
		_powerText = Utils.FindComponent<SpriteText>(weaponNameText, "Power");
		// Called once directly so the power label is filled before any upgrade event fires.
		OnUpgrade(_upgradeableShopItem);
		if (_upgradeableShopItem != null)
		{
			_upgradeableShopItem.AddOnUpgradeDelegate(OnUpgrade);
		}
	}
	
	/// <summary>
	/// Must run after Init, because it reads the tree found there. It falls back to an empty list
	/// when there is no tree or the tree returns no elements.
	/// </summary>
	public void InitControlledButtons()
	{
		_controlledElements = null;
		if (_tree != null) {
			_controlledElements = _tree.ControlledElementsOnTree;
		}
		
		if (_controlledElements == null) {
			_controlledElements = new List<BaseControlledElement>();
		}
	}
	
	/// <summary>
	/// Edits go to the shared material, so every renderer using that material changes too. Every
	/// state disables the active keyword, only PASSED enables POINT_ENABLED, PASSED tints white and
	/// PASSIVE tints grey.
	/// </summary>
	public void SetUpgradeButtonState(Renderer render, UpgradeButtonStates state)
	{
		List<String> newShaderKeywords = new List<string>(render.sharedMaterial.shaderKeywords);
		switch (state)
		{
		case UpgradeButtonStates.ACTIVE:
			newShaderKeywords.Add("POINT_ACTIVE_DISABLED");
			newShaderKeywords.Remove("POINT_ACTIVE_ENABLED");
			newShaderKeywords.Add("POINT_DISABLED");
			newShaderKeywords.Remove("POINT_ENABLED");
			break;
		case UpgradeButtonStates.PASSED:
			newShaderKeywords.Add("POINT_ACTIVE_DISABLED");
			newShaderKeywords.Remove("POINT_ACTIVE_ENABLED");
			newShaderKeywords.Add("POINT_ENABLED");
			newShaderKeywords.Remove("POINT_DISABLED");
			render.sharedMaterial.SetColor("_Color", Color.white);
			break;
		case UpgradeButtonStates.PASSIVE:
			newShaderKeywords.Add("POINT_ACTIVE_DISABLED");
			newShaderKeywords.Remove("POINT_ACTIVE_ENABLED");
			newShaderKeywords.Add("POINT_DISABLED");
			newShaderKeywords.Remove("POINT_ENABLED");
			render.sharedMaterial.SetColor("_Color", new Color(0.7f, 0.7f, 0.7f, 1.0f));
			break;
		case UpgradeButtonStates.NULL:
			newShaderKeywords.Add("POINT_ACTIVE_DISABLED");
			newShaderKeywords.Remove("POINT_ACTIVE_ENABLED");
			newShaderKeywords.Add("POINT_DISABLED");
			newShaderKeywords.Remove("POINT_ENABLED");
			break;
		}
		// Assigning the array is what applies the keywords; editing the copied list alone changes
		// nothing.
		render.sharedMaterial.shaderKeywords = newShaderKeywords.ToArray();
	}
	
	/// <summary>
	/// Does nothing when the point is unknown or its parent is not yet bought. For example, with
	/// start point "A" and a point "B" whose parent is "A", buying "B" first is ignored, while
	/// buying "A" and then "B" records both.
	/// </summary>
	public void SaveUpgradePoint(String point)
	{
		UpgradePoint targetPoint = _upgrade.UpgradePoints.Find((UpgradePoint p) => { return p.StringPosition == point; });
		if (targetPoint != null)
		{
			if (targetPoint.StringPosition == _upgrade.StringStartPosition || _upgradedItems.Find((string s) => { return s == targetPoint.StringParentPosition; }) != null)
			{
				if (_upgradeableShopItem is WeaponShopItem)
				{
					Singleton.WeaponManager.AddWeaponUpgradedPointByWeaponID(_upgrade.ItemID, point);
				}
				else if (_upgradeableShopItem is ArmorShopItem)
				{
					Singleton.ArmorManager.AddArmorUpgradedPointByArmorID(_upgrade.ItemID, point);
				}
				
				if (targetPoint.Type == UpgradePointTypes.BREAKTHROUGH)
				{
					Singleton.PlayerData.PassedBreakthrough++;
				}

				// If every other point is already purchased, this purchase completes the tree and
				// reports an achievement. Any non-armor item is reported as a bureau weapon
				// upgrade.
				UpgradePoint checkPoint = _upgrade.UpgradePoints.Find((UpgradePoint p) => { return !p.GetPurhcased() && p != targetPoint; });
				if (checkPoint == null) {
					if (_upgradeableShopItem is ArmorShopItem) {
						Singleton.AchievementsManager.ArmorUpgrade(true);
					} else {
						Singleton.AchievementsManager.BureauWeaponUpgrade(true);
					}
				}

				if (_upgradedItems == null)
				{
					_upgradedItems = new List<string>();
				}
				// Keeps the local list in step with what was saved to the manager, so later parent
				// checks see this point.
				_upgradedItems.Add(point);
				if (_stats != null)
				{
					_stats.UpdateStats();
				}
				if (_tree != null)
				{
					_tree.EnablePointAfterBuy();
				}
			}
		}
	}
	
	public void EnableStats(bool enable)
	{
		_stats.gameObject.SetActive(enable);
	}
	
	public Transform GetFistPointPosition()
	{
		// Finds the tree child named after the upgrade's start position.
		return Utils.FindTransform(_tree.transform, _upgrade.StringStartPosition);
	}
	
	public Transform SelectedFirstUpgradePoint() {
		return _tree.SelectedFirstUpgradePoint();
	}
	
	private void OnUpgrade(InventoryShopItem item)
	{
		// Only weapons show power; for armor the label is left unchanged.
		if (_powerText != null && item is WeaponShopItem)
		{
			_powerText.Text = String.Format("RGBA(0.4,0.65,0.03,1){0}[#]{1}", Zenmetor.Localization.Strings.GetString("POWER: "), (item as WeaponShopItem).Power);
		}
	}
	
	void OnDestroy()
	{
		
		if (_upgradeableShopItem != null)
		{
			_upgradeableShopItem.RemoveOnUpgradeDelegate(OnUpgrade);
		}
		_upgradeableShopItem = null;
	}

	public enum UpgradeButtonStates
	{
		PASSED,
		ACTIVE,
		PASSIVE,
		NULL
	}
	
	/// <summary>
	/// Null until InitControlledButtons runs.
	/// </summary>
	public List<BaseControlledElement> OnMappingActiveElements() {
		return _controlledElements;
	}
}
