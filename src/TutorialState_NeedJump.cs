/*
 * Slows time to 0.05 and shows a dodge prompt in the second mission while the dodge button is
 * active. The recorded counter lives in TutorialHelper.NeedJump, which is shared with the
 * stationary gun prompt; that prompt resets it to -1.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedJump : ITutorialState
{
    private float _timeScale;

    public bool CheckCondition()
    {
        if (GameplayRoot.Exists() == false || GameplayRoot.IsGameplayStarted == false)
        {
            return false;
        }

        if (Singleton.PlayerData == null || TutorialHelper.IsSecondMission == false || HUD_Controller.IsActiveHUDElement(EHUDElementType.DODGE_BUTTON) == false)
        {
            return false;
        }

        // A value of -1 arms the prompt. After Activate records, say, 2, the prompt holds only
        // until the jump counter changes from 2.
        bool result = TutorialHelper.NeedJump < 0 || TutorialHelper.NeedJump == GameStatistic.GetValueInt("tut_need_jump_counter");

        return result;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("Tap to dodge"));
        TutorialHelper.NeedJump = GameStatistic.GetValueInt("tut_need_jump_counter");
        _timeScale = TimeManager.TimeScale;
        TimeManager.RunSlomoEffectImmediately(0.05f);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        TimeManager.RunSlomoEffectImmediately(_timeScale);
        _timeScale = 0f;
        visHUDManager.ClearAllHUDElementsLists();
        // Reported on every deactivation, not only the first.
        GameAnalytics.TutorialStepT("Jumping_to_Dodge");
        GameAnalyticsKontagent.ToutorialStepCompleted("Jumping_to_Dodge");
    }
}
