/*
 * Map step for the first map when the map is the first view. It points the arrow at the first
 * chapter button and reports an analytics step only the first time it ends.
 */
using Zenmetor.Localization;
using UnityEngine;

public class TutorialState_SelectCampaign : ITutorialState
{
    public bool CheckCondition()
    {
		if (!TutorialHelper.IsFirstMap)
		{
			return false;
		}
        if (MapFlowScript.FirstView != MapFlowScript.TypeView.Map)
        {
            return false;
        }
        // The MapView is found by a scene search on each check, and Activate repeats the search,
        // so nothing is cached between calls.
        MapView map = Object.FindObjectOfType(typeof(MapView)) as MapView;
        if (map == null)
        {
            return false;
        }
        if (map.MapChapterButtons[0] == null)
        {
            return false;
        }
        return true;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
		// The counter is incremented on every activation. Deactivate reports analytics only while
		// it equals 1, which is the first pass.
		GameStatistic.AddValue("tut_selectcampaign", 1);
        MapFlowScript.ShowTutorialMessage(Strings.GetString("Select a campaign"));
        MapView map = Object.FindObjectOfType(typeof(MapView)) as MapView;
        Transform tr = map.MapChapterButtons[0];
        if (tr != null)
        {
            MapFlowScript.ShowTutorialArrow(true, tr, 90.0f, 14.0f);
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        if (GameStatistic.GetValueInt("tut_selectcampaign") == 1)
        {
            GameAnalytics.TutorialStepT("Choose_campaign");
            GameAnalyticsKontagent.ToutorialStepCompleted("Choose_campaign");
        }

        MapFlowScript.HideTutorialMessage();
        MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
        MapFlowScript.HideTutorialMessage();
        MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
