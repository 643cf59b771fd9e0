/*
 * Map step for the first map when the store is the first view. It points the arrow at BackIcon and
 * uses the tut_gotomap counter to report two analytics steps only once.
 */
using Zenmetor.Localization;
using UnityEngine;

public class TutorialState_GoToMap : ITutorialState
{
    public bool CheckCondition()
    {
		return TutorialHelper.IsFirstMap && MapFlowScript.FirstView == MapFlowScript.TypeView.Store;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
		GameObject com = GameObject.Find("BackIcon");
		if (com != null)
		{
			MapFlowScript.ShowTutorialArrow(true, com.transform, 105.0f, 35.0f);
		}
		// The counter rises on every activation. The == 1 checks here and in Deactivate fire only
		// on the first pass; a second activation makes it 2 and both stop.
		GameStatistic.AddValue("tut_gotomap", 1);
        if (GameStatistic.GetValueInt("tut_gotomap") == 1)
        {
            GameAnalytics.TutorialStepT("Buy_Machine_Gun");
            GameAnalyticsKontagent.ToutorialStepCompleted("Buy_Machine_Gun");
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
	    MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
        if (GameStatistic.GetValueInt("tut_gotomap") == 1)
        {
            GameAnalytics.TutorialStepT("Go_on_mission_map");
            GameAnalyticsKontagent.ToutorialStepCompleted("Go_on_mission_map");
        }
    }
}
