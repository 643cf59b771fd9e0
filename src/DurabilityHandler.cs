/*
 * Sizes a durability fill bar from either an armor item's durability or a fixed value, and hides
 * the bar when durability is negative. For armor, ShowDurability is registered as a purchase
 * callback in Init and removed in OnDestroy, so the bar refreshes when the item is bought.
 */
using UnityEngine;

public class DurabilityHandler : MonoBehaviour
{
    private ArmorShopItem _armorShopItem;
    private float _durability = -1;
    private float _fullWidth = -1;

    public void Init(InventoryShopItem item)
    {
        _armorShopItem = item as ArmorShopItem;

        if (_armorShopItem != null)
        {
            _armorShopItem.AddOnPurchaseDelegate(ShowDurability);
        }

        // An unpurchased or lab-won item hides the bar. A purchased item that is not armor also
        // ends hidden, since its durability stays at -1.
        if (item.IsPurchaised() && !item.winOnLab)
        {
            ShowDurability(item);
        }
        else
        {
            gameObject.SetActiveRecursively(false);
        }
    }
    public void Init(float durability)
    {
        _durability = durability;

        ShowDurability(null);
    }

    private void ShowDurability(InventoryShopItem item)
    {
        if (_armorShopItem != null)
        {
            // An armor item overrides any value passed to Init(float).
            _durability = _armorShopItem.Durability;
        }

        if (_durability < 0)
        {
            gameObject.SetActiveRecursively(false);
        }
        else
        {
            gameObject.SetActiveRecursively(true);

            PackedSprite durability = Utils.FindComponent<PackedSprite>(transform, "Fill");
            if (_fullWidth < 0)
            {
                _fullWidth = durability.width;
            }
            float width = _fullWidth;
            // The width is multiplied by the durability fraction. For example, 100 wide at 0.5
            // gives 50. The full width is taken on the first call, so repeated calls give the same size.
            durability.SetSize(width * _durability , durability.height);
        }
    }

    private void OnDestroy()
    {
        if (_armorShopItem != null)
        {
            _armorShopItem.RemoveOnPurchaseDelegate(ShowDurability);
        }
    }

}
