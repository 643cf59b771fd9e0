/*
 * Shows a mystery-box delivery popup with a countdown to the delivery end. Init builds the window
 * and reads the stored start flag and server start time for the item. When the network is
 * reachable, it also starts the delivery clock if it has not run before. Update repeats that start
 * check every frame and redraws the timer text. The start time is stored under keys built from the
 * item id, so reopening the popup continues the same countdown. The IAP processor is switched on
 * in Init and off again when the window closes.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

public class PopupDeliverMisteryBox : MonoBehaviour
{
	private PopupWindow _mainPopup;
	private SpriteText _timerText;
	private TextScale _timerTextScale;

	private DateTime _startDateTime = DateTime.MinValue;
	private DateTime _endDateTime = DateTime.MinValue;
	private TimeSpan _timeDelivery = TimeSpan.Zero;
	
	/// <summary>
	/// Starts at MaxValue; Update sets it to the time left while the delivery end is still ahead,
	/// and to zero once the end has passed.
	/// </summary>
	private TimeSpan _remainingTimeDelivery = TimeSpan.MaxValue;

	/// <summary>
	/// True once a start time exists for this item, either read from storage in Init or set on the
	/// first reachable frame.
	/// </summary>
	private bool _isDeliveryShopItemStart = false;

	private string _noNetworkLocalized = string.Empty;
	private string _deliveryTimeLocalized = string.Empty;

	private string _remainingTimeDeliveryStr = string.Empty;
	
	private MisteryBoxShopItem _misteryBoxShopItem;

	public void Init(MisteryBoxShopItem misteryBoxShopItem)
	{
		_misteryBoxShopItem = misteryBoxShopItem;
		
		// OnCloseButtonPressed turns this back off; Init hooks it to the window close at its end.
		Singleton.ShopData.ToggleIAPProcessor(true);
		
    	_mainPopup = PopupManager.CreatePopupWindow(string.Empty, this.gameObject);
		_mainPopup.RemoveCurrency();
    	_mainPopup.RemoveOKButton();

		SpriteText mainTitle = Utils.FindComponent<SpriteText>(transform,"TitleMain");
		if(misteryBoxShopItem != null)
			mainTitle.Text = Strings.GetString( misteryBoxShopItem.NameId );
		else
			mainTitle.Text = string.Empty;
		
		TextScale ts = mainTitle.GetComponent<TextScale>();
		if(ts!=null)
			ts.Scale();

		_timerText = Utils.FindComponent<SpriteText>(transform, "TimerText");

		_noNetworkLocalized = Strings.GetString( "NO NETWORK CONNECTION" );
		_deliveryTimeLocalized = Strings.GetString( "TIME UNTIL DELIVERY: {0}" );
		// Both values are read from storage so an earlier delivery resumes; the defaults false and
		// MinValue mean no delivery has started yet.
		_isDeliveryShopItemStart = StorageHelper.ReadBool(string.Format("DeliveryShopItem.{0}Start", misteryBoxShopItem.id), false);
		_startDateTime = StorageHelper.ReadXml(string.Format("DeliveryShopItem.{0}ServerTime", misteryBoxShopItem.id), DateTime.MinValue);

		_timeDelivery = misteryBoxShopItem.timeDelivery;
		if(Utils.IsNetworkReachable())
		{
			if(!_isDeliveryShopItemStart)
			{
				_isDeliveryShopItemStart = true;
				_startDateTime = ServerTime.GetCurrentUTCTime();
		
		        StorageManagerCached.WriteCachedNoDirty(string.Format("DeliveryShopItem.{0}Start", misteryBoxShopItem.id), _isDeliveryShopItemStart);
				StorageManagerCached.WriteCachedNoDirty(string.Format("DeliveryShopItem.{0}ServerTime", misteryBoxShopItem.id), _startDateTime);
			}
			
			// Example: a start of 10:00 with a two-hour delivery gives an end of 12:00, and at
			// 11:30 the remaining time is 30 minutes.
			_endDateTime = _startDateTime.Add(_timeDelivery);
			DateTime nowDTime = ServerTime.GetCurrentUTCTime();
			
			int dateCompareResult = DateTime.Compare(nowDTime, _endDateTime);
			if(dateCompareResult <= 0)
			{
				_remainingTimeDelivery = _endDateTime.Subtract(nowDTime);
			}
		}
		
		_timerTextScale = _timerText.GetComponent<TextScale>();
		
		System.Collections.Generic.List<DeliveryShopItem> dShopItems = Singleton.MiscellaneousManager.FindDeliveryShopItems();
		DeliveryShopItem dShopItem = null;
		
		if(dShopItems != null)
		{
			for(int i = 0; i < dShopItems.Count; ++i)
			{
				// There is no break, so if several delivery items match the id, the last match is
				// the one passed to the buy button.
				if(dShopItems[i].shopItemId.Equals(misteryBoxShopItem.id))
				{
					dShopItem = dShopItems[i];
				}	
			}
		}
	
		BuyEquipEquippedHandler buyEquipHandler = Utils.FindComponent<BuyEquipEquippedHandler>(transform, "BuyButton");
		
		if(buyEquipHandler != null)
		{
			buyEquipHandler.Init( dShopItem, null );
			buyEquipHandler.BuyButtonDelegate += new GUIUtils.ButtonDelegate(OnBuyButtonPressed);
		}
		
		_mainPopup.AddOnCloseDelegate(new GUIUtils.ButtonDelegate(this.OnCloseButtonPressed));
	}

	void OnCloseButtonPressed()
	{
		Singleton.ShopData.ToggleIAPProcessor(false);
	}
	
	private void OnBuyButtonPressed()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
		// The click sound always plays, but the popup closes only while the player has a positive
		// delivery amount.
		if(Singleton.PlayerData.DeliveryAmount > 0)
		{
			_mainPopup.Close();
		}
	}
	
	/// <summary>
	/// Has effect only after Init, because the window is created there; a null delegate is ignored.
	/// </summary>
	public void AddOnCloseDelegate(GUIUtils.ButtonDelegate deleg)
	{
		if(_mainPopup != null && deleg != null)
		{
			_mainPopup.AddOnCloseDelegate(deleg);
		}
	}
	
	void Update()
	{
		if(Utils.IsNetworkReachable())
		{
			// Covers a popup opened offline: the clock starts on the first frame the network
			// becomes reachable, and the start is written to the same keys Init reads.
			if(!_isDeliveryShopItemStart)
			{
				_isDeliveryShopItemStart = true;
				_startDateTime = ServerTime.GetCurrentUTCTime();
				StorageManagerCached.WriteCachedNoDirty(string.Format("DeliveryShopItem.{0}Start", _misteryBoxShopItem.id), _isDeliveryShopItemStart);
				StorageManagerCached.WriteCachedNoDirty(string.Format("DeliveryShopItem.{0}ServerTime", _misteryBoxShopItem.id), _startDateTime);
			}
			
			_endDateTime = _startDateTime.Add(_timeDelivery);
			
			DateTime nowDTime = ServerTime.GetCurrentUTCTime();
			
			int dateCompareResult = DateTime.Compare(nowDTime, _endDateTime);
			if(dateCompareResult <= 0)
			{
				_remainingTimeDelivery = _endDateTime.Subtract(nowDTime);
			}
			else
			{
				_remainingTimeDelivery = TimeSpan.Zero;
			}
			
			// Total hours are shown, so a remaining time of one day or more keeps the days. For
			// example, 1 day 2 h 3 min 4 s shows as 26:03:04.
			_remainingTimeDeliveryStr = string.Format("{0:00}:{1:00}:{2:00}", (int)_remainingTimeDelivery.TotalHours, _remainingTimeDelivery.Minutes, _remainingTimeDelivery.Seconds);
			_timerText.Text = string.Format(_deliveryTimeLocalized, _remainingTimeDeliveryStr);
		}
		else
		{
			// While offline the remaining time is not recomputed; the next reachable frame works
			// it out again from the stored start.
			_timerText.Text = _noNetworkLocalized;
		}
		
		_timerTextScale.Scale();
	}
}
