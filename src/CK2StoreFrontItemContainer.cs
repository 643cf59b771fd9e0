using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's item list: a plate (the item's prefab) per shown item of the current group, in the
/// scroll list on this object.
/// </summary>
public class CK2StoreFrontItemContainer : MonoBehaviour
{
	public float scrollTime = 0.3f;

	private ShopConfigGroup _curGroup;

	private ShopConfigGroup _previousGroup;

	private List<StoreFrontItem> _plates = new List<StoreFrontItem>();

	public ShopConfigGroup CurGroup
	{
		get
		{
			return _curGroup;
		}
	}

	private UIScrollList List
	{
		get
		{
			return GetComponent<UIScrollList>();
		}
	}

	/// <summary>
	/// Builds the group's plates unless the group is already shown.
	/// </summary>
	public void ShowGroup(ShopConfigGroup group)
	{
		_curGroup = group;
		if (_previousGroup != group)
		{
			UpdateGroup();
		}
	}

	/// <summary>
	/// The next group shown is built afresh even when it is the same one.
	/// </summary>
	public void ResetPreviousGroupe()
	{
		_previousGroup = null;
	}

	/// <summary>
	/// Rebuilds the plates of the current group, as after a purchase changed what is shown.
	/// </summary>
	public void UpdateGroup()
	{
		ClearAndDestroy();
		_previousGroup = _curGroup;
		if (_curGroup == null)
		{
			return;
		}
		foreach (ShopConfigGroup.Reference r in _curGroup.itemRefs)
		{
			if (!r.shown)
			{
				continue;
			}
			GameObject plateGO = Utils.LoadAndInstantiateAssetByPath(r.item.prefab);
			StoreFrontItem plate = plateGO.GetComponentInChildren<StoreFrontItem>();
			plate.Init(r.item);
			UIListItemContainer listItem = plateGO.GetComponent<UIListItemContainer>();
			if (listItem == null)
			{
				listItem = plateGO.AddComponent<UIListItemContainer>();
			}
			listItem.ScanChildren();
			List.AddItem(listItem);
			_plates.Add(plate);
		}
	}

	public void ClearAndDestroy()
	{
		List.ClearList(true);
		_plates.Clear();
	}

	private void ScrollToPlate(Predicate<ShopConfigItem> match)
	{
		int index = _plates.FindIndex(p => p is InventoryStoreFrontItemPlate && match(((InventoryStoreFrontItemPlate)p).Item));
		if (index >= 0)
		{
			List.ScrollToItem(index, scrollTime);
		}
	}

	/// <summary>
	/// Opens the unlocked group that shows the item, then scrolls to its plate.
	/// </summary>
	public void ScrollShopToItem(InventoryShopItem item)
	{
		ShopConfigGroup group = Singleton.ShopData.shopConfig.groups.Find(g => g.itemRefs.Exists(r => r.item == item));
		if (group != null)
		{
			ShowGroup(group);
			ScrollToPlate(shown => shown == item);
		}
	}

	public void ScrollGroupToFirstItemOfType(Type scrollTo)
	{
		ScrollToPlate(shown => shown != null && scrollTo.IsInstanceOfType(shown));
	}
}
