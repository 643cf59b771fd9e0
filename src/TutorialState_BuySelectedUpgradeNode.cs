/*
 * Upgrade-screen step that applies once a first upgrade point is selected but nothing has been
 * upgraded yet. It points the arrow at that point's button. Its condition matches
 * TutorialState_SelectUpgradeNode except that the selection must be non-null.
 */
using UnityEngine;

public class TutorialState_BuySelectedUpgradeNode : ITutorialState
{
    public bool CheckCondition()
    {
        if (TutorialHelper.IsFinishUpgradeTutorial)
        {
            return false;
        }
        if (MapFlowScript.FirstView != MapFlowScript.TypeView.Upgrade)
        {
            return false;
        }
        if (MapFlowScript.UpgradeScreen == null)
        {
            return false;
        }

        return MapFlowScript.UpgradeScreen.UpgradedItems.Count <= 0 && MapFlowScript.UpgradeScreen.SelectedFirstUpgradePoint() != null;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        if (MapFlowScript.UpgradeScreen != null)
        {
            // SelectedFirstUpgradePoint is not re-checked here, so this relies on CheckCondition
            // having just returned true.
            Transform tr = MapFlowScript.UpgradeScreen.SelectedFirstUpgradePoint().GetComponentInChildren<UIButton>().transform;
            if (tr != null)
            {
                MapFlowScript.ShowTutorialArrow(true, tr, -90.0f, 67.0f);
            }
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        if (!TutorialHelper.IsForcingPurchase)
	    {
            MapFlowScript.StopBlinkTutorialMessage();
            MapFlowScript.HideTutorialMessage();
	    }
	    MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
