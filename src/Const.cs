using UnityEngine;

/// <summary>
/// Layers, fire point shooting poses and tints shared by the game.
/// </summary>
public static class Const
{
	public const int DefaultLayer = 0;
	public const int PlayerLayer = 8;
	public const int EnemyLayer = 9;
	public const int AllyLayer = 10;
	public const int EnemyTankLayer = 11;
	public const int GUILayer = 12;
	public const int HUDLayer = 13;

	// Where a soldier stands at a fire point for each shooting pose, in the fire point's space:
	// straight up behind the cover, or stepped out to either side.
	public static readonly Vector3 FIREPOINT_SHOOTINGPOSE_STAND_POS = Vector3.zero;
	public static readonly Vector3 FIREPOINT_SHOOTINGPOSE_SIT_POS = Vector3.zero;
	public static readonly Vector3 FIREPOINT_SHOOTINGPOSE_LEFT_POS = new Vector3(-0.7f, 0f, 0f);
	public static readonly Vector3 FIREPOINT_SHOOTINGPOSE_RIGHT_POS = new Vector3(0.7f, 0f, 0f);

	public static readonly Color TRIAL_WEAPON_BRIEF_TITLE_COLOR = new Color(1f, 0.8f, 0.2f);
	public static readonly Color RECOMMENDED_WEAPON_BRIEF_TITLE_COLOR = new Color(0.5f, 1f, 0.3f);
	public static readonly Color TRIAL_WEAPON_MAP_BUTTON_TINT_COLOR = new Color(1f, 0.8f, 0.2f);
	public static readonly Color TOP_SECRET_WEAPON_MAP_BUTTON_TINT_COLOR = new Color(1f, 0.3f, 0.3f);
	public static readonly Color TOP_SECRET_WEAPON_MAP_BUTTON_LOCKED_TINT_COLOR = new Color(0.5f, 0.5f, 0.5f);
}
