/*
 * First-mission step that asks the player to aim and fire, with an arrow on the fire button.
 * Medkit, airstrike, bazooka, grenade and weapon switch are hidden, while scope and cover stay
 * shown but disabled. Deactivate removes message, arrow and list entries and reports analytics.
 */
using Zenmetor.Localization;

public class TutorialState_NeedToFire : ITutorialState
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
        // The main weapon is required: PlayerWeaponRoot must exist and IsAdditionalWeapon must be
        // false. While an additional weapon is active the step does not apply, even with no shot
        // counted.
        return GameStatistic.GetValueInt("tut_scope_count") > 0 &&
               PlayerWeaponRoot.Exists && !PlayerWeaponRoot.IsAdditionalWeapon &&
               GameStatistic.GetValueInt("tut_shootings_count") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Strings.GetString("DRAG YOUR FINGER TO AIM AND TAP THE FIRE BUTTON TO FIRE"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.FIRE_BUTTON, -135.0f, 13.0f);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
        // Scope and cover are disabled rather than hidden, so the fire button, which is on neither
        // list, is the control left usable.
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();

        GameAnalytics.TutorialStepT("Tap_to_Fire");
        GameAnalyticsKontagent.ToutorialStepCompleted("Tap_to_Fire");
    }
}
