/*
 * First step of the bazooka tank tutorial. It holds once the tank idle statistic reaches 2 and the
 * tank death statistic is 0, while the player holds their normal weapon and the bazooka button is
 * active. It then asks for the bazooka and keeps TutorialHelper.IsInfiniteBazooka on while shown.
 * Switching to the additional weapon makes this condition false and the second step's true, which
 * hands control from one step to the other. Only the air strike button is disabled.
 */
using UnityEngine;

public class TutorialState_TankBazookaStep1 : ITutorialState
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

        if (HUD_Controller.IsActiveHUDElement(EHUDElementType.BAZOOKA_BUTTON) == false)
        {
            return false;
        }

        // Read here and in the later tank steps, but this class never sets it.
        if (Singleton.PlayerData.ShowedHintTankBazooka)
        {
            return false;
        }

        if (PlayerRoot.Exist == false || PlayerRoot.IsAlive == false)
        {
            return false;
        }

        return GameStatistic.GetValueInt("tut_tank_idle_count") >= 2 && PlayerWeaponRoot.Exists && PlayerWeaponRoot.IsAdditionalWeapon == false && GameStatistic.GetValueInt("tut_tank_death") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        TutorialHelper.IsInfiniteBazooka = true;
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("Watch out for a tank! Use bazooka to blow it up!"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.BAZOOKA_BUTTON, 25f, 25f);

        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        TutorialHelper.IsInfiniteBazooka = false;
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        visHUDManager.ClearAllHUDElementsLists();
    }
}
