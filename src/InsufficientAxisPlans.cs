using UnityEngine;

/// <summary>
/// Popup shown when the player lacks the axis plans to pay for an item: it names the item and how
/// many plans are missing. Axis plans are earned in play, so no pack is offered.
/// </summary>
public class InsufficientAxisPlans : MonoBehaviour
{
	public void Init(InventoryShopItem item, bool currencyAxis, int requiredAmountMoney)
	{
		int lack = requiredAmountMoney - Singleton.PlayerData.AxisCurrency;
		string currencyName = Zenmetor.Localization.Strings.GetParticularString("SIMPLE_STRING", "AXIS PLANS");
		string youNeed = string.Format(Zenmetor.Localization.Strings.GetString("YOU NEED {0} MORE {1}"), Utils.GetMoneyString(lack), currencyName);
		PopupWindow mainPopup = PopupManager.CreatePopupWindow(item.LocalizatedName, gameObject, false);
		SpriteText youNeedText = Utils.FindComponent<SpriteText>(transform, "YouNeed");
		if (youNeedText != null)
		{
			youNeedText.Text = youNeed;
		}
		else
		{
			mainPopup.SetCustomText(youNeed);
		}
	}
}
