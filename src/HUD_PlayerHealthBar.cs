using UnityEngine;

/// <summary>
/// The player's health and armor bars, children "health" and "armor".
/// </summary>
public class HUD_PlayerHealthBar : HUD_Element
{
	Transform _health;
	Transform _armor;

	protected override void Create()
	{
		_type = EHUDElementType.PLAYER_HEALTH_BAR;
		_health = transform.Find("health");
		_armor = transform.Find("armor");
		base.Create();
	}

	public void SetPlayerHealthPercentage(float percentage)
	{
		HUD_EnemyHealthBar.SetFill(_health, percentage);
	}

	public void SetPlayerArmorPercentage(float percentage)
	{
		HUD_EnemyHealthBar.SetFill(_armor, percentage);
	}
}
