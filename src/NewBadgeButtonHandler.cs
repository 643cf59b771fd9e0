/*
 * Keeps a "new" badge alive while any of the given inventory items still reports itself as new. It
 * checks once per frame and destroys the badge object as soon as none do, or at once when no items
 * are given.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewBadgeButtonHandler : MonoBehaviour
{
	private List<InventoryShopItem> _newItems = new List<InventoryShopItem>();

	public void Init(List<ShopConfigItem> items)
	{
		if (items != null && items.Count > 0)
		{
			foreach (var item in items)
			{
				var i = item as InventoryShopItem;
				if (i != null)
				{
					_newItems.Add(i);
				}
			}
			// If no entry is an InventoryShopItem, the list stays empty and the first check
			// destroys the badge.
			StartCoroutine(CheckExistingNewItems());
		}
		else
		{
			DestroyBadge();
		}
	}

	private void DestroyBadge()
	{
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}

	private System.Collections.IEnumerator CheckExistingNewItems()
	{
		while (true)
		{
			var newItem = _newItems.Find(delegate(InventoryShopItem item)
			{
				return item.IsNewItem();
			});
			if (newItem == null)
			{
				DestroyBadge();
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
