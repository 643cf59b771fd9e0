using UnityEngine;

/// <summary>
/// The debug popup: its GodModeButton toggles DebugRoot.GodMode, and the button's State shows it ON or OFF.
/// </summary>
public class DebugMenu : MonoBehaviour
{
	public void Init()
	{
		PopupManager.CreatePopupWindow("DEBUG", gameObject, false);
		SpriteText state = Utils.FindComponent<SpriteText>(transform, "GodModeButton/State");
		state.Text = DebugRoot.GodMode ? "ON" : "OFF";
		GUIUtils.HookButton(Utils.FindComponent<UIButton>(transform, "GodModeButton"), delegate
		{
			DebugRoot.GodMode = !DebugRoot.GodMode;
			state.Text = DebugRoot.GodMode ? "ON" : "OFF";
		});
	}
}
