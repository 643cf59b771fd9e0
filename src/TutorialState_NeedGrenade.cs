/*
 * Prompts a grenade throw in the second mission once the player is on stage index 3 or later, has
 * arrived at a vantage point and has not yet thrown a grenade. It keeps no state of its own: the
 * condition stops holding once the grenade-throw statistic leaves 0. Activate disables most other
 * HUD buttons, and Deactivate hides the prompt and clears those lists.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedGrenade : ITutorialState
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

        // Stage indices 0, 1 and 2 are skipped.
        if (LevelRoot.CurrentStageIndex < 3)
        {
            return false;
        }

        return GameStatistic.GetValueInt("tut_grenade_throw") == 0 && GameStatistic.GetValueInt("tut_arrive_to_vp_flag") > 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("THROW A GRENADE"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.GRENADE_BUTTON, 135f, 18f);

        // The move buttons are disabled too. Grenade, reload and dodge are not in the list.
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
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
    }
}
