/*
 * Grenade tank tutorial. It holds only after ShowedHintTankBazooka is set and before
 * ShowedHintTankGrenade is set. It also needs the grenade button active, a living player, a tank
 * idle statistic of at least 2 and a tank death statistic of 0. Activate turns on
 * TutorialHelper.IsInfiniteGrenades and disables only the air strike button. Deactivate turns the
 * flag off and clears the lists.
 */
using UnityEngine;

public class TutorialState_TankGrenadeStep1 : ITutorialState
{
    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (GameplayRoot.TankTutorial != ETankTutorial.GRENADE_TANK_TUTORIAL)
        {
            return false;
        }

        if (HUD_Controller.IsActiveHUDElement(EHUDElementType.GRENADE_BUTTON) == false)
        {
            return false;
        }

        // Requiring the bazooka hint flag orders this tutorial after the bazooka one.
        if (Singleton.PlayerData.ShowedHintTankBazooka == false)
        {
            return false;
        }

        if (Singleton.PlayerData.ShowedHintTankGrenade)
        {
            return false;
        }

        if (PlayerRoot.Exist == false || PlayerRoot.IsAlive == false)
        {
            return false;
        }

        return GameStatistic.GetValueInt("tut_tank_idle_count") >= 2 && GameStatistic.GetValueInt("tut_tank_death") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        TutorialHelper.IsInfiniteGrenades = true;
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("Another tank! Blow it up with grenades!"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.GRENADE_BUTTON, 135f, 35f);

        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        TutorialHelper.IsInfiniteGrenades = false;
        visHUDManager.ClearAllHUDElementsLists();
    }
}
