/*
 * Map tutorial step for the first map, used when no purchase is forced and statistics is the first
 * view. It points the arrow at the object named BackIcon and clears the blinking message, and
 * Deactivate only hides the arrow.
 */
using UnityEngine;

public class TutorialState_BackFromStats : ITutorialState
{
    public bool CheckCondition()
    {
		return !TutorialHelper.IsForcingPurchase && TutorialHelper.IsFirstMap && MapFlowScript.FirstView == MapFlowScript.TypeView.Statistic;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
		GameObject com = GameObject.Find("BackIcon");
		if (com != null)
		{
			MapFlowScript.ShowTutorialArrow(true, com.transform, 105.0f, 35.0f);
		}
		MapFlowScript.StopBlinkTutorialMessage();
    	MapFlowScript.HideTutorialMessage();
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
	    MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
