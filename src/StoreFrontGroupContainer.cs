/*
 * Builds one button per store group from the prefab, stacked downward under this object, and
 * routes each button's click to SelectGroup. SelectGroup stores the chosen group and asks the
 * store's item container under the same root to show it. Init can run again and selects the first
 * group when there is one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a button per store group from buttonPrefab and shows the chosen group's items in the
/// item container of the store.
/// </summary>
public class StoreFrontGroupContainer : MonoBehaviour
{
	public string buttonPrefab = "Assets/Resources/GUI/Prefabs/Store/GroupButton.prefab";

	public float buttonSpacing = 12f;

	protected List<ComboStoreFrontGroupButton> _buttons = new List<ComboStoreFrontGroupButton>();

	protected ShopConfigGroup _selectedGroup;

	public virtual void Init(List<ShopConfigGroup> groups)
	{
		// A second Init destroys the earlier buttons first, so they don't pile up.
		foreach (ComboStoreFrontGroupButton old in _buttons)
		{
			Destroy(old.gameObject);
		}
		_buttons.Clear();
		foreach (ShopConfigGroup group in groups)
		{
			GameObject go = Utils.LoadAndInstantiateAssetByPath(buttonPrefab);
			go.transform.parent = transform;
			// Each button sits buttonSpacing below the previous one: the third (count 2) at
			// spacing 12 lands at y = -24.
			go.transform.localPosition = Vector3.down * buttonSpacing * _buttons.Count;
			ComboStoreFrontGroupButton button = go.GetComponentInChildren<ComboStoreFrontGroupButton>();
			button.Init(group, this);
			button.SetOnClickDelegate(OnButtonClicked);
			_buttons.Add(button);
		}
		if (groups.Count > 0)
		{
			SelectGroup(groups[0]);
		}
	}

	protected virtual void OnButtonClicked(ComboStoreFrontGroupButton button)
	{
		SelectGroup(button.shopConfigGroup);
	}

	public virtual void SelectGroup(ShopConfigGroup group)
	{
		_selectedGroup = group;
		// Searched under the root on every call; without a container, only the selection is kept.
		CK2StoreFrontItemContainer itemContainer = transform.root.GetComponentInChildren<CK2StoreFrontItemContainer>();
		if (itemContainer != null)
		{
			itemContainer.ShowGroup(group);
		}
	}

	public ShopConfigGroup GetSelectedGroup()
	{
		return _selectedGroup;
	}
}
