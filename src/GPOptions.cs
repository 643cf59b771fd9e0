using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Google Play Games options popup, opened from the map while the player is signed in: sends the
/// kept scores and achievements now, and writes the save, which also goes to the cloud.
/// </summary>
public class GPOptions : MonoBehaviour
{
	private PopupWindow _mainPopup;

	public void Init()
	{
		_mainPopup = PopupManager.CreatePopupWindow(Strings.GetString("GOOGLE PLAY GAMES"), gameObject, false);
		_mainPopup.RemoveCurrency();

		UIButton syncButton = Utils.FindComponent<UIButton>(transform, "SyncButton");
		GUIUtils.HookButton(syncButton, delegate
		{
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
			CommonGUI.ReportLeaderboardsAndAchievements();
			StorageManagerCached.Flush();
			_mainPopup.Close();
		});
	}
}
