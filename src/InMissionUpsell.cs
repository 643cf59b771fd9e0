/*
 * Shows a one-item sale popup during a mission. Init creates a popup scaled to zero and records
 * this object as the live instance, so Exist reports true. It then fills the discount, title and
 * badge texts and builds the offer with its buy button. Buying the item and pressing the close
 * button both go through Close. Close closes the popup, plays the cancel sound, clears the item's
 * sale flag and destroys this object. OnDestroy removes the purchase subscription and clears the
 * static instance.
 */
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.Plugins.AAds;

public class InMissionUpsell : MonoBehaviour
{
    private Transform _offer;
    private InventoryShopItem _inventoryItem;
	private PopupWindow _mainPopup;

    /// <summary>
    /// Character size for the "BIG" sale texts; it is used only when the discount is 0.
    /// </summary>
    public float BigTextSize = 10;

    /// <summary>
    /// Static field that tracks the one live upsell. Init sets it, and Close or OnDestroy clears
    /// it; Exist reads it.
    /// </summary>
    private static InMissionUpsell _instance = null;
    public static bool Exist
    {
        get
        {
            return _instance != null;
        }
    }
    public void Init(InventoryShopItem inventoryItem, string title, int discount)
    {
        if (inventoryItem != null)
        {
			_mainPopup = PopupManager.CreatePopupWindow("", "");
			_mainPopup.RemoveCurrency();
			// At zero scale the popup's own visuals are not shown, while the popup still exists
			// for Close to close.
			_mainPopup.transform.localScale = Vector3.zero;
            _instance = this;
            _inventoryItem = inventoryItem;
            gameObject.name = "InMissionUpsell";

            string itemName = Zenmetor.Localization.Strings.GetString(inventoryItem.NameId);

            _offer = Utils.FindTransform(transform, "Offer");

            // Discount format: the English locale shows "25% OFF" and other locales show "-25%".
            // Both the text and its shadow copy are written.
            if (discount != 0)
            {
                if (Zenmetor.Localization.Strings.Locale == "en")
                {
                    Utils.InitSpriteText(_offer, "Sale/Discount/Text", string.Format("{0}% OFF", discount));
                    Utils.InitSpriteText(_offer, "Sale/Discount/ShadowText", string.Format("{0}% OFF", discount));
                }
                else
                {
                    Utils.InitSpriteText(_offer, "Sale/Discount/Text", string.Format("-{0}%", discount));
                    Utils.InitSpriteText(_offer, "Sale/Discount/ShadowText", string.Format("-{0}%", discount));
                }
            }
            else
            {
                // With no discount, the BIG texts are moved and enlarged and the discount texts
                // are emptied.
                SpriteText discountText     = _offer.FindChild("Sale/BIG/Text") .GetComponent<SpriteText>();
                SpriteText discountShadow   = _offer.FindChild("Sale/BIG/ShadowText") .GetComponent<SpriteText>();
                discountText.transform.localPosition = Vector3.back*2;
                // The shadow sits 0.7 right, 0.3 down and 0.1 further along z than the text at (0,
                // 0, -2).
                discountShadow.transform.localPosition = new Vector3(0.7f, -0.3f, -1.9f);
                discountText.SetCharacterSize(BigTextSize);
                discountShadow.SetCharacterSize(BigTextSize);

                Utils.InitSpriteText(_offer, "Sale/Discount/Text", "");
                Utils.InitSpriteText(_offer, "Sale/Discount/ShadowText", "");
            }
            Utils.InitSpriteText(_offer, "TitleText/Text", title);
            SpriteText infoText = _offer.FindChild("InfoText/Text").GetComponent<SpriteText>();
            infoText.Text = string.Empty;
            // Only the first two lines of a multi-line badge are used, joined by a single space
            // after trimming spaces at the join. For example, "BEST \n VALUE" becomes "BEST
            // VALUE"; any further lines are dropped.
            if (_inventoryItem.badgeText != string.Empty)
            {
                string badgeText = Strings.GetString(_inventoryItem.badgeText);
                string[] badgeTextLines = badgeText.Split("\n".ToCharArray());
                if (badgeTextLines.Length > 1)
                {
                    infoText.Text = string.Format("{0} {1}", badgeTextLines[0].TrimEnd(" ".ToCharArray()), badgeTextLines[1].TrimStart(" ".ToCharArray()));
                }
                else
                {
                    infoText.Text = badgeText;
                }
            }

            InitOffer();

            UIButton closeButton = _offer.FindChild("CloseButton").GetComponent<UIButton>();
            GUIUtils.HookButton(closeButton, Close);
        }
    }

    public void Close()
    {
        _mainPopup.Close();
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
        if (_inventoryItem != null)
        {
            // The item leaves sale whenever the popup closes, whether through a purchase or the
            // close button.
            _inventoryItem.isOnSale = false;
        }
        if (gameObject != null)
        {
            Destroy(gameObject);
            _instance = null;
        }
    }

    private void OnDestroy()
    {
        if (_offer != null)
        {
            // _offer is set only inside Init's non-null branch, after _inventoryItem, so when
            // _offer is non-null _inventoryItem is non-null too.
            _inventoryItem.RemoveOnPurchaseDelegate(OnItemPurchased);
        }
        if (_instance != null)
        {
            Destroy(_instance);
            _instance = null;
        }
    }

    private void InitOffer()
    {
        InventoryShopItem item = _inventoryItem;

        SpriteText shopPlateNameText = Utils.FindComponent<SpriteText>(_offer, "ShopPlateName");
        shopPlateNameText.Text = item.LocalizatedName;
        
        PackedSprite plateStar = Utils.FindComponent<PackedSprite>(_offer, "Star");
        if (plateStar != null)
        {
            Vector3 plateStarLocalPosition = shopPlateNameText.transform.localPosition;
            float plateStarXOffset = shopPlateNameText.GetWidth(shopPlateNameText.Text);
            plateStarLocalPosition += Vector3.right * (plateStarXOffset + plateStar.width);
            plateStar.transform.localPosition = plateStarLocalPosition;
        }
        
        GameObject itemPrefab = Utils.LoadAndInstantiateAssetByPath(item.StorePrefab);
        itemPrefab.transform.parent = _offer.FindChild("IconOffset");
        itemPrefab.transform.localPosition = Vector3.zero;

        //Destroy hard currency meshes that appear in Store cases
        foreach (SpriteText spriteText in itemPrefab.GetComponentsInChildren<SpriteText>())
        {
            Destroy(spriteText.gameObject);
        }

        //Destroy bundle X4 Icon
        Transform x4Icon = Utils.FindTransform(itemPrefab.transform, "X4_Icon");
        if (x4Icon != null)
        {
            Destroy(x4Icon.gameObject);
        }

        // This runs after the removals, so only the remaining renderers are moved to the GUI
        // layer.
        Utils.SetLayerToRenderers(itemPrefab, Const.GUILayer);


        BuyEquipEquippedHandler buyButtonHandler = Utils.FindComponent<BuyEquipEquippedHandler>(_offer.gameObject, "BuyButton");
        buyButtonHandler.Init(item, null);
        item.AddOnPurchaseDelegate(OnItemPurchased);
    }

    /// <summary>
    /// A purchase takes the same path as the close button, so the sale flag is cleared here too.
    /// </summary>
    private void OnItemPurchased(InventoryShopItem item)
    {
        Close();
    }
}
