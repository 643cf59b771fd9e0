/// <summary>
/// The HUD's weapon-switch button: a press makes the backpack's weapon after the one in hand the
/// player's current weapon, and its WeaponSlot input then has the player switch to it (State_WEAPON_SWITCH).
/// </summary>
public class HUD_WeaponSwitchButton : HUD_SimpleButton
{
	protected override void Button_InputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			Singleton.PlayerData.CurrentWeapon = Singleton.PlayerData.FindNextWeapon((PlayerWeaponData)PlayerWeaponRoot.CurrentWeaponBehaviour.BaseWeaponData);
		base.Button_InputDelegate(ref ptr);
	}
}
