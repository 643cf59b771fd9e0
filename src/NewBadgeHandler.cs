/*
 * Destroys its own GameObject once the given inventory item is bought or discovered. Init
 * registers purchase and discover handlers on the item. OnDestroy unregisters them, so the item
 * stops calling back into a destroyed badge. An item that is not an InventoryShopItem registers
 * nothing.
 */
using UnityEngine;

using Zenmetor.Localization;

public class NewBadgeHandler : MonoBehaviour
{	
	private InventoryShopItem _inventoryShopItem;		// Ref to something from hierarchie
	
	public NewBadgeHandler() {}
	
	public void Init(ShopConfigItem item, Transform plate)
	{
		_inventoryShopItem = item as InventoryShopItem;
				
		if (_inventoryShopItem != null)
		{
			_inventoryShopItem.AddOnPurchaseDelegate(OnPurchase);
			_inventoryShopItem.AddOnDiscoverDelegate(OnDiscover);

			// For a QuadzookaShopItem, every QuadzookaShopItem in every non-null shop config group
			// is hooked as well, so buying or discovering any of them removes the badge.
			if (_inventoryShopItem is QuadzookaShopItem)
			{
				foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
				{					
					if (group != null)
					{
						foreach (ShopConfigGroup.Reference item2 in group.itemRefs)
						{
							QuadzookaShopItem quadItem = item2.item as QuadzookaShopItem;

							if (quadItem != null)
							{
								quadItem.AddOnPurchaseDelegate(OnPurchase);						
								quadItem.AddOnDiscoverDelegate(OnDiscover);
							}
						}				
					}
				}
			}
		}
	}
	
	private void OnDestroy()
	{
		if (_inventoryShopItem != null)
		{
			_inventoryShopItem.RemoveOnPurchaseDelegate(OnPurchase);
			_inventoryShopItem.RemoveOnDiscoverDelegate(OnDiscover);

			// Repeats Init's walk over the shop config groups and unhooks each QuadzookaShopItem
			// it finds.
			if (_inventoryShopItem is QuadzookaShopItem)
			{
				foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
				{					
					if (group != null)
					{
						foreach (ShopConfigGroup.Reference item in group.itemRefs)
						{
							QuadzookaShopItem quadItem = item.item as QuadzookaShopItem;

							if (quadItem != null)
							{
								quadItem.RemoveOnPurchaseDelegate(OnPurchase);						
								quadItem.RemoveOnDiscoverDelegate(OnDiscover);
							}
						}				
					}
				}
			}
		}
	}
	
	private void OnPurchase(InventoryShopItem item)
	{
		DestroyBadge();
	}
	
	private void OnDiscover(InventoryShopItem item)
	{
		DestroyBadge();
	}
	
	private void DestroyBadge()
	{
		if (gameObject != null)
		{
			GameObject.DestroyObject(gameObject);
		}
	}
}
