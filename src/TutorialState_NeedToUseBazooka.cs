/*
 * First-mission step that asks the player to switch to the bazooka, with an arrow on its button.
 * It applies once the stage has no living non-ally humans and while the main weapon is still held.
 * Deactivate removes message, arrow and list entries and reports analytics.
 */
using Zenmetor.Localization;

public class TutorialState_NeedToUseBazooka : ITutorialState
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
        if (LevelRoot.CurrentStage == null)
        {
            return false;
        }

        // The == null test is the reverse of TutorialState_NeedToKillHumans, so this step starts
        // only after every living non-ally human is gone. Once tut_bazooka_enabled_this_stage
        // leaves 0 the step stops, and a value of 1 satisfies TutorialState_FireBazooka's % 3 == 1
        // test.
        return GameStatistic.GetValueInt("tut_arrive_to_vp_flag") > 0 &&
               LevelRoot.CurrentStage.Hivemind.AllLivingHumans.Find(x => !x.Ally) == null &&
               PlayerWeaponRoot.Exists && !PlayerWeaponRoot.IsAdditionalWeapon &&
               GameStatistic.GetValueInt("tut_bazooka_enabled_this_stage") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Strings.GetString("SMASH THAT CANNON WITH BAZOOKA"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.BAZOOKA_BUTTON, 25.0f, 25.0f);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
        // Unlike the other first-mission steps, the bazooka button is on neither list. Fire, scope
        // and cover stay visible but disabled.
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.FIRE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();

        GameAnalytics.TutorialStepT("Equip_the_Bazooka");
        GameAnalyticsKontagent.ToutorialStepCompleted("Equip_the_Bazooka");
    }
}
