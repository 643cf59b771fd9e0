namespace Syleren.Player
{
	using UnityEngine;

	/// <summary>
	/// The player's behaviour while a cutscene owns the flow: the player stands idle and stops
	/// stepping; the cutscene moves the camera.
	/// </summary>
	internal class PlayerBehaviour_CutsceneFlow : MonoBehaviour
	{
		void OnEnable()
		{
			PlayerAnimatedModel model = GetComponentInChildren<PlayerAnimatedModel>();
			if (model == null)
				return;
			model.DisableFootSteps();
			model.StartIdle();
		}
	}
}
