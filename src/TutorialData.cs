using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial steps. One step is shown at a time: it stays while its condition holds and
/// is taken down when the player has done what it asks; then the first step in the list whose
/// condition holds is shown. The steps fill the HUD lists here, which HUD_Controller applies.
/// </summary>
public class TutorialData : MonoBehaviour, IVisibleHUDElementTypeManager
{
	private List<EHUDElementType> _visibleHUDElements = new List<EHUDElementType>();
	private List<EHUDElementType> _hiddenHUDElements = new List<EHUDElementType>();
	private List<EHUDElementType> _disabledHUDElements = new List<EHUDElementType>();

	private ITutorialState[] _states;
	private ITutorialState _activeState;

	public ICollection<EHUDElementType> VisibleHUDElements
	{
		get { return _visibleHUDElements; }
	}

	public ICollection<EHUDElementType> HiddenHUDElements
	{
		get { return _hiddenHUDElements; }
	}

	public ICollection<EHUDElementType> DisabledHUDElements
	{
		get { return _disabledHUDElements; }
	}

	public void ClearAllHUDElementsLists()
	{
		_visibleHUDElements.Clear();
		_hiddenHUDElements.Clear();
		_disabledHUDElements.Clear();
	}

	/// <summary>
	/// First mission, second mission, the hints of later missions, then the map and store steps.
	/// </summary>
	private void Awake()
	{
		_states = new ITutorialState[]
		{
			new TutorialState_InitialRun(),
			new TutorialState_NeedUncover(),
			new TutorialState_NeedScope(),
			new TutorialState_NeedToFire(),
			new TutorialState_NeedToKillHumans(),
			new TutorialState_NeedToUseBazooka(),
			new TutorialState_FireBazooka(),
			new TutorialState_NeedWeaponSwitch(),
			new TutorialState_NeedStationary(),
			new TutorialState_NeedJump(),
			new TutorialState_NeedGrenade(),
			new TutorialState_NeedMoveLeft(),
			new TutorialState_NeedChangeCover(),
			new TutorialState_NeedChangeCover2(),
			new TutorialState_AvoidMines(),
			new TutorialState_NeedUseMedKit(),
			new TutorialState_TankBazookaStep1(),
			new TutorialState_TankBazookaStep2(),
			new TutorialState_TankGrenadeStep1(),
			new TutorialState_PurchaseWeapon(),
			new TutorialState_PurchaseWeapon1(),
			new TutorialState_PurchaseWeapon2(),
			new TutorialState_BackFromStats(),
			new TutorialState_GoToMap(),
			new TutorialState_SelectCampaign(),
			new TutorialState_SelectNewMission(),
			new TutorialState_SelectUpgradeNode(),
			new TutorialState_BuySelectedUpgradeNode()
		};
	}

	private void Update()
	{
		if (_activeState != null)
		{
			if (_activeState.CheckCondition())
			{
				return;
			}
			ITutorialState doneState = _activeState;
			_activeState = null;
			doneState.Deactivate(this);
		}

		foreach (ITutorialState state in _states)
		{
			if (state.CheckCondition())
			{
				_activeState = state;
				state.Activate(this);
				break;
			}
		}
	}
}
