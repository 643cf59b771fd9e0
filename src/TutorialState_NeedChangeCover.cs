/*
 * Freezes the game and points the player to a neighbouring cover when their vantage point needs a
 * grenade marker and they are ready to change cover. CheckCondition gates on the player, on a left
 * or right neighbour of the vantage point and on the persisted ShowedHintChangeCover flag.
 * Activate picks the arrow side and saves the time scale. Deactivate restores the time scale and
 * sets the flag only if the player has made at least one move, so otherwise the hint can return.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedChangeCover : ITutorialState
{
    private float _timeScale;
    private int _coverChange = -1;

    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (Singleton.PlayerData == null || Singleton.PlayerData.ShowedHintChangeCover || PlayerRoot.Exist == false || PlayerRoot.IsAlive == false || PlayerRoot.CurrentVP == null || PlayerRoot.CurrentVP.NeedGrenadeMarker == false || ((PlayerRoot.CurrentVP.LeftVantagePoint == null && PlayerRoot.CurrentVP.RightVantagePoint == null) || PlayerRoot.ReadyToChanngeCover == false))
        {
            return false;
        }

        return _coverChange < 0 || _coverChange == GameStatistic.GetValueInt("tut_move_left_counter") + GameStatistic.GetValueInt("tut_move_right_counter");
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        float angle;
        EHUDElementType type;
        // The left neighbour wins when both exist. The angle flips sign so the arrow aims at the
        // matching button.
        if (PlayerRoot.CurrentVP.LeftVantagePoint != null)
        {
            angle = 90f;
            type = EHUDElementType.MOVE_LEFT_BUTTON;
        }
        else
        {
            angle = -90f;
            type = EHUDElementType.MOVE_RIGHT_BUTTON;
        }

        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("GRENADE! DASH FOR ANOTHER COVER!"));
        HUD_Controller.ShowTutorialArrow(type, angle, 18f);

        _timeScale = TimeManager.TimeScale;
        // A scale of 0 halts play until the prompt ends. The value saved just above is what
        // Deactivate restores.
        TimeManager.RunSlomoEffectImmediately(0f);

        // The move buttons are left out of this list so the player can still dash.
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
        // Example: a sum of 0 leaves the flag false and the hint may show again. Any left or right
        // move makes it true.
        Singleton.PlayerData.ShowedHintChangeCover = GameStatistic.GetValueInt("tut_move_left_counter") + GameStatistic.GetValueInt("tut_move_right_counter") > 0;
        TimeManager.RunSlomoEffectImmediately(_timeScale);
        _timeScale = 0f;
        visHUDManager.ClearAllHUDElementsLists();
    }
}
