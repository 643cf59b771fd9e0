/*
 * Shows a "tap left or right" prompt when a landmine on the current, previous or next stage comes
 * within 5 units of a living player whose move buttons are active. CheckCondition caches the
 * nearby mines per stage and is polled to decide whether the prompt should be shown or stay shown.
 * Activate records the combined left and right move counters, slows time and sets a deadline. The
 * condition then holds only while those counters stay unchanged and the deadline has not passed.
 * Deactivate restores the saved time scale and re-enables the HUD.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TutorialState_AvoidMines : ITutorialState
{
    private const float _length = 5f;
    private const float _maxTime = 4f;

    private float _timeScale;
    private float _endTime;

    private StageRoot _currentStage;
    private List<LandmineBehaviour> _mineList;

    /// <summary>
    /// -1 means no activation has been recorded yet. Activate sets it to the move counter sum, and
    /// nothing in this class sets it back below zero.
    /// </summary>
    private int _leftRightChange = -1;

    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (_currentStage != LevelRoot.CurrentStage)
        {
            _currentStage = LevelRoot.CurrentStage;
            // The list is rebuilt only when the current stage object changes, so the
            // child-component scan runs once per stage rather than on every check. Neighbouring
            // stages are added so mines across a stage boundary still count.
            _mineList = new List<LandmineBehaviour>(_currentStage.transform.GetComponentsInChildren<LandmineBehaviour>());
            if (LevelRoot.PreviousStage != null)
            {
                _mineList.AddRange(LevelRoot.PreviousStage.transform.GetComponentsInChildren<LandmineBehaviour>());
            }
            if (LevelRoot.NextStage != null)
            {
                _mineList.AddRange(LevelRoot.NextStage.transform.GetComponentsInChildren<LandmineBehaviour>());
            }
        }

        if (Singleton.PlayerData == null || PlayerRoot.Exist == false || PlayerRoot.IsAlive == false || (HUD_Controller.IsActiveHUDElement(EHUDElementType.MOVE_LEFT_BUTTON) == false && HUD_Controller.IsActiveHUDElement(EHUDElementType.MOVE_RIGHT_BUTTON) == false))
        {
            return false;
        }

        if (_mineList == null || _mineList.Count == 0)
        {
            return false;
        }

        // The distance must be strictly below 5 units. Find returns the first match, or null if no
        // mine is close enough.
        LandmineBehaviour closeMine = _mineList.Find(mine => Vector3.Distance(mine.transform.position, PlayerRoot.Position) < _length);
        if (closeMine == null)
        {
            return false;
        }

        // Once a deadline has been recorded, passing it ends the prompt even if the player never
        // moved.
        if (_leftRightChange >= 0 && Time.time > _endTime)
        {
            return false;
        }

        // Example: Activate records a sum of 3. A left tap raises it to 4, the comparison fails
        // and the prompt ends.
        return _leftRightChange < 0 || _leftRightChange == GameStatistic.GetValueInt("tut_run_move_left_counter") + GameStatistic.GetValueInt("tut_run_move_right_counter");
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("MINES! AVOID BY TAPPING LEFT OR RIGHT!"));
        HUD_Controller.ShowDoublePlacedTutorialArrow(EHUDElementType.MOVE_LEFT_BUTTON, 90f, 18f, EHUDElementType.MOVE_RIGHT_BUTTON, -90f, 18f);

        _leftRightChange = GameStatistic.GetValueInt("tut_run_move_left_counter") + GameStatistic.GetValueInt("tut_run_move_right_counter");

        // Saved before the slow-motion call so that Deactivate can put the original scale back.
        _timeScale = TimeManager.TimeScale;
        TimeManager.RunSlomoEffectImmediately(0.05f);
        // The deadline is measured after the slow-motion call, so a scale of 0.05 adds 4 × 0.05 =
        // 0.2 to Time.time.
        _endTime = Time.time + _maxTime * TimeManager.TimeScale;

        // The move buttons are not in this list, so the player can still tap left or right.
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
        // Dropping the list makes CheckCondition return false until the current stage changes and
        // the list is rebuilt.
        _mineList = null;
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        TimeManager.RunSlomoEffectImmediately(_timeScale);
        _timeScale = 0f;
        visHUDManager.ClearAllHUDElementsLists();
    }
}
