/*
 * First-mission step that asks the player to tap the cover button to stand up, with an arrow on
 * it. It hides every other listed control. Deactivate removes message, arrow and list entries and
 * reports analytics.
 */
using Zenmetor.Localization;

public class TutorialState_NeedUncover : ITutorialState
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
        // Applies once tut_arrive_to_vp_flag is set and until the first uncover is counted. A
        // nonzero uncover count is what TutorialState_NeedScope requires.
        return GameStatistic.GetValueInt("tut_arrive_to_vp_flag") > 0 &&
               GameStatistic.GetValueInt("tut_uncover_count") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Strings.GetString("TAP THE COVER BUTTON TO STAND UP"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.COVER_BUTTON, 180.0f, 13.0f);
        // Every listed button except cover is hidden and nothing is disabled, so cover is the only
        // one of these controls left on screen.
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.FIRE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();

        GameAnalytics.TutorialStepT("Tap_to_Stand_Up");
        GameAnalyticsKontagent.ToutorialStepCompleted("Tap_to_Stand_Up");
    }
}
