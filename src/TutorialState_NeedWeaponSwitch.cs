/*
 * Asks the player to switch to the machine gun on stage index 0 of the second mission, once they
 * have arrived at a vantage point and have never switched weapons. The condition drops out as soon
 * as the current weapon is a machine gun or the player enters a cutscene flow. Activate disables
 * the other listed buttons, leaving the weapon switch and reload usable. Deactivate clears the
 * lists and reports the analytics step.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedWeaponSwitch : ITutorialState
{
    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        // Exists is tested first, so the || short-circuit reads CurrentWeaponBehaviour only when a
        // weapon root is present.
        if (TutorialHelper.IsSecondMission == false || PlayerWeaponRoot.Exists == false || PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType == WeaponType.MACHINE_GUN)
        {
            return false;
        }

        if (PlayerRoot.Exist == false || PlayerRoot.CurrentFlowType == FlowTypes.CutsceneFlow)
        {
            return false;
        }

        return LevelRoot.CurrentStageIndex == 0 && PlayerWeaponRoot.IsAdditionalWeapon == false && GameStatistic.GetValueInt("tut_arrive_to_vp_flag") > 0 && GameStatistic.GetValueInt("tut_weapon_switch_count") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("SWITCH TO MACHINE GUN"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.WEAPON_SWITCH_BUTTON, -90f, 18f);

        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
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
        GameAnalytics.TutorialStepT("Take_the_Machine_Gun");
        GameAnalyticsKontagent.ToutorialStepCompleted("Take_the_Machine_Gun");
    }
}
