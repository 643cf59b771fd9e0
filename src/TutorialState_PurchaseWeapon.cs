/*
 * Store step used while a purchase is forced and the machine_guns group is open. It points the
 * arrow at the buy handler of the item plate with id smg1 and blinks the purchase message.
 */
using Zenmetor.Localization;
using UnityEngine;

public class TutorialState_PurchaseWeapon : ITutorialState
{
    /// <summary>
    /// _screen is cached the first time MapFlowScript.StoreScreen is non-null and is reused
    /// afterwards. _list is filled lazily, and Deactivate resets it to empty so the next check
    /// gathers the items again.
    /// </summary>
    private StoreScreen _screen = null;
    StoreFrontItem[] _list = new StoreFrontItem[0];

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
		if (_screen == null || _screen.GetCurrentGroupConfig().id != "machine_guns")
		{
			return false;
		}
        // An empty array means the items have not been gathered yet. A screen with no items leaves
        // it empty, so the lookup repeats on every check.
        if (_list.Length == 0)
        {
            _list = _screen.GetComponentsInChildren<StoreFrontItem>();
        }

        return _list != null && _list.Length != 0 && MapFlowScript.FirstView == MapFlowScript.TypeView.Store;
    }

    public void Activate(IVisibleHUDElementTypeManager visHUDManager)
    {
        MapFlowScript.ShowTutorialMessage(Strings.GetString("PURCHASE A MACHINE GUN"));
        Transform tr = null;
        foreach(StoreFrontItem t in _list)
        {
            InventoryStoreFrontItemPlate inv = t as InventoryStoreFrontItemPlate;
            // Only plates whose item id is smg1 are used. If several match, the last one's handler
            // becomes the target.
            if (inv)
            {
                if (inv.GetItemId() == "smg1")
                {
                    tr = t.GetComponentInChildren<BuyEquipEquippedHandler>().transform;
                }
            }
        }
        if (tr != null)
        {
            MapFlowScript.ShowTutorialArrow(true, tr, 90.0f, 0.0f);
            MapFlowScript.BlinkTutorialMessage();
        }
    }

    public void Deactivate(IVisibleHUDElementTypeManager visHUDManager)
    {
        _list = null;
        _list = new StoreFrontItem[0];
        // While the purchase is still forced, the message and blinking are kept. They carry into
        // TutorialState_PurchaseWeapon1 and 2, which blink again but never set the text.
        if (!TutorialHelper.IsForcingPurchase)
	    {
            MapFlowScript.StopBlinkTutorialMessage();
            MapFlowScript.HideTutorialMessage();
	    }
	    MapFlowScript.ShowTutorialArrow(false, null, 0.0f, 0.0f);
    }
}
