/*
 * Upgrade-screen step that applies while nothing is upgraded and no first point is selected. It
 * hides the stats, points at the first point and blinks the message. Once a point is selected,
 * TutorialState_BuySelectedUpgradeNode's condition holds instead.
 */
using UnityEngine;
using Zenmetor.Localization;
public class TutorialState_SelectUpgradeNode : ITutorialState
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

        return MapFlowScript.UpgradeScreen.UpgradedItems.Count <= 0 && MapFlowScript.UpgradeScreen.SelectedFirstUpgradePoint()==null;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        MapFlowScript.ShowTutorialMessage(Strings.GetString("SELECT UPGRADE NODE"));
        if (MapFlowScript.UpgradeScreen != null)
        {
            // Stats are switched off for the length of this step. Deactivate switches them back
            // on, so the two calls must stay paired.
            MapFlowScript.UpgradeScreen.EnableStats(false);
            Transform tr = MapFlowScript.UpgradeScreen.GetFistPointPosition();
            if (tr != null)
            {
                MapFlowScript.ShowTutorialArrow(true, tr, 90.0f, 7.0f);
                MapFlowScript.BlinkTutorialMessage();
            }
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        if (MapFlowScript.UpgradeScreen != null)
        {
            MapFlowScript.UpgradeScreen.EnableStats(true);
        }
        // While a purchase is forced, the message and blinking are left running for the purchase
        // steps. Otherwise both are stopped here.
        if (!TutorialHelper.IsForcingPurchase)
	    {
            MapFlowScript.StopBlinkTutorialMessage();
            MapFlowScript.HideTutorialMessage();
	    }
	    MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
