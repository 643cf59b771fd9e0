using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Store step used while a purchase is forced and a group other than machine_guns is open. It
/// applies while the group container is not folding and points the arrow at the machine_guns group
/// button. It is the counterpart of TutorialState_PurchaseWeapon1.
/// </summary>
public class TutorialState_PurchaseWeapon2 : ITutorialState
{

    private StoreScreen _screen = null;
    private ComboStoreFrontGroupContainer _container = null;
    public bool CheckCondition()
    {
		if (!TutorialHelper.IsForcingPurchase)
		{
			return false;
		}
        if (_screen == null)
		{
			_screen = MapFlowScript.StoreScreen;
		}
		if (_screen == null || _screen.GetCurrentGroupConfig().id == "machine_guns")
		{
			return false;
		}
		if (_container == null)
		{
			_container = _screen.GetComponentInChildren<ComboStoreFrontGroupContainer>();
		}
        return MapFlowScript.FirstView == MapFlowScript.TypeView.Store && _container != null && !_container.IsFolding();
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        ComboStoreFrontGroupButton[] gb = _container.GetComponentsInChildren<ComboStoreFrontGroupButton>();
        Transform tr = null;
        // Each group button is scanned, and the last one whose group id is machine_guns becomes
        // the target. If none matches, no arrow is shown and nothing blinks.
        foreach(ComboStoreFrontGroupButton g in gb)
        {
            if (g.shopConfigGroup.id == "machine_guns")
            {
                tr = g.transform;
            }
        }
        if (tr != null)
        {
            MapFlowScript.ShowTutorialArrow(true, tr, 90.0f, 75.0f);
            MapFlowScript.BlinkTutorialMessage();
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
