/*
 * Hooks the assigned button to open the gifting plugin's flow.
 */
using UnityEngine;

public class GiftingBehavior : MonoBehaviour {
	
	public UIButton _giftClick;
	
	void Start()
	{
		GUIUtils.HookButton (_giftClick, delegate {
			Zenmetor.Plugins.AAds.Gifting.Launch();
		});
	}
}
