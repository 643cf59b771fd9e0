/*
 * Map step for the first map when the campaign view is first and the current campaign is 1. It
 * shows a message and points the arrow at the campaign button whose MissionNumber is 102.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

public class TutorialState_SelectNewMission : ITutorialState
{
    public bool CheckCondition()
    {
		return TutorialHelper.IsFirstMap &&
                MapFlowScript.FirstView == MapFlowScript.TypeView.Campaign &&
                Singleton.PlayerData.CurrentCampaign == 1;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        MapFlowScript.ShowTutorialMessage(Strings.GetString("Select a new mission"));
        // Passing true includes inactive children, so the button is found even if its object is
        // inactive.
        List<ButtonItem> configList = (Object.FindObjectOfType(typeof(CampaignView)) as CampaignView).transform.GetComponentsInChildren<ButtonItem>(true).ToList();
        Transform tr = ( configList.Find(node => node.MissionNumber == 102)).transform;
        if (tr != null)
        {
            MapFlowScript.ShowTutorialArrow(true, tr, -90.0f, 37.0f);
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        MapFlowScript.HideTutorialMessage();
        MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
