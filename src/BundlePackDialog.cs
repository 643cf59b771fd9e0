/*
 * Dialog that lists the items of a bundle and offers a buy button for the whole bundle. Init fills
 * the title and scroll list from the bundle's visible item refs. It then hands the bundle to the
 * buy button and subscribes the caller's onBuy to its purchase event, which OnDestroy removes.
 */
using UnityEngine;

public class BundlePackDialog : MonoBehaviour {

    private BuyEquipEquippedHandler _buyEquipHandler;

    private GUIUtils.ButtonDelegate _buyDelegate;

    public void Init(BundleShopItem item, GUIUtils.ButtonDelegate onBuy) {

        // Init title
        SpriteText buyText = Utils.FindComponent<SpriteText>(transform, "TitleText");
        buyText.Text = Zenmetor.Localization.Strings.GetString(item.NameId);

        UIScrollList scroll = Utils.FindComponent<UIScrollList>(transform, "ItemsList");

        foreach (ShopConfigGroup.Reference itemRef in item.ItemRefs) {
            GameObject plateGO = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/ItemFromBundlePlate.prefab");
            InventoryStoreFrontItemPlate itemPlate = plateGO.GetComponent<InventoryStoreFrontItemPlate>();
            // Each plate comes from the shared prefab and is initialised with the bundled item.
            itemPlate.Init(itemRef.item, false, false);
            UIListItemContainer listItemContainer = plateGO.AddComponent<UIListItemContainer>();
            listItemContainer.ScanChildren();
            scroll.AddItem(listItemContainer);
            scroll.UpdateCamera();
        }

        _buyDelegate = onBuy;

        // Init buyButton
        BuyEquipEquippedHandler buyButton = Utils.FindComponent<BuyEquipEquippedHandler>(transform, "BuyButton");
        _buyEquipHandler = buyButton;
        buyButton.Init(item, null);
        buyButton.AddItemPurchaisedDelegate(_buyDelegate);
    }

    private void OnDestroy() {
        if (_buyEquipHandler != null) {
            // Removes the same delegate that Init added, so the button stops calling back into
            // this destroyed dialog.
            _buyEquipHandler.RemoveItemPurchaisedDelegate(_buyDelegate);
        }
    }
}
