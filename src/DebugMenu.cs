using UnityEngine;

/// <summary>
/// The debug popup: its GodModeButton toggles DebugRoot.GodMode.
/// </summary>
public class DebugMenu : MonoBehaviour
{
	public void Init()
	{
		PopupManager.CreatePopupWindow("DEBUG", gameObject, false);
		GUIUtils.HookButton(Utils.FindComponent<UIButton>(transform, "GodModeButton"), delegate
		{
			DebugRoot.GodMode = !DebugRoot.GodMode;
		});
	}
}
