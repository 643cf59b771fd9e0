/*
 * Shows how many of a shop item the player holds, in a SpriteText child named "AmountCount", and
 * keeps that number current. Init tries the item against eight concrete shop item types,
 * subscribes OnAmountChanged on the first match, reads the starting count from player data (or
 * from PopupMisteryBox.GetState for the mystery box) and writes it once. OnDestroy checks the same
 * fields in the same order to unsubscribe.
 */
using UnityEngine;

public class AmountHandler : MonoBehaviour
{
	private BazookaShopItem _bazookaShopItem;

	private GrenadeShopItem _grenadeShopItem;

	private DamageBoostShopItem _damageBoostShopItem;

	private AirStrikeShopItem _airStrikeShopItem;

	private MedkitShopItem _medkitShopItem;

	private ReviveShopItem _reviveShopItem;

	private QuadzookaShopItem _quadzookaShopItem;

	private MisteryBoxShopItem _misteryBoxShopItem;

	public void Init(InventoryShopItem item)
	{
		// If the item matches none of the types, this -1 is still written to the label by the
		// final call.
		int amount = -1;
		_bazookaShopItem = item as BazookaShopItem;
		_grenadeShopItem = item as GrenadeShopItem;
		_damageBoostShopItem = item as DamageBoostShopItem;
		_medkitShopItem = item as MedkitShopItem;
		_reviveShopItem = item as ReviveShopItem;
		_airStrikeShopItem = item as AirStrikeShopItem;
		_quadzookaShopItem = item as QuadzookaShopItem;
		_misteryBoxShopItem = item as MisteryBoxShopItem;
		// Only the first non-null field in this order subscribes, and OnDestroy tests the same
		// order, so it removes exactly the delegate added here.
		if (_bazookaShopItem != null)
		{
			_bazookaShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.BazookasAmount;
		}
		else if (_grenadeShopItem != null)
		{
			_grenadeShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.GrenadesAmount;
		}
		else if (_damageBoostShopItem != null)
		{
			_damageBoostShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.DamageBoostAmount;
		}
		else if (_medkitShopItem != null)
		{
			_medkitShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.MedkitsAmount;
		}
		else if (_reviveShopItem != null)
		{
			_reviveShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.RevivesAmount;
		}
		else if (_airStrikeShopItem != null)
		{
			_airStrikeShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.AirStrikeAmount;
		}
		else if (_quadzookaShopItem != null)
		{
			_quadzookaShopItem.AddAmountChangedDelegate(OnAmountChanged);
			amount = Singleton.PlayerData.QuadzookasAmount;
		}
		else if (_misteryBoxShopItem != null)
		{
			_misteryBoxShopItem.AddAmountChangedDelegate(OnAmountChanged);
			// Passed by ref so GetState can overwrite the -1 with the mystery box's count.
			PopupMisteryBox.GetState(item.id, ref amount);
		}
		// Writes the starting value at once rather than waiting for a change notification.
		OnAmountChanged(amount);
	}

	private void OnAmountChanged(int amount)
	{
		// The child is looked up by name on every update rather than cached.
		Utils.FindComponent<SpriteText>(base.transform, "AmountCount").Text = amount.ToString();
	}

	/// <summary>
	/// If Init never ran, every field is null and nothing is removed.
	/// </summary>
	private void OnDestroy()
	{
		if (_bazookaShopItem != null)
		{
			_bazookaShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_grenadeShopItem != null)
		{
			_grenadeShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_damageBoostShopItem != null)
		{
			_damageBoostShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_medkitShopItem != null)
		{
			_medkitShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_reviveShopItem != null)
		{
			_reviveShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_airStrikeShopItem != null)
		{
			_airStrikeShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_quadzookaShopItem != null)
		{
			_quadzookaShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
		else if (_misteryBoxShopItem != null)
		{
			_misteryBoxShopItem.RemoveAmountChangedDelegate(OnAmountChanged);
		}
	}
}
