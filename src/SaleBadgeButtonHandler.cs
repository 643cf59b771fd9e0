/*
 * Keeps a sale badge alive while any given sale item is on sale, or the upgrade of a purchased
 * weapon or of any armor. It checks once per frame and destroys the badge as soon as nothing is on
 * sale, or at once when no items are given.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaleBadgeButtonHandler : MonoBehaviour
{
	private List<ISaleItem> _saleItems = new List<ISaleItem>();

	public void Init(List<ShopConfigItem> items)
	{
		if (items != null && items.Count > 0)
		{
			foreach (var item in items)
			{
				var i = item as ISaleItem;
				if (i != null)
				{
					_saleItems.Add(i);
				}
				var wItem = item as WeaponShopItem;
				var aItem = item as ArmorShopItem;
				ISaleItem upgradeItem = null;
				// A weapon's upgrade is tracked only once the weapon is purchased. An armor's
				// upgrade is tracked regardless.
				if (wItem != null && wItem.IsPurchaised())
				{
					var upgradeData = Singleton.WeaponManager.GetItemUpgradeById(wItem.Weapon.Id);
					upgradeItem = upgradeData;
				}
				else if (aItem != null)
				{
					var upgradeData = Singleton.ArmorManager.GetItemUpgradeById(aItem.Armor.Id);
					upgradeItem = upgradeData;
				}
				// Upgrade lookups that return null are skipped.
				if (upgradeItem != null)
				{
					_saleItems.Add(upgradeItem);
				}
			}
			StartCoroutine(CheckItemsOnSale());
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

	private System.Collections.IEnumerator CheckItemsOnSale()
	{
		while (true)
		{
			var saleItem = _saleItems.Find(delegate(ISaleItem item)
			{
				return item.IsOnSale();
			});
			if (saleItem == null)
			{
				DestroyBadge();
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
