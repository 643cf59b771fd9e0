/*
 * First-mission step that asks the player to tap the scope button, with an arrow on it. It hides
 * every other listed control except cover, which stays shown but disabled. Deactivate removes
 * message, arrow and list entries, then reports analytics.
 */
using Zenmetor.Localization;

public class TutorialState_NeedScope : ITutorialState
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
        // This step needs at least one uncover counted and lasts until the first scope use is
        // counted. That scope count is what TutorialState_NeedToFire waits for.
        return GameStatistic.GetValueInt("tut_uncover_count") > 0 &&
               GameStatistic.GetValueInt("tut_scope_count") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Strings.GetString("TAP THE SCOPE BUTTON"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.SCOPE_BUTTON, 135.0f, 35.0f);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.FIRE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
        // Cover is put on the disabled list rather than hidden, so scope is the only one of these
        // buttons the player can use.
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();

        GameAnalytics.TutorialStepT("Tap_to_zoom_in");
        GameAnalyticsKontagent.ToutorialStepCompleted("Tap_to_zoom_in");
    }
}
