/*
 * Directs the player to the stationary gun placed at their current vantage point in the second
 * mission, after arrival and before they have ever entered one. Activate re-arms the dodge prompt
 * by resetting the shared NeedJump value, then disables every other listed HUD button. Deactivate
 * clears those lists and reports the analytics step each time it runs.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedStationary : ITutorialState
{
    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (TutorialHelper.IsSecondMission == false)
        {
            return false;
        }

        // CurrentVP is checked for null before PlacedStationaryGun is read, relying on the &&
        // short-circuit.
        return PlayerRoot.CurrentVP != null && PlayerRoot.CurrentVP.PlacedStationaryGun != null && GameStatistic.GetValueInt("tut_arrive_to_vp_flag") > 0 && GameStatistic.GetValueInt("tut_enter_stationary") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        // A value of -1 makes the dodge prompt's counter check succeed again on its next poll,
        // provided its other conditions hold.
        TutorialHelper.NeedJump = -1;
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("TAKE THE STATIONARY GUN"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.STATIONARY_BUTTON, 90f, 30f);

        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.FIRE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MOVE_LEFT_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MOVE_RIGHT_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();
        GameAnalytics.TutorialStepT("Switch_to_Stationary_Gun");
        GameAnalyticsKontagent.ToutorialStepCompleted("Switch_to_Stationary_Gun");
    }
}
