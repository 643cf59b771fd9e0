/*
 * Same flow as the grenade cover prompt, but triggered by a vantage point that needs a tank-shot
 * marker and remembered through ShowedHintChangeCover2. CheckCondition requires a living player, a
 * neighbouring vantage point on either side and readiness to change cover. Activate freezes time
 * and points the arrow, preferring the right side. Deactivate unfreezes and sets the flag from the
 * same left and right move counters that the other cover prompt reads.
 */
using UnityEngine;

public class TutorialState_NeedChangeCover2 : ITutorialState
{
    private float _timeScale;
    private int _coverChange = -1;

    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (Singleton.PlayerData == null || Singleton.PlayerData.ShowedHintChangeCover2 || PlayerRoot.Exist == false || PlayerRoot.IsAlive == false || PlayerRoot.CurrentVP == null || ((PlayerRoot.CurrentVP.LeftVantagePoint == null && PlayerRoot.CurrentVP.RightVantagePoint == null) || PlayerRoot.CurrentVP.NeedTankShotMarker == false || PlayerRoot.ReadyToChanngeCover == false))
        {
            return false;
        }

        return _coverChange < 0 || _coverChange == GameStatistic.GetValueInt("tut_move_left_counter") + GameStatistic.GetValueInt("tut_move_right_counter");
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        float angle;
        EHUDElementType type;
        // The right neighbour is preferred here, the reverse of the grenade version. An angle of
        // -90 aims at the right button and 90 at the left.
        if (PlayerRoot.CurrentVP.RightVantagePoint != null)
        {
            angle = -90f;
            type = EHUDElementType.MOVE_RIGHT_BUTTON;
        }
        else
        {
            angle = 90f;
            type = EHUDElementType.MOVE_LEFT_BUTTON;
        }

        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("TANK SHOOT! DASH FOR ANOTHER COVER!"));
        HUD_Controller.ShowTutorialArrow(type, angle, 18f);

        _timeScale = TimeManager.TimeScale;
        // Halts play at scale 0 after saving the current scale for Deactivate.
        TimeManager.RunSlomoEffectImmediately(0f);

        // Both move buttons stay enabled so the dash is still possible.
        visHUDManager.DisabledHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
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
        // True only once the summed move counters exceed 0. A prompt dismissed with no move leaves
        // the hint eligible to show again.
        Singleton.PlayerData.ShowedHintChangeCover2 = GameStatistic.GetValueInt("tut_move_left_counter") + GameStatistic.GetValueInt("tut_move_right_counter") > 0;
        TimeManager.RunSlomoEffectImmediately(_timeScale);
        _timeScale = 0f;
        visHUDManager.ClearAllHUDElementsLists();
    }
}
