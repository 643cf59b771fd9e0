/*
 * First-mission step that asks the player to shoot the bunker. It hides the medkit, airstrike,
 * grenade and weapon-switch buttons, and puts bazooka, scope and cover on the disabled list.
 * Deactivate hides the message, clears the shared HUD lists and reports the analytics step.
 */
using Zenmetor.Localization;

public class TutorialState_FireBazooka : ITutorialState
{
    public bool CheckCondition()
    {
        if (!GameplayRoot.Exists())
        {
            return false;
        }
        if (!GameplayRoot.IsGameplayStarted)
        {
            return false;
        }
        if (!TutorialHelper.IsFirstMission)
        {
            return false;
        }

        // The modulo test passes for counter values 1, 4, 7 and so on. It fails for 0, 2 and 3, so
        // the step turns off when the counter moves from 1 to 2.
        return GameStatistic.GetValueInt("tut_arrive_to_vp_flag") > 0 &&
               GameStatistic.GetValueInt("tut_bazooka_enabled_this_stage") % 3 == 1 &&
               !GameplayRoot.IsLevelFinished;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Strings.GetString("SHOOT THE BUNKER"));
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        // The clear drops everything Activate added, so the next step starts from empty lists.
        visHUDManager.ClearAllHUDElementsLists();

        GameAnalytics.TutorialStepT("Smash_the_Cannon");
        GameAnalyticsKontagent.ToutorialStepCompleted("Smash_the_Cannon");
    }
}
