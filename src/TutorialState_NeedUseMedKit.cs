/*
 * Freezes play and points at the medkit button when the player is at a vantage point with a
 * quarter of max health or less. The player must also own a medkit and be outside the first two
 * missions. Activate records the medkit-use statistic, and the condition then holds only until
 * that statistic changes. Deactivate restores the saved time scale and sets ShowedHintUseMedKit
 * only if a medkit has been used, so otherwise the hint can recur.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedUseMedKit : ITutorialState
{
    private float _timeScale;
    private int _useMedKit = -1;

    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        // The health test uses float division. With MaxHealth 100 the limit is 25, so 25 passes
        // and 26 does not.
        if (Singleton.PlayerData == null || Singleton.PlayerData.ShowedHintUseMedKit || PlayerRoot.CurrentVP == null || PlayerRoot.IsAlive == false || Singleton.PlayerData.MedkitsAmount == 0 || TutorialHelper.IsFirstMission || TutorialHelper.IsSecondMission || GameplayRoot.CompleteCondition || GameStatistic.GetValueInt("hp_player") > Singleton.PlayerData.MaxHealth / 4f)
        {
            return false;
        }

        return _useMedKit < 0 || _useMedKit == GameStatistic.GetValueInt("tut_use_medkit");
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("USE MEDKIT"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.MEDKIT_BUTTON, -25f, 25f);
        _useMedKit = GameStatistic.GetValueInt("tut_use_medkit");
        _timeScale = TimeManager.TimeScale;
        TimeManager.RunSlomoEffectImmediately(0f);

        // The medkit button is the one combat control not in the list.
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MOVE_LEFT_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MOVE_RIGHT_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.RELOAD_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.SCOPE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.FIRE_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.COVER_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        // The flag is only ever set here, never cleared. A count of 0 leaves it as it was.
        if (GameStatistic.GetValueInt("tut_use_medkit") > 0)
        {
            Singleton.PlayerData.ShowedHintUseMedKit = true;
        }
        TimeManager.RunSlomoEffectImmediately(_timeScale);
        _timeScale = 0f;
        visHUDManager.ClearAllHUDElementsLists();
    }
}
