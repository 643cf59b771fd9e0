using UnityEngine;

/// <summary>
/// Health bar over an enemy: the "bar" child shrinks from the left as health goes.
/// </summary>
public class HUD_EnemyHealthBar : HUD_Element
{
	Transform _bar;

	protected override void Create()
	{
		_type = EHUDElementType.ENEMY_HEALTH_BAR;
		_bar = transform.Find("bar");
		base.Create();
	}

	public void SetEnemyHealthPercentage(float percentage)
	{
		SetFill(_bar, percentage);
	}

	/// <summary>
	/// Places the bar at a point of the UI camera's world.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	internal static void SetFill(Transform bar, float percentage)
	{
		if (bar == null)
			return;
		Vector3 scale = bar.localScale;
		scale.x = Mathf.Clamp01(percentage);
		bar.localScale = scale;
	}
}
