/*
 * Four XML-serializable consumable shop items are defined here: medkits, mystery box, quadzooka
 * and revives. Each constructor subscribes to the matching amount-changed event on
 * Singleton.PlayerData, and each finalizer unsubscribes. Except for the mystery box,
 * OnAmountChanged passes the player's current count to AmountChangedDelegate. Clone builds a fresh
 * instance, which subscribes itself, then copies configuration into it through Override. Give adds
 * count to the matching PlayerData amount, but the mystery box does this through a lottery popup
 * instead.
 */
using System.Xml.Serialization;

[XmlType("medkitItem")]
public class MedkitShopItem : ConsumableShopItem
{
	public MedkitShopItem()
	{
		// If PlayerData is null at construction, the item never subscribes, so later amount
		// changes will not reach AmountChangedDelegate.
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddMedkitsAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.MedkitsAmount);
		}
	}

	~MedkitShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveMedkitsAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override ShopConfigItem Clone()
	{
		MedkitShopItem conf = new MedkitShopItem();
		// The new instance subscribed itself in its constructor, so Override only has to copy
		// configuration fields.
		Override(conf);
		return conf;
	}

	public override string LocalizatedName
	{
		// NameId is used as a format string with count as its argument, so a pack of 3 puts 3 into
		// the name.
		get { return Zenmetor.Localization.Strings.GetStringFormat(NameId, count); }
	}

	public override string ShortClassName
	{
		get { return "Medkits"; }
	}

	public override void Give()
	{
		// count is the pack size, so buying a pack of 5 adds 5 to the stored amount.
		Singleton.PlayerData.MedkitsAmount += count;
	}
}

[XmlType("misteryBoxItem")]
public class MisteryBoxShopItem : ConsumableShopItem
{
	public MisteryBoxShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddMisteryBoxAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
	}

	~MisteryBoxShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveMisteryBoxAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		var it = destShopConfigItem as MisteryBoxShopItem;
		// Callers must pass a MisteryBoxShopItem, because any other type gives null from the cast.
		// Every copy gets the lottery flag set to true, whatever the source had.
		it.isLotery = true;
	}

	public override ShopConfigItem Clone()
	{
		MisteryBoxShopItem conf = new MisteryBoxShopItem();
		Override(conf);
		return conf;
	}

	public bool WithDrawFunds()
	{
		// This is a public wrapper that returns the result of the inherited WithdrawFunds
		// unchanged.
		return WithdrawFunds();
	}

	public override string ShortClassName
	{
		get { return "Crate"; }
	}

	/// <summary>
	/// This adds nothing. The box is handed out through Give(ref window), which opens the lottery
	/// popup.
	/// </summary>
	public override void Give()
	{
	}

	public void Give(ref PopupWindow window)
	{
		var popup = PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.LOTERY, this);
		// The PopupWindow component sits on the popup's parent, and the caller receives it through
		// window.
		window = popup.transform.parent.GetComponent<PopupWindow>();
	}
}

[XmlType("quadzookaItem")]
public class QuadzookaShopItem : ConsumableShopItem
{

	/// <summary>
	/// This fires together with AmountChangedDelegate so that equip-state displays refresh whenever
	/// the quadzooka count changes.
	/// </summary>
	protected GUIUtils.OnEquipStateChangedDelegate OnEquipStateChanged;

	public QuadzookaShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddQuadzookasAmountChangedDelegate(OnAmountChanged);
		}
	}

	public void AddEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg)
	{
		OnEquipStateChanged += deleg;
	}

	public void RemoveEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg)
	{
		OnEquipStateChanged -= deleg;
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.QuadzookasAmount);
		}
		if (OnEquipStateChanged != null)
		{
			OnEquipStateChanged();
		}
	}

	~QuadzookaShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveQuadzookasAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override ShopConfigItem Clone()
	{
		QuadzookaShopItem conf = new QuadzookaShopItem();
		Override(conf);
		return conf;
	}

	public override bool IsOnSale()
	{
		// Once the item is purchased it is never reported as on sale, whatever the base sale state
		// says.
		return !IsPurchaised() && base.IsOnSale();
	}

	public override string LocalizatedName
	{
		get { return Zenmetor.Localization.Strings.GetParticularString("ConsumableName", NameId); }
	}

	public override string ShortClassName
	{
		get { return "Quadzooka"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.QuadzookasAmount += count;
		// Each purchase also records a weapon collection with the achievements manager.
		Singleton.AchievementsManager.CollectWeapon(false);
	}

	public override bool IsKontagentConsumable()
	{
		return false;
	}

	public override bool IsEquipped()
	{
		// The item counts as equipped when at least one is owned, or when the weapon data reports
		// PretendEquipped.
		return Singleton.PlayerData.QuadzookasAmount > 0 || Singleton.PlayerData.QuadzookaWeapon.PretendEquipped;
	}
}

[XmlType("reviveItem")]
public class ReviveShopItem : ConsumableShopItem
{
	public ReviveShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddRevivesAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.RevivesAmount);
		}
	}

	~ReviveShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveRevivesAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override ShopConfigItem Clone()
	{
		ReviveShopItem conf = new ReviveShopItem();
		Override(conf);
		return conf;
	}

	public override string ShortClassName
	{
		get { return "Revives"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.RevivesAmount += count;
	}
}
