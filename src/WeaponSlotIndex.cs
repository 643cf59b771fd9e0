/// <summary>
/// The player's weapon slots, numbered from 0 as the slot arrays are.
/// </summary>
public enum WeaponSlotIndex
{
	Primary,
	Secondary,
	Third,
	Fourth,
	Fifth
}
