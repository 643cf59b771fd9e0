/*
 * Points to the left move button in the second mission from stage index 3 on. It shows when the
 * stage has a completion condition not yet met, no air strike was used and the player has never
 * moved left. It disables no HUD buttons, so Deactivate has no lists to clear.
 */
using System.Text;
using UnityEngine;

public class TutorialState_NeedMoveLeft : ITutorialState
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

        if (LevelRoot.CurrentStageIndex < 3)
        {
            return false;
        }

        return !GameplayRoot.AirStrikeUse && GameStatistic.GetValueInt("tut_move_left_counter") == 0 && LevelRoot.CurrentStage != null && LevelRoot.CurrentStage.AnyCompleteCondition && GameplayRoot.CompleteCondition == false;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.ShowTutorialMessage(Zenmetor.Localization.Strings.GetString("MORE ENEMIES TO THE LEFT"));
        HUD_Controller.ShowTutorialArrow(EHUDElementType.MOVE_LEFT_BUTTON, 135f, 18f);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        HUD_Controller.HideTutorialMessage();
        HUD_Controller.HideTutorialArrow();
        // The counter rises on every deactivation, but the analytics step is sent only when the
        // counter first reaches 1.
        GameStatistic.AddValue("tut_more_enemies_sent", 1);
        if (GameStatistic.GetValueInt("tut_more_enemies_sent") == 1)
        {
            GameAnalytics.TutorialStepT("More_Enemies_to_Left");
            GameAnalyticsKontagent.ToutorialStepCompleted("More_Enemies_to_Left");
        }
    }
}
