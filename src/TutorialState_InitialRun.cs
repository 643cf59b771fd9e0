/// <summary>
/// Opening step of the first mission, active until tut_arrive_to_vp_flag becomes nonzero. It only
/// hides the medkit button, and clears the shared HUD lists when it ends.
/// </summary>
public class TutorialState_InitialRun : ITutorialState
{
    public bool CheckCondition()
    {
        return TutorialHelper.IsFirstMission && GameStatistic.GetValueInt("tut_arrive_to_vp_flag") == 0;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
		visHUDManager.HiddenHUDElements.Add( EHUDElementType.MEDKIT_BUTTON );
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
		visHUDManager.ClearAllHUDElementsLists();
    }
}
