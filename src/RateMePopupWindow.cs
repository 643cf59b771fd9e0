/*
 * Asks the player to rate the game and counts how often the prompt has appeared. ShouldShow allows
 * it only while the game is unrated, the stored show count is below the number of trigger levels,
 * and the player's level is one of them. Init must run before Start, which hooks the three
 * buttons, increments and flushes the stored count, and registers the buttons for controller
 * input. Each press clears the pending close action before running its handler, then either closes
 * the popup or runs that action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Localization;
using AAction = ControlledActions.ActionType;
using AState = ControlledActions.ActionState;

public class RateMePopupWindow : MonoBehaviour {
	#region Constants
	private const string RATE_ME_TIMES_SHOWED_VAR_NAME = "RateMe.TimesShowed";
	#endregion

	#region Constant static members
    /// <summary>
    /// These are the levels at which the prompt may appear, and their count, three, also caps how
    /// many times it is shown.
    /// </summary>
    private static readonly List<int> RATE_ME_LEVELS_COUNT = new List<int>{3, 4, 5 };

	private static readonly int RATE_ME_MAX_SHOW_COUNT = RATE_ME_LEVELS_COUNT.Count;
	#endregion

	#region Fields

	private PopupWindow _mainPopup;
	private GUIUtils.ButtonDelegate _onCloseAction;
    /// <summary>
    /// Hard currency granted on Google builds when the player chooses to rate now.
    /// </summary>
    private int amount = 5;

    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
    {
        new ControllerManager.MappingInfo(AAction.B, AState.Down, "NeverAskButton", "NeverAskButton"),
        new ControllerManager.MappingInfo(AAction.A, AState.Down, "RateNowButton", "RateNowButton"),
        new ControllerManager.MappingInfo(AAction.X, AState.Down, "RemindButton", "RemindButton")
    };
	#endregion

	#region Static members

	public static bool ShouldShow() {
        if (Singleton.PlayerData.GameRated) {
            return false;
        }

        int timesShowed = StorageHelper.ReadInt(RATE_ME_TIMES_SHOWED_VAR_NAME);
		// For example, two earlier showings against a maximum of 3 still pass this check. Never
		// ask writes 3, which blocks the prompt from then on.
		if (timesShowed >= RATE_ME_MAX_SHOW_COUNT) {
			return false;
		}

        if(!RATE_ME_LEVELS_COUNT.Contains(Singleton.PlayerData.Level)) {
			return false;
		}

		return true;
    }
    #endregion

    #region Methods
    public void Init() {
        _mainPopup = PopupManager.CreatePopupWindow(Strings.GetString("RATE FRONTLINE COMMANDO: D-DAY"), gameObject, true);
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveCloseButton();

        // This is the default close action, which AddOnCloseDelegate replaces with the caller's
        // callback.
        _onCloseAction = () => { _mainPopup.Close(); };
    }
	#endregion

	#region MonoBehaviour

    private void Start() {
        var controlledElements = new List<StringControlledElement>();
        UIButton rateNowButton = HookButton("RateNowButton", OnRateNow, false, true);
        if (rateNowButton != null)
            controlledElements.Add(new StringControlledElement(rateNowButton.name, rateNowButton));

        UIButton neverAskButton = HookButton("NeverAskButton", OnNeverAskButton, false, true);
        if (neverAskButton != null)
            controlledElements.Add(new StringControlledElement(neverAskButton.name, neverAskButton));

		// Remind does not close the popup directly; it runs the pending close action instead,
		// which by default closes the popup. Rate now and never ask close it directly.
		UIButton remindButton = HookButton("RemindButton", OnRemindButton, true, false);
        if (remindButton != null)
            controlledElements.Add(new StringControlledElement(remindButton.name, remindButton));

		int timesShowed = StorageHelper.ReadInt(RATE_ME_TIMES_SHOWED_VAR_NAME);
		// The show is counted when the popup appears, before any button is pressed.
		StorageManagerCached.WriteCached(RATE_ME_TIMES_SHOWED_VAR_NAME, timesShowed + 1);
		StorageManagerCached.Flush();

        var controlledItems = ControllerManager.ParseListToControlledElements(controlledElements, _mappingInfo);
        if (controlledItems != null && controlledItems.Count > 0)
            _mainPopup.ControlledElements.AddRange(controlledItems);
    }

    private UIButton HookButton(string buttonName, System.Action onPressed, bool needOnCloseAction, bool needClose) {
		UIButton button = Utils.FindComponent<UIButton>(_mainPopup.transform, buttonName);
		GUIUtils.HookButton(button, () => {
			// The action is captured and cleared before the handler runs, so the clearing close
			// callback from AddOnCloseDelegate later finds it already null.
			GUIUtils.ButtonDelegate onCloseAction = _onCloseAction;
			_onCloseAction = null;
			
			onPressed();
			
			if (needClose) {
				_mainPopup.Close();
			}
			
			if (needOnCloseAction) {
				onCloseAction();	
			}
		});
        return button;
	}

    private void OnRateNow() {
        // The currency reward is for Google builds only, but the rated flag is set on every build,
        // which makes ShouldShow return false from then on.
        if (AJavaTools.Properties.IsBuildGoogle()) {
            Singleton.PlayerData.AddHardCurrency(amount, PlayerData.HCSource.RateTheGame, "Incentivized Rate Me", "CREDIT_IN_GAME_AWARD");
        }
    
        
         Singleton.PlayerData.GameRated = true;
        
		_mainPopup.Close();
        StorageManagerCached.Flush();
		// Storage is flushed before the store page is launched.
		Marketplace.LaunchRateTheGame();
	}

	private void OnNeverAskButton() {
		// Writing the maximum count makes ShouldShow return false from then on.
		StorageManagerCached.WriteCached(RATE_ME_TIMES_SHOWED_VAR_NAME, RATE_ME_MAX_SHOW_COUNT);
		StorageManagerCached.Flush();
	}

	private void OnRemindButton() {
    }

    public void AddOnCloseDelegate(GUIUtils.ButtonDelegate onClose) {
        if (_mainPopup != null) {
            _mainPopup.AddOnCloseDelegate(onClose);
            // Adds the caller's callback plus one that clears the pending action once the popup
            // closes. It only takes effect after Init has created the popup.
            _mainPopup.AddOnCloseDelegate(() => { _onCloseAction = null; });
            _onCloseAction = onClose;
        }
    }
    #endregion
}
