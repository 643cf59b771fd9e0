/*
 * Drives one day tile in a daily-bonus strip. Init sets the tile up and may be called again on the
 * same tile. It builds a table of per-state child plates and captions, replaces any earlier reward
 * image with the reward's inventory or currency prefab, and then shows the plate for the given
 * state. SetState then fills the day and item labels, and SetArrowState picks the arrow frame.
 * TestCoroutine cycles one tile through the states for 100 days.
 */
using UnityEngine;
using Zenmetor.Localization;

public class DailyBonusDayPlate : MonoBehaviour
{
	//_____________________________________________________________________________
	public enum EArrowState
	{
		PASSED = 0,
		FUTURE,
		SPECIAL,
		TODAY,
		HIDDEN
	}

	//_____________________________________________________________________________
	public enum EState
	{
		PASSED = 0,
		TODAY,
		TOMORROW,
		FUTURE,

		STATES_COUNT
	}
	
	//_____________________________________________________________________________
	private struct StateData
	{
		public GameObject plate;
		public string text;
		public Vector3 imageLocalPosition;
	}

	private StateData[] _states;
	private SpriteText _textControl;
	
	private GameObject  _imageGO;
	private DailyBonusRewards.DailyBonusRewardItem _rewardItem;
	
	void InitStateData()
	{
		_states = new StateData[(int)EState.STATES_COUNT];
		
		// One struct value is reused: every field is reassigned before each store, and each store
		// copies it into the array.
		StateData TmpData;
		
		TmpData.plate = Utils.FindObject(gameObject, "PlatePassed");
		TmpData.text = null;
		TmpData.imageLocalPosition = new Vector3(0, 0, -0.5f);
		_states[(int)EState.PASSED] = TmpData;

		TmpData.plate = Utils.FindObject(gameObject, "PlateToday");
		TmpData.text = Strings.GetString("Today Supplies");
		TmpData.imageLocalPosition = new Vector3(0, 0, -0.5f);
		_states[(int)EState.TODAY] = TmpData;

		TmpData.plate = Utils.FindObject(gameObject, "PlateTomorrow");
		TmpData.text = Strings.GetString("Next Supply");
		TmpData.imageLocalPosition = new Vector3(0, 0, -0.5f);
		_states[(int)EState.TOMORROW] = TmpData;

		TmpData.plate = Utils.FindObject(gameObject, "PlateFuture");
		TmpData.text = null;
		TmpData.imageLocalPosition = new Vector3(0, 0, -0.5f);
		_states[(int)EState.FUTURE] = TmpData;
	}
	
	//_____________________________________________________________________________
	public void Init(EState state, EArrowState arrowState, DailyBonusRewards.DailyBonusRewardItem rewardItem, float arrowLocalPositionX)
	{
		_rewardItem = rewardItem;

		InitStateData();
		
		_textControl = Utils.FindComponent<SpriteText>(gameObject, "Text");

		// Removes the previous image so repeated Init calls do not stack images.
		if(_imageGO != null)
		{
			Destroy(_imageGO);
			_imageGO = null;
		}

		// The inventory item wins; the currency item is used when there is no inventory item or
		// its prefab yields null.
		InventoryShopItem invItem = _rewardItem.InventoryShopItem;
		if(invItem != null)
		{
			_imageGO = Utils.LoadAndInstantiateAssetByPath(invItem.FullPrefab);
		}
		if(_imageGO == null)
		{
			CurrencyShopItem currItem = _rewardItem.CurrencyShopItem;
			if(currItem != null)
			{
				_imageGO = Utils.LoadAndInstantiateAssetByPath(currItem.FullPrefab);
			}
		}
		if(_imageGO != null)
		{
			_imageGO.transform.parent = transform;
			_imageGO.transform.localPosition = new Vector3(0, 0, -0.5f);
			_imageGO.transform.localRotation = Quaternion.identity;
			// Scale is uniform, taken from the reward.
			_imageGO.transform.localScale = rewardItem.ScaleParameter * Vector3.one;
			
			Utils.SetLayerToRenderers(_imageGO, Const.GUILayer);
		}
		
		SetState(state);
		SetArrowState(arrowState, arrowLocalPositionX);
	}
	
	void Update()
	{
	}
	
	//_____________________________________________________________________________
	//_____________________________________________________________________________
	System.Collections.IEnumerator TestCoroutine()
	{
		for(int i = 0; i < 100; ++i)
		{
			DailyBonusRewards.DailyBonusRewardItem rewItem = DailyBonusRewards.GetRewardForDay(i);
			
			Init(EState.PASSED, EArrowState.PASSED, rewItem, 0.0f);
			yield return new WaitForSeconds(0.5f);
			Init(EState.TODAY, EArrowState.TODAY, rewItem, 0.0f);
			yield return new WaitForSeconds(0.5f);
			Init(EState.TOMORROW, EArrowState.SPECIAL, rewItem, 0.0f);
			yield return new WaitForSeconds(0.5f);
			Init(EState.FUTURE, EArrowState.FUTURE, rewItem, 0.0f);
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	//_____________________________________________________________________________
	//_____________________________________________________________________________
	void SetArrowState(EArrowState arrState, float arrowLocalPositionX)
	{
		PackedSprite Sprt = Utils.FindComponent<PackedSprite>(gameObject, "Arrow");
		if(Sprt != null)
		{
			if(arrState == EArrowState.HIDDEN)
			{
				Sprt.renderer.enabled = false;
			}
			else
			{
				Sprt.renderer.enabled = true;
				// Animation 0, frame index from the enum; e.g. TODAY selects frame 3.
				Sprt.SetFrame(0, (int)arrState);
				// Only x moves; y and z keep their authored values.
				Sprt.transform.localPosition = new Vector3(arrowLocalPositionX,
				                                           Sprt.transform.localPosition.y,
				                                           Sprt.transform.localPosition.z);
			}
		}
	}
	
	//_____________________________________________________________________________
	void SetState(EState state)
	{
		// Every plate is visited: the matching one is shown and filled, and the others are hidden
		// with their labels.
		for(int i = 0; i < _states.Length; ++i)
		{
			SpriteText DayControl = Utils.FindComponent<SpriteText>(_states[i].plate, "DayLabel");
			SpriteText ItemControl = Utils.FindComponent<SpriteText>(_states[i].plate, "ItemLabel");
			
			if(state == (EState)i)
			{
				_states[i].plate.active = true;
				
				if(_states[i].text != null)
				{
					_textControl.Text = _states[i].text;
					_textControl.renderer.enabled = true;
				}
				else
				{
					_textControl.renderer.enabled = false;
				}

				DayControl.renderer.enabled = true;
				// The localized "Day " string is used as a format pattern with ActualDay as its
				// argument.
				DayControl.Text = string.Format(Strings.GetString("Day "),
				                                _rewardItem.ActualDay);

				ItemControl.renderer.enabled = true;
                // Same inventory-first order as Init; with neither item, the label keeps its
                // earlier text.
                InventoryShopItem invItem = _rewardItem.InventoryShopItem;
                if(invItem != null)
                {
                    ItemControl.Text = invItem.LocalizatedName;
                }
                else
				{
					CurrencyShopItem currItem = _rewardItem.CurrencyShopItem;
					if(currItem != null)
					{
						ItemControl.Text = currItem.LocalizatedName;
					}
				};
				if(ItemControl != null)
				{
					// Rescales after the new text is set, so the rescale works on the current
					// string.
					TextScale textScale = ItemControl.GetComponent<TextScale>();
					if(textScale != null)
					{
						textScale.Scale();
					}
				}
				
				if(_imageGO != null)
				{
					_imageGO.transform.localPosition = _states[i].imageLocalPosition;
				}
			}
			else
			{
				_states[i].plate.active = false;
				DayControl.renderer.enabled = false;
				ItemControl.renderer.enabled = false;
			}
		}
	}
	
}
