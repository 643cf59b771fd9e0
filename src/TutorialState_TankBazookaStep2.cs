/*
 * Second step of the bazooka tank tutorial. It holds once the player has switched to the
 * additional weapon while the same tank statistics still hold. It points at the fire button, keeps
 * IsInfiniteBazooka on while shown, and disables every listed button except fire, medkit and
 * movement. Unlike the first step, it does not check that the bazooka button is active or that a
 * weapon root exists.
 */
using UnityEngine;

public class TutorialState_TankBazookaStep2 : ITutorialState
{
    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (GameplayRoot.TankTutorial != ETankTutorial.BAZOOKA_TANK_TUTORIAL)
        {
            return false;
        }

        if (Singleton.PlayerData.ShowedHintTankBazooka)
        {
            return false;
        }

        if (PlayerRoot.Exist == false || PlayerRoot.IsAlive == false)
        {
            return false;
        }

        // The first step requires IsAdditionalWeapon false and this one requires it true, so at
        // most one of the two conditions can hold at a time.
        return GameStatistic.GetValueInt("tut_tank_idle_count") >= 2 && PlayerWeaponRoot.IsAdditionalWeapon && GameStatistic.GetValueInt("tut_tank_death") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        TutorialHelper.IsInfiniteBazooka = true;
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("Now blow that thing up"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.FIRE_BUTTON, -135f, 13f);

        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.RELOAD_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();
        // Turned off last, after the HUD lists are cleared, so the flag ends together with the
        // prompt.
        TutorialHelper.IsInfiniteBazooka = false;
    }
}
