using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Store step used while a purchase is forced and a group other than machine_guns is open. It
/// applies while the group container reports IsFolding and points the arrow at the container.
/// TutorialState_PurchaseWeapon2 covers the same case when it is not folding.
/// </summary>
public class TutorialState_PurchaseWeapon1 : ITutorialState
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
		
        return MapFlowScript.FirstView == MapFlowScript.TypeView.Store && _container != null && _container.IsFolding();
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        // _container is only set by CheckCondition, so Activate depends on a prior true result.
        Transform tr = _container.transform;
        if (tr != null)
        {
            MapFlowScript.ShowTutorialArrow(true, tr, 90.0f, 85.0f);
            MapFlowScript.BlinkTutorialMessage();
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
