/// <summary>
/// First-mission step that applies once a shot has been counted and while the current stage still
/// has a living non-ally human. It shows no message or arrow and only hides the medkit, airstrike,
/// bazooka, grenade and weapon-switch buttons. The CurrentStage null check must stay before the
/// Hivemind lookup, and Deactivate clears the shared HUD lists.
/// </summary>
public class TutorialState_NeedToKillHumans : ITutorialState
{
    public bool CheckCondition()
    {
        if (!GameplayRoot.Exists())
        {
            return false;
        }
        if (!GameplayRoot.IsGameplayStarted)
        {
            return false;
        }
        if (!TutorialHelper.IsFirstMission)
        {
            return false;
        }
        if (LevelRoot.CurrentStage == null)
        {
            return false;
        }
        return GameStatistic.GetValueInt("tut_shootings_count") > 0 &&
               LevelRoot.CurrentStage.Hivemind.AllLivingHumans.Find(x=>!x.Ally) != null;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.MEDKIT_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.AIRSTRIKE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.BAZOOKA_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.GRENADE_BUTTON);
        visHUDManager.HiddenHUDElements.Add(EHUDElementType.WEAPON_SWITCH_BUTTON);
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        visHUDManager.ClearAllHUDElementsLists();
    }
}
