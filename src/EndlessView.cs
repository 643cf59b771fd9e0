/*
 * Runs the endless-mode leaderboard screen: Awake finds and wires its child UI by name, Start fits
 * the lists to the screen, and Init or EnableView start the loading of leaderboard scores or
 * received score challenges through SocialHelper. Results come back through static callbacks that
 * reach the live view via _instance, then coroutines fill the scroll lists one row per frame.
 * Click handlers, callbacks and CheckEventActive share the current leaderboard ID, time scope,
 * user scope, selected wave and "previous" buttons. StartGameCenterCommunication works as a busy
 * flag: clicks are ignored while it is set, and Update clears it after MAX_WAITING_TIME seconds if
 * no result arrives. CheckEventActive switches the whole screen between standard and event mode,
 * and Update runs it again on a timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Zenmetor.Localization;
using System.Text;

using static Zenmetor.GameCenterExtensions;


public class EndlessView : MonoBehaviour
{
	#region GUI ELEMENTS
	/// <summary>
	/// Parent of the instantiated loading prefab; Start moves it onto the challenges list so the
	/// spinner shows over whichever list panel is loading.
	/// </summary>
	private Transform _loadingIconOffset;
	private GameObject _loadingIcon;
	
	/// <summary>
	/// Each "previous" field remembers the button currently drawn tapped in its group, so the next
	/// click can untap it before tapping the new one.
	/// </summary>
	private UIButton _previousTimeScopeButton;
	private UIButton _previousListButton;
	private UIButton _previousWaveButton;
	private UIButton _playButton;
	private UIButton _challengeButton;
	private UIButton _globalButton;
	private UIButton _friendsButton;
	private UIButton _todayButton;
	private UIButton _weekButton;
	private UIButton _allTimeButton;
	private UIButton _totalScoreButton;
	private UIButton _eventScoreButton;
	private UIButton _prizesButton;
	private UIButton _eventRulesButton;
	private UIButton _tipsButton;
	
	/// <summary>
	/// Found as the "TimerText" child of the event score button; Update rewrites it every frame
	/// while event mode is on.
	/// </summary>
	private SpriteText _eventTimer;
	
	private Transform _totalScoreTransform;
	private Transform _eventScoreTransform;
	private Transform _standardPrizesTransform;
	private Transform _standardTipsTransform;
	private Transform _eventPrizesTransform;
	private Transform _eventTipsTransform;
	/// <summary>
	/// ShowHideEventButtons always sets these two roots to opposite states, so exactly one of the
	/// event or standard list decorations is visible.
	/// </summary>
	private Transform _eventOffsetList;
	private Transform _standardOffsetList;
	
	/// <summary>
	/// _usersList and _eventUsersList are cleared without destroying their rows, because the rows
	/// are pooled UserInfo objects held in _userInfoCache; the challenges and waves lists destroy
	/// their items.
	/// </summary>
	private UIScrollList _usersList;
	private UIScrollList _eventUsersList;
	private UIScrollList _wavesList;
	private UIScrollList _challengesList;
	
	private GameObject _userInfoPrefab;
	/// <summary>
	/// Awake picks one of each prefab pair from SylerenQualityRenderSettings.UseDynamicFont.
	/// </summary>
	private const string USER_INFO_PREFAB_DYNAMIC_FONT = "Assets/Resources/GUI/Prefabs/Popups/UserInfo.prefab";
	private const string USER_INFO_PREFAB = "Assets/Resources/GUI/Prefabs/Popups/UserInfo2.prefab";
	
	private GameObject _userChallengeInfoPrefab;
	private const string USER_CHALLENGE_INFO_PREFAB_DYNAMIC_FONR = "Assets/Resources/GUI/Prefabs/Popups/UserChallengeInfo.prefab";
	private const string USER_CHALLENGE_INFO_PREFAB = "Assets/Resources/GUI/Prefabs/Popups/UserChallengeInfo2.prefab";
	
	/// <summary>
	/// InitWaveList alternates these two prefabs by group index: even groups use the first, odd
	/// groups the second.
	/// </summary>
	private GameObject _waveGroupPrefab;
	private const string WAVE_GROUP_PREFAB = "Assets/Resources/GUI/Prefabs/Endless/Prefabs/WaveGroupInfo.prefab";
	private GameObject _waveGroupPrefab2;
	private const string WAVE_GROUP_PREFAB2 = "Assets/Resources/GUI/Prefabs/Endless/Prefabs/WaveGroupInfo2.prefab";
	
	/// <summary>
	/// The "Message" text; its parent holds the message frame, and showing or hiding the message
	/// toggles that parent.
	/// </summary>
	private SpriteText _text;
	
	/// <summary>
	/// Set by EnableView. While false, Update still runs the busy timeout but skips event polling
	/// and the event timer.
	/// </summary>
	private bool _viewEnabled;
	
	private LocalizationComponent _titleText;

	/// <summary>
	/// Every child found here by name is used later without null checks, so renaming a child in the
	/// prefab breaks this view. _instance is assigned last, after all fields the static callbacks
	/// read are ready.
	/// </summary>
	private void Awake()
	{
#region BUTTONS
		_playButton = Utils.FindComponent<UIButton>(transform, "PlayButton");
		GUIUtils.HookButton(_playButton, PlayButtonClick);
		
		_challengeButton = Utils.FindComponent<UIButton>(transform, "ChallengeButton");
		GUIUtils.HookButton(_challengeButton, ChallengeButtonClick);
		
		_globalButton = Utils.FindComponent<UIButton>(transform, "GlobalButton");
		GUIUtils.HookButton(_globalButton, GlobalButtonClick);
		
		_friendsButton = Utils.FindComponent<UIButton>(transform, "FriendsButton");
		GUIUtils.HookButton(_friendsButton, FriendsButtonClick);
		
		// The challenge button is hidden in every build. Its position is kept so the global button
		// can take its slot.
		var challengeButton = Utils.FindTransform(transform, "ChallengeButton");
		var chVector = new Vector3(0,0,0);
		if(challengeButton != null) 
		{
			challengeButton.gameObject.SetActiveRecursively(false);
			challengeButton.localScale = new Vector3(0,0,0);
			chVector = challengeButton.localPosition;
			
		}
		
		// On this build type the friends and global buttons are hidden. On all others the buttons
		// shift by one slot: friends takes global's old position and global takes the hidden
		// challenge button's position.
		if(AJavaTools.Properties.GetBuildType() == "fortumo"){
			var friendButton = Utils.FindTransform(transform, "FriendsButton");
			if(friendButton != null) 
			{
				friendButton.gameObject.SetActiveRecursively(false);
				friendButton.localScale = new Vector3(0,0,0);
			}
			
			var globalButton = Utils.FindTransform(transform, "GlobalButton");
			if(globalButton != null) 
			{
				globalButton.gameObject.SetActiveRecursively(false);
				globalButton.localScale = new Vector3(0,0,0);
			}
		}
		else 
		{
			_friendsButton.transform.localPosition = _globalButton.transform.localPosition;
			_globalButton.transform.localPosition = chVector;
		}
		
		
		_todayButton = Utils.FindComponent<UIButton>(transform, "TodayButton");
		GUIUtils.HookButton(_todayButton, TodayButtonClick);
		
		_weekButton = Utils.FindComponent<UIButton>(transform, "WeekButton");
		GUIUtils.HookButton(_weekButton, WeekButtonClick);
		
		_allTimeButton = Utils.FindComponent<UIButton>(transform, "AllTimeButton");
		GUIUtils.HookButton(_allTimeButton, AllTimeButtonClick);

		// The same build type also hides all three time-scope buttons, which leaves the default
		// AllTime scope in place.
		if(AJavaTools.Properties.GetBuildType() == "fortumo")
		{
			var allTimeButton = Utils.FindTransform(transform, "AllTimeButton");
			if(allTimeButton != null)
			{
				allTimeButton.gameObject.SetActiveRecursively(false);
				allTimeButton.localScale = new Vector3(0, 0, 0);
			}
			
			var weekButton = Utils.FindTransform(transform, "WeekButton");
			if (weekButton != null)
			{
				weekButton.gameObject.SetActiveRecursively(false);
				weekButton.localScale = new Vector3(0, 0, 0);
			}

			var todayButton = Utils.FindTransform(transform, "TodayButton");
			if(todayButton != null)
			{
				todayButton.gameObject.SetActiveRecursively(false);
				todayButton.localScale = new Vector3(0, 0, 0);
			}
		}

		_totalScoreButton = Utils.FindComponent<UIButton>(transform, "TotalScoreButton");
		GUIUtils.HookButton(_totalScoreButton, TotalScoreButtonClick);
		
		_eventScoreButton = Utils.FindComponent<UIButton>(transform, "EventScoreButton");
		GUIUtils.HookButton(_eventScoreButton, EventScoreButtonClick);
		
		// GetComponent is called straight on the lookup result, so the event score button must
		// have a "TimerText" child.
		_eventTimer = Utils.FindTransform(_eventScoreButton.transform, "TimerText").GetComponent<SpriteText>();
		
		
		_prizesButton = Utils.FindComponent<UIButton>(transform, "PrizesButton");
		GUIUtils.HookButton(_prizesButton, PrizesButtonClick);
		
		_tipsButton = Utils.FindComponent<UIButton>(transform, "TipsButton");
		GUIUtils.HookButton(_tipsButton, TipsButtonClick);
		
		_eventRulesButton = Utils.FindComponent<UIButton>(transform, "EventPrizesButton");
		GUIUtils.HookButton(_eventRulesButton, EventPrizesButtonClick);
		
		_standardPrizesTransform = Utils.FindTransform(transform, "StandardPrizeTransform");
		_standardTipsTransform = Utils.FindTransform(transform, "StandardTipsTransform");
		
		_eventPrizesTransform = Utils.FindTransform(transform, "EventPrizeTransform");
		_eventTipsTransform = Utils.FindTransform(transform, "EventTipsTransform");
		
		_eventOffsetList = Utils.FindTransform(transform, "EventOffsetList");
		_standardOffsetList = Utils.FindTransform(transform, "StandardOffsetList");
		
		_titleText = Utils.FindComponent<LocalizationComponent>(transform, "TitleText");
		
		_loadingIconOffset = Utils.FindTransform(transform, "LoadingIconOffset");
		// One loading icon per view. It is parented under its offset at zero local position and
		// kept inactive until a load starts.
		_loadingIcon = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/Loading.prefab");
		_loadingIcon.transform.parent = _loadingIconOffset;
		_loadingIcon.transform.localPosition = Vector3.zero;
		_loadingIcon.gameObject.SetActive(false);
		
		// ShowTappedState needs "__tapped" and "__untapped" children on each button; this starts
		// every list and time button untapped.
		ShowTappedState(_challengeButton, false);
		ShowTappedState(_globalButton, false);
		ShowTappedState(_friendsButton, false);
		
		ShowTappedState(_todayButton, false);
		ShowTappedState(_weekButton, false);
		ShowTappedState(_allTimeButton, false);
		ShowTappedStateWaveButton(_totalScoreButton, false);
		
		// The screen starts in standard mode; CheckEventActive may switch it to event mode later.
		_eventEnabled = false;
		ShowHideEventButtons(_eventEnabled);
#endregion

		_text = Utils.FindComponent<SpriteText>(transform, "Message");
		HideMessage();

		_usersList = Utils.FindComponent<UIScrollList>(transform, "UsersList");
		_eventUsersList = Utils.FindComponent<UIScrollList>(transform, "EventUsersList");
		_challengesList = Utils.FindComponent<UIScrollList>(transform, "ChallengesList");
		_wavesList = Utils.FindComponent<UIScrollList>(transform, "WavesList");

		var _patchUI = SylerenQualityRenderSettings.UseDynamicFont ? USER_INFO_PREFAB_DYNAMIC_FONT : USER_INFO_PREFAB;
		_userInfoPrefab = Utils.LoadAssetByPath(_patchUI) as GameObject;
		
		var _patchUIChalenge = SylerenQualityRenderSettings.UseDynamicFont ? USER_CHALLENGE_INFO_PREFAB_DYNAMIC_FONR : USER_CHALLENGE_INFO_PREFAB;
		_userChallengeInfoPrefab = Utils.LoadAssetByPath(_patchUIChalenge) as GameObject;
		
		_waveGroupPrefab = Utils.LoadAssetByPath(WAVE_GROUP_PREFAB) as GameObject;
		_waveGroupPrefab2 = Utils.LoadAssetByPath(WAVE_GROUP_PREFAB2) as GameObject;
		
		_challengesRootTransform = Utils.FindTransform(transform, "Challenges");
		_usersRootTransform = Utils.FindTransform(transform, "Users");
		
		// Going through the property resets the busy timeout counter as well.
		StartGameCenterCommunication = false;
		
		_elementHE = GetComponent<MapsScreen_HideableElement>();

		_initedWaveList = false;
		
		// Static callbacks such as OnGlobalUsersLoaded do nothing until this is set, and OnDestroy
		// sets it back to null.
		_instance = this;
	}
	
	/// <summary>
	/// Layout pass that runs once. It points screen placements at the UI camera, stretches the
	/// right side by the aspect modifier, and lines the users, event and challenge panels up on the
	/// center border. It then sizes each list's viewable width and collider, places the button
	/// rows, builds the wave list if Init has not already done so, and fills the overall score.
	/// </summary>
	void Start()
	{
		EZScreenPlacement[] screenPlacement = GetComponentsInChildren<EZScreenPlacement>(true);
		if((screenPlacement != null) && (screenPlacement.Length > 0))
		{
			for(int i = 0; i < screenPlacement.Length; i++)
			{
				screenPlacement[i].RenderCamera = Singleton.UI.UICamera;
			}
		}
		
		float aspectModifier = GUIUtils.GetAspectModifier();
		
		Transform rightSide = Utils.FindTransform(transform, "RightSide");
		Vector3 pos = rightSide.transform.localPosition;
		// Only the horizontal offset is scaled; for example an aspect modifier of 1.2 moves a
		// right side at x = 100 to x = 120.
		pos.x *= aspectModifier;
		rightSide.localPosition = pos;
		
		Transform middleLeft = Utils.FindTransform(transform, "MiddleLeft");
		Transform middleRight = Utils.FindTransform(transform, "MiddleRight");
		Transform centerBorder = Utils.FindTransform(transform, "CenterBorder");
		
		//////////////////////////////////////////////////////////////////////////////////////////
		// CENTER USER BORDER
		//////////////////////////////////////////////////////////////////////////////////////////
		SimpleSpriteAutoSized centerBorderSS = centerBorder.GetComponent<SimpleSpriteAutoSized>();
		SimpleSpriteAutoSized centerHorizontalBorderSS = Utils.FindComponent<SimpleSpriteAutoSized>(_usersRootTransform.gameObject, "CenterHorizontalBorder");
		
		// Target x is the center border's left edge minus half the horizontal border's width; for
		// example a border at 10 with width 4 and a horizontal border of width 6 gives 10 - 2 - 3
		// = 5.
		float newUserPosX = (centerBorder.localPosition.x - (centerBorderSS.width / 2f) - (centerHorizontalBorderSS.width / 2f));
		// Moves the users root by the gap between the horizontal border's current world x and the
		// target, keeping y and z.
		_usersRootTransform.localPosition = new Vector3(_usersRootTransform.localPosition.x - (centerHorizontalBorderSS.transform.position.x - newUserPosX), _usersRootTransform.localPosition.y, _usersRootTransform.localPosition.z);

		// The event list panel follows the users root's x, so both leaderboards draw in the same
		// column.
		_eventOffsetList.localPosition = new Vector3(_usersRootTransform.localPosition.x, _eventOffsetList.localPosition.y, _eventOffsetList.localPosition.z);

		//////////////////////////////////////////////////////////////////////////////////////////
		// CHALLENGES USER BORDER
		//////////////////////////////////////////////////////////////////////////////////////////
		pos = _challengesRootTransform.localPosition;
		// The challenges panel shares the users root's x so that the two panels, which are toggled
		// one at a time, occupy the same area.
		pos.x = _usersRootTransform.localPosition.x;
		_challengesRootTransform.localPosition = pos;
		
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		// USERS LIST
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		float oldUserWidthViewableArea = _usersList.viewableArea.x;
		// New width spans from the left screen marker to the center border.
		_usersList.viewableArea.x = centerBorder.localPosition.x - middleLeft.position.x;
		
		BoxCollider boxCollider = null;
		if(_usersList.collider != null)
		{
			boxCollider = _usersList.collider as BoxCollider;
			if(boxCollider != null)
			{
				// The collider is resized to the viewable area so touches and drags cover the
				// whole list; its depth is kept.
				boxCollider.size = new Vector3(_usersList.viewableArea.x, _usersList.viewableArea.y, boxCollider.size.z);
			}
		}
		
		pos = _usersList.transform.localPosition;
		// Shifts left by half the growth so the right edge stays put; for example widening from
		// 200 to 240 moves the list 20 units left.
		pos.x -= (_usersList.viewableArea.x - oldUserWidthViewableArea) / 2f;
		_usersList.transform.localPosition = pos;
		
		// The event users list copies the users list's width and x so switching modes does not
		// move the column.
		_eventUsersList.viewableArea.x = _usersList.viewableArea.x;
		_eventUsersList.transform.localPosition = new Vector3(_usersList.transform.localPosition.x, _eventUsersList.transform.localPosition.y, _usersList.transform.localPosition.z);
		
		if(_eventUsersList.collider != null)
		{
			boxCollider = _eventUsersList.collider as BoxCollider;
			if(boxCollider != null)
			{
				boxCollider.size = new Vector3(_eventUsersList.viewableArea.x, _eventUsersList.viewableArea.y, boxCollider.size.z);
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		// CHALLENGES LIST
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		_challengesList.viewableArea.x = _usersList.viewableArea.x;
		_challengesList.transform.localPosition = new Vector3(_usersList.transform.localPosition.x, _challengesList.transform.localPosition.y, _usersList.transform.localPosition.z);
		
		if(_challengesList.collider != null)
		{
			boxCollider = _challengesList.collider as BoxCollider;
			if(boxCollider != null)
			{
				boxCollider.size = new Vector3(_challengesList.viewableArea.x, _challengesList.viewableArea.y, boxCollider.size.z);
			}
		}
		
		Transform offsetListButtons = Utils.FindTransform(transform, "OffsetListButtons");
		pos = offsetListButtons.localPosition;
		// The list button row is not under the users root, so its x adds the list's local x to the
		// root's local x.
		pos.x = _usersList.transform.localPosition.x + _usersRootTransform.localPosition.x;
		offsetListButtons.localPosition = pos;
		
		Transform eventOffsetListButtons = Utils.FindTransform(transform, "EventOffsetListButtons");
		// Copied in world space because the event button row sits under a different parent.
		eventOffsetListButtons.position = new Vector3(offsetListButtons.position.x, eventOffsetListButtons.position.y, eventOffsetListButtons.position.z);
		
		Transform offsetTimeButtons = Utils.FindTransform(transform, "OffsetTimeButtons");
		pos = offsetTimeButtons.localPosition;
		pos.x = _usersList.transform.localPosition.x;
		offsetTimeButtons.localPosition = pos;
		
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		// WAVES LIST
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		oldUserWidthViewableArea = _wavesList.viewableArea.x;
		// The waves list spans from the center border to the right screen marker.
		_wavesList.viewableArea.x = middleRight.position.x - centerBorder.localPosition.x;  
		
		if(_wavesList.collider != null)
		{
			boxCollider = _wavesList.collider as BoxCollider;
			if(boxCollider != null)
			{
				boxCollider.size = new Vector3(_wavesList.viewableArea.x, _wavesList.viewableArea.y, boxCollider.size.z);
			}
		}		
		
		pos = _wavesList.transform.localPosition;
		// Places the list so it starts at its left edge plus one unit; for example a width of 100
		// gives x = -49.
		pos.x = (-_wavesList.viewableArea.x / 2f) + 1;
		_wavesList.transform.localPosition = pos;

		CompositeFrame backgroundText = Utils.FindComponent<CompositeFrame>(rightSide, "BackgroundText");
		// The background text and loading icon are both centered on the challenges list, in the
		// same local space as the challenges root.
		backgroundText.transform.localPosition = _challengesList.transform.localPosition + _challengesRootTransform.localPosition;
		
		_loadingIconOffset.localPosition = _challengesList.transform.localPosition + _challengesRootTransform.localPosition;

		_totalScoreTransform = Utils.FindTransform(middleRight, "TotalScore");
		pos = _totalScoreTransform.localPosition;
		// The total score block aligns with the waves list column; the event score block below
		// does the same.
		pos.x = _wavesList.transform.localPosition.x;
		_totalScoreTransform.localPosition = pos;

		// Init may run before Start and build the list first; the flag keeps the buttons from
		// being added twice.
		if (!_initedWaveList)
		{
			InitWaveList();
		}

		InitTotalScore(_totalScoreTransform);

		_eventScoreTransform = Utils.FindTransform(middleRight, "EventScore");
		pos = _eventScoreTransform.localPosition;
		pos.x = _wavesList.transform.localPosition.x;
		_eventScoreTransform.localPosition = pos;

		// High scores are saved each time this view starts.
		Singleton.EndlessManager.SaveHighScores();
	}
	
	/// <summary>
	/// Runs on every enable. A screen placement gets the UI camera only if it has none yet, then
	/// each placement is positioned again for the current screen.
	/// </summary>
	private void PositionOnScreenGUIElemets()
	{
		EZScreenPlacement[] screenPlacements = GetComponentsInChildren<EZScreenPlacement>(true);
		if((screenPlacements != null) && (screenPlacements.Length > 0))
		{
			EZScreenPlacement screenPlacement = null;
			for(int i = 0; i < screenPlacements.Length; i++)
			{
				screenPlacement = screenPlacements[i];
				if(screenPlacement.renderCamera == null)
				{
					screenPlacement.SetCamera(Singleton.UI.UICamera);
				}
				
				screenPlacement.PositionOnScreenRecursively();
			}
		}
	}
	
	/// <summary>
	/// Swaps the standard and event button sets, moves the prizes and tips buttons under the anchor
	/// transforms for the chosen mode at zero local offset, and sets the title. _prizesButton,
	/// _tipsButton and _titleText must already be found; Awake calls this only after finding them.
	/// </summary>
	private void ShowHideEventButtons(bool show)
	{
		if(_totalScoreButton != null)
		{
			_totalScoreButton.gameObject.SetActive(!show);
		}
		if(_eventOffsetList != null)
		{
			ShowGUIElements(_eventOffsetList, show);
		}
		if(_standardOffsetList != null)
		{
			ShowGUIElements(_standardOffsetList, !show);
		}
		
		if(_eventScoreButton != null)
		
		{
			_eventScoreButton.gameObject.SetActive(show);
		}
		if(_eventRulesButton != null)
		{
			_eventRulesButton.gameObject.SetActive(show);
		}
		
		if(show)
		{
			_prizesButton.transform.parent = _eventPrizesTransform;
			_prizesButton.transform.localPosition = Vector3.zero;
			_tipsButton.transform.parent = _eventTipsTransform;
			_tipsButton.transform.localPosition = Vector3.zero;

			// Default event title. Two known event map names pick a specific title, and any other
			// map or no current event keeps this default.
			string titleText = "BASE DEFENSE SPECIAL EVENT";
			GameEvent currentEvent = EndlessEventHelper.GetCurrentEvent();
			if (currentEvent != null)
			{
				if (currentEvent.GameEventMap == "mapEndless")
				{
					titleText = "PAINYARD EVENT";
				}
				else if (currentEvent.GameEventMap == "EventVillage1")
				{
					titleText = "VILLAGE ASSAULT EVENT";
				}
			}

			_titleText.SetString(titleText);
		}
		else
		{
			_prizesButton.transform.parent = _standardPrizesTransform;
			_prizesButton.transform.localPosition = Vector3.zero;
			_tipsButton.transform.parent = _standardTipsTransform;
			_tipsButton.transform.localPosition = Vector3.zero;
			
			_titleText.SetString("BASE DEFENSE");
		}
	}
	
	/// <summary>
	/// Relabels wave buttons for the given mode and hides or shows per-wave and per-group scores.
	/// Scores are hidden by setting alpha to 0, so the objects stay active. Standard mode puts the
	/// name left-anchored at a fixed offset; event mode centers the name and lock together.
	/// </summary>
	void InitWavesNames(bool eventEnable)
	{
		if((_allWavesButtons != null))
		{
			Vector3 captureScorePosLocal = new Vector3(-32.5f, 0f, 0f);
			
			for(int i = 0; i < _allWavesButtons.Count; i++)
			{   
				UIButton wavesButton = _allWavesButtons[i];
				
				SpriteText waveName = Utils.FindComponent<SpriteText>(wavesButton.transform, "Name");
				SimpleSpriteAutoSized waveLock =  Utils.FindComponent<SimpleSpriteAutoSized>(wavesButton.transform, "Lock");
				SpriteText captureScore = Utils.FindComponent<SpriteText>(wavesButton.transform, "Score");
				
				if(waveName != null)
				{
					// Labels count from 1, so button index 0 reads "WAVE 1", or "EVENT WAVE 1" in
					// event mode.
					waveName.Text = eventEnable ? 
						Zenmetor.Localization.Strings.GetStringFormat("EVENT WAVE {0}", new object[] { i + 1 }) :
						Zenmetor.Localization.Strings.GetStringFormat("WAVE {0}", new object[] { i + 1 });

					TextScale tx = waveName.GetComponent<TextScale>();
					if(tx != null)
					{
						// Event labels get twice the width limit (52.4 against 26.2) because the
						// event text is longer; TextScale.Scale then fits the text to that limit.
						if(eventEnable)
							tx.maxWidth = 52.4f;
						else
							tx.maxWidth = 26.2f;
						
						tx.Scale();
					}
					
					SpriteText.Anchor_Pos anchor = SpriteText.Anchor_Pos.Middle_Left;
					SpriteText.Alignment_Type alignment =  SpriteText.Alignment_Type.Left;
					Vector3 newPosWaveName = captureScorePosLocal;
					// Default lock position used in standard mode, one unit back on z.
					Vector3 newPosWaveLock = Vector3.back;
					if(eventEnable)
					{
						anchor = SpriteText.Anchor_Pos.Middle_Center;
						alignment = SpriteText.Alignment_Type.Center;
					
						if((waveLock != null) && (waveLock.renderer != null))
						{
							// Centers name plus lock with a 2-unit gap between them; for example a
							// name 30 wide and a lock 8 wide give 40 in total, so the name sits at
							// x = -5 and the lock at x = 16.
							float aspectComponent = waveName.TotalWidth + waveLock.width + 2;
							newPosWaveName = Vector3.left * (aspectComponent / 2f - waveName.TotalWidth / 2f);
							newPosWaveLock = Vector3.right * (aspectComponent / 2f - waveLock.width / 2f);
						}
						else
						{
							// Without a visible lock the centered name sits at the origin.
							newPosWaveName = Vector3.zero;
						}
					}
					
					waveName.SetAnchor(anchor);
					waveName.SetAlignment(alignment);
					waveName.transform.localPosition = newPosWaveName;
					
					if(waveLock != null)
					{
						waveLock.transform.localPosition = newPosWaveLock;    
					}
				}	        
				
				if(captureScore != null)
				{       
					// Alpha 0 hides the per-wave capture score in event mode, and alpha 1 restores
					// it in standard mode.
					Color colorCaptureScore = captureScore.Color;
					if(eventEnable)
					{
						colorCaptureScore.a = 0f;
					}
					else
					{
						colorCaptureScore.a = 1f;
					}
					
					captureScore.SetColor(colorCaptureScore);
				}
			}
		}
		
		if((_allWavesGroups != null))
		{
			for(int i = 0; i < _allWavesGroups.Count; i++)
			{   
				WaveGroupInfo wg = _allWavesGroups[i];
				
				// Each wave group's total score text is hidden or shown the same way, by alpha.
				SpriteText totalScore = Utils.FindComponent<SpriteText>(wg.transform, "TotalScore");
				
				if(totalScore != null)
				{       
					Color colorTotalScore = totalScore.Color;
					if(eventEnable)
					{
						colorTotalScore.a = 0f;
					}
					else
					{
						colorTotalScore.a = 1f;
					}
					
					totalScore.SetColor(colorTotalScore);
				}
			}
		}
	}
	
	/// <summary>
	/// A null button is ignored, but a button without both "__tapped" and "__untapped" children
	/// would throw.
	/// </summary>
	void ShowTappedState(UIButton button, bool show)
	{
		if(button != null)
		{
			Transform tapped = Utils.FindTransform(button.transform, "__tapped");
			Transform untapped = Utils.FindTransform(button.transform, "__untapped");
			
			tapped.gameObject.SetActive(show);
			untapped.gameObject.SetActive(!show);
		}
	}
	
	/// <summary>
	/// The total and event score buttons use the tapped and untapped children. Wave buttons instead
	/// tint their "__untappedCenter" sprite, bright green when selected and dull green otherwise,
	/// and make each "Glow" child white when selected or fully transparent otherwise.
	/// </summary>
	void ShowTappedStateWaveButton(UIButton button, bool show)
	{
		if(button != null)
		{
			if((button == _totalScoreButton) || (button == _eventScoreButton))
				ShowTappedState(button, show);
			else
			{
				Transform bl = Utils.FindTransform(button.transform, "__untappedCenter");
				var ss = bl.GetComponent<SimpleSpriteAutoSized>();
				if(ss != null)
				{
					Color c = new Color(0.4549f, 0.537f, 0.302f, 1f);
					Color g = new Color(0f, 0f, 0f, 0f);
					if(show)
					{
						c = new Color(0.32157f, 0.7961f, 0f, 1f);
						g = Color.white; 
					}
					
					ss.renderer.material.SetColor("_Color",  c);
					Transform glow = Utils.FindTransform(button.transform, "Glow"); 
					if(glow != null)
					{
						for(int i = 0; i < glow.childCount; i++)
						{
							Transform ch = glow.GetChild(i);
							if(ch != null)
							{
								ch.renderer.material.SetColor("_Color", g);
							}
						}
					}
				}
			}
		}
	}
	
	void ShowButton(UIButton button, bool show)
	{
		if(button!= null)
		{
			button.gameObject.SetActive(show);
		}
	}
	
	void ShowGUIElements(Transform rootTransform, bool show)
	{
		if(rootTransform != null)
		{
			rootTransform.gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// Seconds since the busy flag was last set; Update compares it with MAX_WAITING_TIME.
	/// </summary>
	private float timeSinceLastCommunication = 0f;
	private bool _startGameCenterCommunication;
	/// <summary>
	/// Busy flag for social loads. The setter resets the timeout when the value changes or when it
	/// is already true, so setting true again restarts the full wait; setting false over false
	/// leaves the counter alone.
	/// </summary>
	private bool StartGameCenterCommunication
	{
		get
		{
			return _startGameCenterCommunication;
		}
		set
		{
			if (_startGameCenterCommunication != value || _startGameCenterCommunication)
				timeSinceLastCommunication = 0f;

			_startGameCenterCommunication = value;
		}
	}
	
	/// <summary>
	/// _eventButtonClicked records that the event leaderboard was selected automatically; while it
	/// is set, wave clicks change only the selection and not the leaderboard.
	/// </summary>
	private bool _eventEnabled = false;
	private bool _eventButtonClicked = false;
	private float _timeSinceLastEventCheck = 0f;
	/// <summary>
	/// Both waits are in seconds: MAX_WAITING_TIME is the busy timeout, and
	/// MAX_WAITING_TIME_FOR_EVENT is the interval between event checks in standard mode.
	/// </summary>
	private float MAX_WAITING_TIME = 10f;
	private float MAX_WAITING_TIME_FOR_EVENT = 10f;

	#region VIEW
	void Update()
	{
		if(StartGameCenterCommunication)
		{
			timeSinceLastCommunication += TimeManager.DeltaTimeScaled;
			
			// After the timeout, clicks work again even if a social callback never arrived. A late
			// callback still fills the list, because the static handlers only check that the view
			// exists.
			if(timeSinceLastCommunication >= MAX_WAITING_TIME)
			{
				StartGameCenterCommunication = false;
				
				ShowLoadingIcon(false);
			}
		}
		
		if(!_viewEnabled)
			return;
		
		// In standard mode an event check starts every MAX_WAITING_TIME_FOR_EVENT seconds;
		// CheckEventActive resets the counter when it finishes. While a check is running, further
		// starts return at once because of the _isStartcheckEventActivity guard.
		if (!_eventEnabled) 
		{
			_timeSinceLastEventCheck += TimeManager.DeltaTimeScaled;
			
			if (_timeSinceLastEventCheck >= MAX_WAITING_TIME_FOR_EVENT)
			{
				StartCoroutine(CheckEventActive(false));
			}
		}
		
		if (_eventEnabled && _eventTimer != null)
		{
			GameEvent currentEvent = EndlessEventHelper.GetCurrentEvent();
			if (currentEvent != null) 
			{
				if (currentEvent.TimeLeft.TotalSeconds > 0) 
				{
					// Days are folded into hours so events longer than a day still show a single
					// counter; for example 1 day, 3 h, 5 min, 9 s shows "27:05:09".
					int hours = 24 * currentEvent.TimeLeft.Days + currentEvent.TimeLeft.Hours;
					_eventTimer.Text = string.Format("{0:00}:{1:00}:{2:00}", hours, currentEvent.TimeLeft.Minutes, currentEvent.TimeLeft.Seconds);
				}
				else
				{
					// An expired or vanished event makes the view check event state again, which
					// can switch the screen back to standard mode.
					StartCoroutine(CheckEventActive(false));
				}
			}
			else
			{
				StartCoroutine(CheckEventActive(false));
			}
		}   
	}
	#endregion
	
	#region INPUT

	void MainMenuButtonClick()
	{
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);
		StartCoroutine(MapFlowScript.MapFlow.GoToView(MapFlowScript.TypeView.MainMenu, null));
	}
	
	void PrizesButtonClick()
	{
		PopupManager.CreateEndlessPremissionPrizeWindow();
	}
	
	/// <summary>
	/// The start popup opens only for a current event whose info exists and is not ended.
	/// </summary>
	void EventPrizesButtonClick()
	{
		GameEvent ev = EndlessEventHelper.GetCurrentEvent();
		GameEventInfo info = EndlessEventHelper.GetCurrentEventInfo();
		if (ev != null && info != null && !info.IsEnded) 
		{
			PopupManager.CreateEventStartWindow(ev);
		}
	}

	void TipsButtonClick()
	{
		PopupManager.CreateEndlessTipsPopup();
	}
	
	/// <summary>
	/// The current game event is switched for gameplay first, so the lookup below sees the event
	/// that will be played. The mission is "mapEndless" unless that event has a non-empty map name.
	/// </summary>
	void PlayButtonClick()
	{		
		Singleton.GameEventsManager.SwitchCurrentGameEventForGameplay();
		
		string missionName = "mapEndless";
		GameEvent ev = EndlessEventHelper.GetCurrentEvent();
		if (ev != null && ev.GameEventMap != string.Empty) 
		{
			missionName = ev.GameEventMap;
		}
		
		// Picks the level description whose name matches; Find returns null when none does.
		var level = MapFlowScript.LevelDescriptions.Find(lev => lev.levelName == missionName);
		
		Loading.LoadMission(level, "LoadingScreenBrief", true, HintMessageType.Factoid);
	}
	
	/// <summary>
	/// Returns to the overall leaderboard. It clears the wave selection, points the current wave at
	/// the last unlocked one, and reloads whichever panel, users or challenges, was last shown.
	/// </summary>
	void TotalScoreButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedStateWaveButton(_previousWaveButton, false);
			ShowTappedStateWaveButton(_totalScoreButton, true);
			_previousWaveButton = _totalScoreButton;
			
			// With no wave selected (_selectedWaveNumber = -1), -1/5f = -0.2 truncates to 0, so
			// group 0 is unchecked; wave 7 would give group 1.
			int number = (int)(_selectedWaveNumber / 5f);
			_allWavesGroups[number].WaveGroupChecked(false);
			_selectedWaveNumber = -1;

			_leaderboardID = "FLCN_LAB_DEFENCE";
			
			// Clamps to the last button; for example 12 unlocked waves with 10 buttons set the
			// current wave to 9.
			if(Singleton.EndlessManager.LastWaveNumberUnlocked >= _allWavesButtons.Count)
			{
				Singleton.EndlessManager.CurrentWaveNumber = _allWavesButtons.Count - 1;
			}
			else
			{
				Singleton.EndlessManager.CurrentWaveNumber = Singleton.EndlessManager.LastWaveNumberUnlocked;    		
			}
			
			ShowButton(_playButton, true);
			
			// If the challenges panel was last active, its tapped state is redrawn and challenges
			// reload; otherwise the users panel is shown and scores reload.
			if(_previousListButton != _challengeButton)
			{
				ShowGUIElements(_usersRootTransform, true);    			
				ShowGUIElements(_challengesRootTransform, false);
				
				TryLoadUsersScores();
			}
			else
			{
				ShowTappedState(_previousListButton, false);
				ShowTappedState(_challengeButton, true);
				
				TryLoadChallenges();
			}
		}
	}
	
	/// <summary>
	/// Selects the event leaderboard with fixed AllTime and Global scopes, then resets the wave
	/// selection and reloads the active panel like TotalScoreButtonClick. Only the total score
	/// button is untapped here.
	/// </summary>
	void EventScoreButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedStateWaveButton(_totalScoreButton, false);
			
			int number = (int)(_selectedWaveNumber / 5f);
			_allWavesGroups[number].WaveGroupChecked(false);
			_selectedWaveNumber = -1;

			_leaderboardID = Singleton.GameEventsManager.GetCurrentEventLeaderboardID();
			_timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
			_userScope = UnityEngine.SocialPlatforms.UserScope.Global;

			if (Singleton.EndlessManager.LastWaveNumberUnlocked >= _allWavesButtons.Count)
			{
				Singleton.EndlessManager.CurrentWaveNumber = _allWavesButtons.Count - 1;
			}
			else
			{
				Singleton.EndlessManager.CurrentWaveNumber = Singleton.EndlessManager.LastWaveNumberUnlocked;    		
			}

			ShowButton(_playButton, true);

			if (_previousListButton != _challengeButton)
			{
				ShowGUIElements(_usersRootTransform, true);    			
				ShowGUIElements(_challengesRootTransform, false);

				TryLoadUsersScores();
			}
			else
			{
				ShowTappedState(_previousListButton, false);
				ShowTappedState(_challengeButton, true);

				TryLoadChallenges();
			}
		}
	}
	
	/// <summary>
	/// Shows the challenges panel in place of the users panel and loads received challenges;
	/// ignored while a load is busy.
	/// </summary>
	void ChallengeButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedState(_previousListButton, false);
			ShowTappedState(_challengeButton, true);
			_previousListButton = _challengeButton;
			
			ShowGUIElements(_usersRootTransform, false);
			ShowGUIElements(_challengesRootTransform, true);
			
			TryLoadChallenges();
		}
	}
	
	void GlobalButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedState(_previousListButton, false);
			ShowTappedState(_globalButton, true);
			_previousListButton = _globalButton;
			
			ShowGUIElements(_usersRootTransform, true);
			ShowGUIElements(_challengesRootTransform, false);
			
			// Clicking the scope that is already active reuses the cached scores after a short
			// delay instead of asking the platform again.
			bool isFakeLoading = (_userScope == UnityEngine.SocialPlatforms.UserScope.Global);
			_userScope = UnityEngine.SocialPlatforms.UserScope.Global;
			TryLoadUsersScores(isFakeLoading);
		}
	}
	
	void FriendsButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedState(_previousListButton, false);
			ShowTappedState(_friendsButton, true);
			_previousListButton = _friendsButton;
			
			ShowGUIElements(_usersRootTransform, true);
			ShowGUIElements(_challengesRootTransform, false);
			
			bool isFakeLoading = (_userScope == UnityEngine.SocialPlatforms.UserScope.FriendsOnly);
			_userScope = UnityEngine.SocialPlatforms.UserScope.FriendsOnly;
			TryLoadUsersScores(isFakeLoading);
		}
	}
	
	void TodayButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedState(_previousTimeScopeButton, false);
			ShowTappedState(_todayButton, true);
			_previousTimeScopeButton = _todayButton;
			
			// Same cache rule for time scopes: picking the current scope again gives a delayed
			// load from the cached list.
			bool isFakeLoading = (_timeScope == UnityEngine.SocialPlatforms.TimeScope.Today);
			_timeScope = UnityEngine.SocialPlatforms.TimeScope.Today;
			TryLoadUsersScores(isFakeLoading);
		}
	}
	
	void WeekButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedState(_previousTimeScopeButton, false);
			ShowTappedState(_weekButton, true);
			_previousTimeScopeButton = _weekButton;
			
			bool isFakeLoading = (_timeScope == UnityEngine.SocialPlatforms.TimeScope.Week);
			_timeScope = UnityEngine.SocialPlatforms.TimeScope.Week;
			TryLoadUsersScores(isFakeLoading);
		}
	}
	
	void AllTimeButtonClick()
	{
		if(!StartGameCenterCommunication)
		{
			ShowTappedState(_previousTimeScopeButton, false);
			ShowTappedState(_allTimeButton, true);
			_previousTimeScopeButton = _allTimeButton;
			
			bool isFakeLoading = (_timeScope == UnityEngine.SocialPlatforms.TimeScope.AllTime);
			_timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
			TryLoadUsersScores(isFakeLoading);
		}
	}  
	
	/// <summary>
	/// Clears the challenges list before loading. Devices without challenge support get a message,
	/// and a user who is not signed in starts a login instead.
	/// </summary>
	private void TryLoadChallenges(bool isFakeLoading = false)
	{
		HideMessage();
		ClearList(_challengesList, true);
		
		if(ScoreChallengeHelper.IsChallengesSupported())
		{
			if(SocialHelper.IsPlayerAuthenticated())
			{
				if(isFakeLoading)
				{
					StartCoroutine(FakeLoadChallenges());
				}
				else
				{
					LoadChallenges();
				}
			}
			else
			{
				LoginToSocialPlatform();
			}
		}
		else
		{
			ShowMessage(Strings.GetString("Challenges are not supported on this device"));
		}
	}
	
	#endregion
	
	#region SOCIAL
	/// <summary>
	/// Both user lists are cleared without destroying rows; the pooled rows are filled again by
	/// InitScoresList. A user who is not signed in gets a login, whose success handler loads the
	/// scores.
	/// </summary>
	private void TryLoadUsersScores(bool isFakeLoading = false)
	{
		HideMessage();
		ClearList(_usersList, false);
		ClearList(_eventUsersList, false);
		
		if(SocialHelper.IsPlayerAuthenticated())
		{
			if(isFakeLoading)
			{
				StartCoroutine(FakeLoadUserScores(_leaderboardID, _timeScope, _userScope));
			}
			else
			{
				LoadUserScores(_leaderboardID, _timeScope, _userScope);
			}
		}
		else
		{
			LoginToSocialPlatform();
		}
	}
	
	/// <summary>
	/// Builds VisibleWaveGroupsCount groups of 5 buttons each and flattens every button into
	/// _allWavesButtons, so button index i belongs to group i / 5; for example button 12 is in
	/// group 2. The second loop attaches click handlers to the buttons and does not click them.
	/// </summary>
	void InitWaveList()
	{
		_initedWaveList = true;
		ClearList(_wavesList, true);
		_allTimeButton.Clear();
		
		for(int j = 0; j < Singleton.EndlessManager.VisibleWaveGroupsCount; j++)
		{
			// Even group indices use the first prefab and odd ones the second, alternating the
			// group look down the list.
			GameObject prefab = (j % 2 == 0) ? _waveGroupPrefab : _waveGroupPrefab2;
			GameObject item = Instantiate(prefab) as GameObject;
			WaveGroupInfo waveGroup = item.GetComponent<WaveGroupInfo>();
			waveGroup.Init(Singleton.EndlessManager.GetWaveGroupName(j), 5, j, _eventEnabled);
			// Groups are 2 units narrower than the list's viewable area.
			waveGroup.SetWidth(_wavesList.viewableArea.x - 2f);
			_allWavesButtons.AddRange(waveGroup.WaveButtons);
			_allWavesGroups.Add(waveGroup);
			
			UIListItemContainer container = item.AddComponent<UIListItemContainer>();
			container.ScanChildren();
			_wavesList.AddItem(container);
			_wavesList.UpdateCamera();
		}
		
		for(int i = 0; i < _allWavesButtons.Count; i++)
		{
			WaveButtonClicked(i);
		}
	}


	/// <summary>
	/// Refreshes badges on each built group for the current mode; IndexOf returns the group's own
	/// position, the same as i.
	/// </summary>
	private void ReInitWaveBadges()
	{
		if ((_initedWaveList) && (_allWavesGroups != null))
		{
			for(int i = 0; i < _allWavesGroups.Count; i++)
			{
				WaveGroupInfo waveGroup = _allWavesGroups[i];
				waveGroup.ReInitBadges(5, _allWavesGroups.IndexOf(waveGroup), _eventEnabled);
			}
		}
	}
	
	/// <summary>
	/// The handler captures i, so each button keeps its own index. It checks and unchecks groups,
	/// may change the leaderboard to the group's board and reload, moves the tapped state, and sets
	/// the current wave only for unlocked waves.
	/// </summary>
	void WaveButtonClicked(int i)
	{
		GUIUtils.HookButton(_allWavesButtons[i], delegate()
		                    {
			if(!StartGameCenterCommunication)
			{				
				// Holds whether the wave is unlocked; it decides both the play button's visibility
				// and whether the current wave changes.
				bool isFakeLoading = Singleton.EndlessManager.IsWaveUnlocked(i);
				ShowButton(_playButton, isFakeLoading);
				
				// With no previous selection (-1) currentNumber is 0, and the _selectedWaveNumber
				// < 0 check still forces the groups to be rechecked.
				int currentNumber = (int)(_selectedWaveNumber / 5f);
				int newNumber = (int)(i / 5f);
				if((currentNumber != newNumber) || (_selectedWaveNumber < 0))
				{
					_allWavesGroups[currentNumber].WaveGroupChecked(false);
					_allWavesGroups[newNumber].WaveGroupChecked(true);
				}
				
				// While the event leaderboard is selected, wave clicks leave the leaderboard and
				// lists alone and only move the selection.
				if (!_eventButtonClicked)
				{
					string prevLeaderboardID = _leaderboardID;
					_leaderboardID = Singleton.EndlessManager.GetLeaderboardID(newNumber);
					// Cached scores are reused only when the leaderboard is unchanged and the app
					// has not resumed since the last load; the first click after a resume always
					// goes to the platform.
					bool isNeedFakeLoading = (prevLeaderboardID.Equals(_leaderboardID) && !_isNeedLoadUsers);
					if(_previousListButton == _challengeButton)
					{
						TryLoadChallenges(isNeedFakeLoading);
					}
					else
					{
						TryLoadUsersScores(isNeedFakeLoading);
					}
						
						if (_isNeedLoadUsers) 
						{
							_isNeedLoadUsers = false;
						}
				}
				
				ShowTappedStateWaveButton(_previousWaveButton, false);	    
				_selectedWaveNumber = i;
				UIButton currentWaveButton = _allWavesButtons[_selectedWaveNumber];
				ShowTappedStateWaveButton(currentWaveButton, true);
				_previousWaveButton = currentWaveButton;
	    		
				if(isFakeLoading)
				{
					Singleton.EndlessManager.CurrentWaveNumber = _selectedWaveNumber;
				}
			}
		});
	}
	
	/// <summary>
	/// Writes the overall caption and score into both tapped and untapped states. The "NewBadge"
	/// renderers go to the GUI layer when the overall best score was updated, and to the default
	/// layer otherwise.
	/// </summary>
	void InitTotalScore(Transform totalScoreTransform)
	{
		Transform tappedScore = Utils.FindTransform(totalScoreTransform, "__tapped");
		Transform untappedScore = Utils.FindTransform(totalScoreTransform, "__untapped");
		
		if(tappedScore != null)
		{
			Utils.InitSpriteText(tappedScore, "Caption", Strings.GetString("OVERALL") + ":");
			Utils.InitSpriteText(tappedScore, "Score", Singleton.PlayerData.SurvivalScore.ToString());
		}
		
		if(untappedScore != null)
		{
			Utils.InitSpriteText(untappedScore, "Caption", Strings.GetString("OVERALL") + ":");
			Utils.InitSpriteText(untappedScore, "Score", Singleton.PlayerData.SurvivalScore.ToString());
		}
		
		Transform newBadge = Utils.FindTransform(totalScoreTransform, "NewBadge");
		int layer = Singleton.EndlessManager.IsOverallMaxScoreUpdated() ? Const.GUILayer : Const.DefaultLayer;
		Utils.SetLayerToRenderers(newBadge.gameObject, layer);
	}
	
	/// <summary>
	/// Falls back to looking up "EventScore" itself when given null, and writes the event session
	/// score only while a current event exists.
	/// </summary>
	void InitEventScore(Transform eventScoreTransform)
	{
		if(eventScoreTransform == null)
		{
			eventScoreTransform = Utils.FindTransform(transform, "EventScore");
		}
		
		GameEvent ev = EndlessEventHelper.GetCurrentEvent();

		if(ev != null)
		{
			Transform tappedScore = Utils.FindTransform(eventScoreTransform, "__tapped");
			Transform untappedScore = Utils.FindTransform(eventScoreTransform, "__untapped");
			
			if(tappedScore != null)
			{
				Utils.InitSpriteText(tappedScore, "Score", Singleton.PlayerData.SurvivalScoreForEventSession.ToString());
			}
			
			if(untappedScore != null)
			{
				Utils.InitSpriteText(untappedScore, "Score", Singleton.PlayerData.SurvivalScoreForEventSession.ToString());
			}
		}
	}
	
	/// <summary>
	/// Badge refresh used when the view is hidden; unlike InitTotalScore it checks both the
	/// transform and the badge for null.
	/// </summary>
	private void ReinitTotalScoreBadge(Transform totalScoreTransform)
	{
		if(totalScoreTransform != null)
		{
			Transform newBadge = Utils.FindTransform(totalScoreTransform, "NewBadge");
			if(newBadge)
			{
				int layer = Singleton.EndlessManager.IsOverallMaxScoreUpdated() ? Const.GUILayer : Const.DefaultLayer;
				Utils.SetLayerToRenderers(newBadge.gameObject, layer);
			}
		}
	}
	
	/// <summary>
	/// Public entry point. It builds the wave list if needed, clears all lists, redraws the tapped
	/// time and user scope buttons from the stored scopes, and chooses the selected wave or the
	/// last unlocked one. It then picks the leaderboard: the event board when an event is running,
	/// otherwise the wave group's board or the overall board. Finally it loads scores or starts a
	/// login.
	/// </summary>
	public void Init()
	{
		if (!_initedWaveList)
		{
			InitWaveList();
		}
		
		ClearList(_usersList, false);
		ClearList(_eventUsersList, false);
		ClearList(_challengesList, true);
		HideMessage();
		
		UIButton timeScopeButton = _allTimeButton;
		if(_timeScope == UnityEngine.SocialPlatforms.TimeScope.Week)
		{
			timeScopeButton = _weekButton;
		}
		else if(_timeScope == UnityEngine.SocialPlatforms.TimeScope.Today)
		{
			timeScopeButton = _todayButton;
		}
		ShowTappedState(_previousTimeScopeButton, false);
		ShowTappedState(timeScopeButton, true);
		_previousTimeScopeButton = timeScopeButton;

		UIButton userScopeButton = _globalButton;
		if(_userScope == UnityEngine.SocialPlatforms.UserScope.FriendsOnly)
		{
			userScopeButton = _friendsButton;
		}		
		ShowTappedState(_previousListButton, false);
		ShowTappedState(userScopeButton, true);
		_previousListButton = userScopeButton;

		ShowGUIElements(_usersRootTransform, true);    			
		ShowGUIElements(_challengesRootTransform, false);
		
		// A wave chosen earlier takes priority; otherwise the last unlocked wave is used, clamped
		// to the button count.
		if(_selectedWaveNumber >= 0)
		{
			Singleton.EndlessManager.CurrentWaveNumber = _selectedWaveNumber;
		}
		else
		{
			if(Singleton.EndlessManager.LastWaveNumberUnlocked >= _allWavesButtons.Count)
			{
				Singleton.EndlessManager.CurrentWaveNumber = _allWavesButtons.Count - 1;
			}
			else
			{
				Singleton.EndlessManager.CurrentWaveNumber = Singleton.EndlessManager.LastWaveNumberUnlocked;    		
			}
		}

		int newWaveGroupNumber = -1;
		UIButton wavesButton = _totalScoreButton;
		// An existing selection keeps its button. Otherwise a valid current wave becomes the
		// selection and the list scrolls to its group; with neither, the total score button stays
		// tapped and the group number stays -1.
		if(_selectedWaveNumber >= 0)
		{
			wavesButton = _allWavesButtons[_selectedWaveNumber];
			newWaveGroupNumber = (int)(_selectedWaveNumber / 5f);
		}
		else if(Singleton.EndlessManager.CurrentWaveNumber >= 0 && Singleton.EndlessManager.CurrentWaveNumber < _allWavesButtons.Count)
		{
			_selectedWaveNumber = Singleton.EndlessManager.CurrentWaveNumber;
			wavesButton = _allWavesButtons[_selectedWaveNumber];
			
			newWaveGroupNumber = (int)(Singleton.EndlessManager.CurrentWaveNumber / 5f);
			
			_wavesList.ScrollToItem(newWaveGroupNumber, 0f);
		}
		ShowTappedStateWaveButton(_previousWaveButton, false);
		ShowTappedStateWaveButton(wavesButton, true);
		_previousWaveButton = wavesButton;

		var currEvent = EndlessEventHelper.GetCurrentEvent();
		var evInfo = EndlessEventHelper.GetCurrentEventInfo();
		// A running event overrides the wave's leaderboard with the event board and forces AllTime
		// and Global. The scope buttons tapped above still show the earlier scopes.
		if (currEvent != null && evInfo != null && !evInfo.IsEnded)
		{
			ShowTappedStateWaveButton(_totalScoreButton, false);
			ShowTappedStateWaveButton(_eventScoreButton, true);

			_eventButtonClicked = true;
			_leaderboardID = Singleton.GameEventsManager.GetCurrentEventLeaderboardID();
			_timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
			_userScope = UnityEngine.SocialPlatforms.UserScope.Global;
		}
		else
		{
			_eventButtonClicked = false;
			// A group number of -1 means no wave is selected, so the overall leaderboard is used.
			if(newWaveGroupNumber < 0)
			{
				_leaderboardID = "FLCN_LAB_DEFENCE";
			}
			else
			{
				_leaderboardID = Singleton.EndlessManager.GetLeaderboardID(newWaveGroupNumber);
			}
		}
		if(SocialHelper.IsPlayerAuthenticated())
		{
			LoadUserScores(_leaderboardID, _timeScope, _userScope);
		}
		else
		{
			LoginToSocialPlatform();
		}
	}
	
	/// <summary>
	/// Sets the busy flag before the login call so clicks are blocked until the login result or the
	/// timeout. This build type never shows the spinner.
	/// </summary>
	void LoginToSocialPlatform()
	{
		StartGameCenterCommunication = true;
		
		SocialHelper.Login(LoginToSocialSuccess, LoginToSocialFail);
		
		if(AJavaTools.Properties.GetBuildType() == "fortumo")
		{
			ShowLoadingIcon(false);
		}
		else
		{
			ShowLoadingIcon(true);
		}
	}
	
	/// <summary>
	/// Setting the event check counter to its limit makes the next Update start an event check at
	/// once, as long as the view is enabled and not yet in event mode.
	/// </summary>
	void LoginToSocialSuccess()
	{
		HideMessage();
		LoadUserScores(_leaderboardID, _timeScope, _userScope);
		_timeSinceLastEventCheck = MAX_WAITING_TIME_FOR_EVENT;
	}
	
	/// <summary>
	/// Without a signed-in user the screen drops to standard mode and the busy state ends.
	/// </summary>
	void LoginToSocialFail()
	{
		_eventEnabled = false;
		ShowHideEventButtons(_eventEnabled);
		
		StartGameCenterCommunication = false;
		
		ShowLoadingIcon(false);
	}
	
	private void ShowLoadingIcon(bool show)
	{
		_loadingIcon.gameObject.SetActive(show);
	}
	
	/// <summary>
	/// TextScale is added the first time a message is shown, sized to the parent frame's width and
	/// height; later messages reuse it.
	/// </summary>
	private void ShowMessage(string message)
	{
		_text.transform.parent.gameObject.SetActive(true);
		_text.Text = message;
		TextScale script = _text.GetComponent<TextScale>();
		if(script == null)
		{
			CompositeFrame cf = _text.transform.parent.gameObject.GetComponent<CompositeFrame>();
			script = _text.gameObject.AddComponent<TextScale>();
			script.maxWidth = cf.width;
			script.maxHeight = cf.height;
		}
		
		script.Scale();
	}
	
	private void HideMessage()
	{
		_text.transform.parent.gameObject.SetActive(false);
	}
	
	#region FOR LAG SIMULATOR
	/// <summary>
	/// Returns the cached list for the given user scope after 0.25 seconds, going through the same
	/// busy flag and spinner as a real load so the screen behaves the same.
	/// </summary>
	private IEnumerator FakeLoadUserScores(string leaderboardID, UnityEngine.SocialPlatforms.TimeScope timeScope, UnityEngine.SocialPlatforms.UserScope userScope)
	{
		StartGameCenterCommunication = true;
		ShowLoadingIcon(true);
		float fakeDelayInSeconds = 0.25f;
		yield return new WaitForSeconds(fakeDelayInSeconds);
		
		yield return StartCoroutine(InitScoresList(userScope == UnityEngine.SocialPlatforms.UserScope.Global ? _globalScores : _friendsScores));
	}
	
	/// <summary>
	/// Same delayed replay for challenges, rebuilding from the cached challenges and friend
	/// profiles.
	/// </summary>
	private IEnumerator FakeLoadChallenges()
	{
		StartGameCenterCommunication = true;
		ShowLoadingIcon(true);
		float fakeDelayInSeconds = 0.25f;
		yield return new WaitForSeconds(fakeDelayInSeconds);
		
		yield return StartCoroutine(InitChallengeList());
	}
	#endregion

	/// <summary>
	/// Only FriendsOnly and Global load anything; any other scope does nothing and leaves the busy
	/// flag as it was.
	/// </summary>
	private void LoadUserScores(string leaderboardID, UnityEngine.SocialPlatforms.TimeScope timeScope, UnityEngine.SocialPlatforms.UserScope userScope)
	{
		if(userScope == UnityEngine.SocialPlatforms.UserScope.FriendsOnly)
		{
			LoadFriendsScores(leaderboardID, timeScope);
		}
		else if(userScope == UnityEngine.SocialPlatforms.UserScope.Global)
		{
			LoadGlobalUsersScores(leaderboardID, timeScope);
		}
	}
	
    /// <summary>
    /// Static so the callback holds no reference to a destroyed view; results arriving after
    /// OnDestroy are dropped. Scores are copied and sorted by ascending rank before the list is
    /// built.
    /// </summary>
    private static void OnGlobalUsersLoaded(IEnumerable<SocialHelper.ScoreInfo> scores)
    {
        if (Exist)
        {
            _instance._globalScores = new List<SocialHelper.ScoreInfo>(scores);
            if (_instance._globalScores.Count > 0)
            {
                _instance._globalScores = _instance._globalScores.OrderBy(s => s.Score.rank).ToList();
            }
            _instance.StartCoroutine(_instance.InitScoresList(_instance._globalScores));
        }
    }
    
    private void LoadGlobalUsersScores(string leaderboardID, UnityEngine.SocialPlatforms.TimeScope timeScope)
    {
        StartGameCenterCommunication = true;
        ShowLoadingIcon(true);
        
		_timeScope = timeScope;
        Debug.Log("========================================== EndlessView: Singleton.OnFriendsOrGlobalScoresLoaded = OnGlobalUsersLoaded");
        // The same handler is also stored on Singleton.OnFriendsOrGlobalScoresLoaded before the
        // request starts.
        Singleton.OnFriendsOrGlobalScoresLoaded = OnGlobalUsersLoaded;
        SocialHelper.LoadGlobalScores(leaderboardID, timeScope, OnGlobalUsersLoaded);
    }
    
    private void LoadFriendsScores(string leaderboardID, UnityEngine.SocialPlatforms.TimeScope timeScope)
    {
        StartGameCenterCommunication = true;
        ShowLoadingIcon(true);
        
		_timeScope = timeScope;
        Debug.Log("========================================== EndlessView: Singleton.OnFriendsOrGlobalScoresLoaded = OnFriendsScoresLoaded");
        Singleton.OnFriendsOrGlobalScoresLoaded = OnFriendsScoresLoaded;
        SocialHelper.LoadFriendsScores(leaderboardID, timeScope, OnFriendsScoresLoaded);
    }
    
    /// <summary>
    /// Friends counterpart of OnGlobalUsersLoaded: copies the scores, sorts by ascending rank, and
    /// builds the list.
    /// </summary>
    private static void OnFriendsScoresLoaded(IEnumerable<SocialHelper.ScoreInfo> scores)
    {
        if (Exist)
        {
            _instance._friendsScores = new List<SocialHelper.ScoreInfo>(scores);
            if (_instance._friendsScores.Count > 0)
            {
                _instance._friendsScores = _instance._friendsScores.OrderBy(s => s.Score.rank).ToList();
            }
            _instance.StartCoroutine(_instance.InitScoresList(_instance._friendsScores));
        }
    }

	/// <summary>
	/// Stores the friend profiles fetched for the challenge issuers, then builds the challenge
	/// list.
	/// </summary>
	private static void OnChallengesUsersLoaded(IEnumerable<UnityEngine.SocialPlatforms.IUserProfile> users)
	{
		if (Exist)
		{
            _instance._challengeFriends = new List<UnityEngine.SocialPlatforms.IUserProfile>(users);
            _instance.StartCoroutine(_instance.InitChallengeList());
		}
	}
	
	/// <summary>
	/// Keeps one challenge per friend, the one with the highest score; for example a friend with
	/// challenges of 300 and 500 keeps only 500. It then loads those friends' profiles. A null
	/// result goes straight to InitChallengeList, which shows the no-challenges message.
	/// </summary>
	private static void OnChallengesLoaded(List<ScoreChallengeHelper.ScoreChallengeInfo> challenges)
	{
		if (Exist)
		{
			_instance._playerChallenges = challenges;
			
			if(_instance._playerChallenges != null)
			{
				HashSet<string> friendIds = new HashSet<string>();
				for(int i = 0; i < _instance._playerChallenges.Count; i++)
				{
					friendIds.Add(_instance._playerChallenges[i].FriendID);
				}
				
				var playerChallenges = new List<ScoreChallengeHelper.ScoreChallengeInfo>();
				foreach(var friendId in friendIds)
				{
					var challs = _instance._playerChallenges.FindAll(s => s.FriendID == friendId);
					challs = challs.OrderByDescending(s => s.ScoreChallenge.score.value).ToList();
					// challs always has at least one entry, because every friend ID was collected
					// from this same list.
					playerChallenges.Add(challs[0]);
				}
				_instance._playerChallenges = playerChallenges;
				SocialHelper.LoadFriendsList(friendIds.ToArray(), OnChallengesUsersLoaded);
			}
			else
			{
				_instance.StartCoroutine(_instance.InitChallengeList());
			}
		}
	}

	/// <summary>
	/// The challenge helper is looked up per current leaderboard ID, so the challenges loaded
	/// depend on the selected wave group or overall board.
	/// </summary>
	private void LoadChallenges()
	{
		StartGameCenterCommunication = true;
		ShowLoadingIcon(true);

		var endlessChallengeHelper = Singleton.GetEndlessChallengeHelper(_leaderboardID);
		endlessChallengeHelper.LoadReceivedChallenges(OnChallengesLoaded);
	}

    /// <summary>
    /// Drops challenges with no score challenge and adds one row per frame for each one whose
    /// issuer is among the loaded friend profiles. The message appears only when no row was added,
    /// and the busy state ends in every case.
    /// </summary>
    private IEnumerator InitChallengeList()
    {
        bool isAnyChallengeExists = false;
        if(_playerChallenges != null)
		{
			_playerChallenges.RemoveAll(s => s.ScoreChallenge == null);
			
			if(_playerChallenges.Count > 0)
			{            
				for(int i = 0; i < _playerChallenges.Count; i++)
				{
					var playerChallenge = _playerChallenges[i];
					if(playerChallenge.ScoreChallenge != null)
					{
						var friend = _challengeFriends.Find(f => f.id == playerChallenge.ScoreChallenge.issuingPlayerID);
						if(friend != null)
						{
							isAnyChallengeExists = true;
							InitScoreChallengeInfo(playerChallenge.ScoreChallenge, friend);
							yield return null;
						}
					}
				}
			}
		}
		
		if(!isAnyChallengeExists)
		{
			ShowMessage(Strings.GetString("There are no active challenges issued by other players."));
		}
		
		StartGameCenterCommunication = false;
		ShowLoadingIcon(false);
	}

	/// <summary>
	/// The age is truncated whole days, so 1.9 days reads as 1; 0 shows "TODAY", 1 uses the
	/// singular and anything above 1 the plural.
	/// </summary>
	private void InitScoreChallengeInfo(ScoreChallenge scoreChallenge, UnityEngine.SocialPlatforms.IUserProfile friend)
	{
		GameObject item = Instantiate(_userChallengeInfoPrefab) as GameObject;
		var userInfo = item.GetComponent<UserChallengeInfo>();
		
		var daysAgo = System.DateTime.Now - scoreChallenge.issueDate;
		int intDaysAgo = (int)daysAgo.TotalDays;
		string daysString = Strings.GetString("TODAY");
		
		if(intDaysAgo > 0)
		{
			daysString = intDaysAgo.ToString() + " " + (intDaysAgo > 1 ? Strings.GetString("DAYS AGO") : Strings.GetString("DAY AGO"));
		}
		
		userInfo.Init(daysString, friend.userName, scoreChallenge.score.value);
		userInfo.SetWidth(_challengesList.viewableArea.x);
		
		UIListItemContainer itemContainer = item.AddComponent<UIListItemContainer>();
		itemContainer.ScanChildren();
		_challengesList.AddItem(itemContainer);
		_challengesList.UpdateCamera();
		
		// Declining tells the helper for the current leaderboard, removes this row, and shows the
		// empty message once the last row is gone.
		GUIUtils.HookButton(userInfo.DeclineButton, delegate()
			{
				var endlessChallengeHelper = Singleton.GetEndlessChallengeHelper(_leaderboardID);
                endlessChallengeHelper.DeclineChallenge(friend.id, scoreChallenge);
				
				_challengesList.RemoveItem(itemContainer, true);
				_challengesList.UpdateCamera();
                if (_challengesList.Count == 0) ShowMessage(Strings.GetString("There are no active challenges issued by other players."));
			});
	}
	
	/// <summary>
	/// Builds the users list one row per frame, reusing pooled rows by index. maxScore is the wave
	/// group's best when the leaderboard belongs to a group and the overall score otherwise. Event
	/// mode writes to the event list and takes maxPercentage from the first prize with a positive
	/// leader condition. An empty or null list shows a message, and the busy state ends in both
	/// cases.
	/// </summary>
	private IEnumerator InitScoresList(List<SocialHelper.ScoreInfo> scores)
	{
		if(scores != null && scores.Count > 0)
		{	
			int waveGroupNumber = Singleton.EndlessManager.GetWaveGroupNumber(_leaderboardID);
			long maxScore = Singleton.PlayerData.SurvivalScore;
			if(waveGroupNumber >= 0)
			{
				maxScore = (long)Singleton.EndlessManager.GetWaveGroupMaxScore(waveGroupNumber);
			}
			
			int index = 0;
			int localPlayerIndex = 0;
			
			UIScrollList list = _usersList;
			float maxPercentage = 1f;
			if(_eventEnabled)
			{
				list = _eventUsersList;
				
				var evt = EndlessEventHelper.GetCurrentEvent();
				if(evt != null)
				{
					var prize = evt.GameEventPrizes.Find(prz => prz.ConditionCompleteLeader > 0f);
					if (prize != null)
					{ 
						maxPercentage = prize.ConditionCompleteLeader;
					}
				}
			}
			
			// Displayed ranks start at the first entry's rank and go up by one per row; for
			// example a first rank of 41 gives rows 41, 42, 43 whatever ranks the later entries
			// carry.
			int playerRank = scores[0].Score.rank;
			foreach(var scoreInfo in scores)
			{
				bool isLocalPlayer = SocialHelper.LocalUser.id == scoreInfo.User.id;
				if(isLocalPlayer)
				{
					localPlayerIndex = index;
				}
				
				// The pool grows to the longest list seen; shorter lists reuse only the first
				// rows.
				UserInfo userInfo = GetUserInfoFromCache(index);
				if(userInfo == null)
				{
					userInfo = CreateUserInfo();
				}
				
				InitUserInfo(userInfo, scoreInfo, maxScore, maxPercentage, isLocalPlayer, playerRank);
				AddUserInfoToList(userInfo, list);
				playerRank++;
				index++;
				
				yield return null;
			}
			
			// Scrolls to the local player's row, or to row 0 when the player is not in the list.
			list.ScrollToItem(localPlayerIndex, 0.25f);		
			list.RepositionItems();
			list.UpdateCamera();
		}
		else
		{
			string messageText = string.Empty;
			if(_eventEnabled)
			{
				messageText = Strings.GetString("EVENT NO NETWORK CONNECTION OR NO SCORE");
			}
			else
			{
				messageText = Strings.GetString("NO NETWORK CONNECTION OR NO SCORE");
			}
			
			ShowMessage(messageText);
		}
		
		StartGameCenterCommunication = false;
		ShowLoadingIcon(false);
	}
	
	/// <summary>
	/// New rows start one camera height above the UI camera until the list places them, and are
	/// added to the pool so later loads can reuse them.
	/// </summary>
	UserInfo CreateUserInfo()
	{
		GameObject item = Instantiate(_userInfoPrefab) as GameObject;
		UserInfo userInfo = item.GetComponent<UserInfo>();
		userInfo.transform.position = Singleton.UI.UICamera.transform.position + Vector3.up * Singleton.UI.UICamera.orthographicSize * 2f;
		
		_userInfoCache.Add(userInfo);
		return userInfo;
	}
	
	/// <summary>
	/// Out-of-range indexes return null, which tells InitScoresList to create a new row.
	/// </summary>
	UserInfo GetUserInfoFromCache(int index)
	{
		if(index < 0 || index >= _userInfoCache.Count)
		{
			return null;
		}
		
		return _userInfoCache[index];
	}
	
	/// <summary>
	/// Destroys every pooled row; only OnDestroy calls this.
	/// </summary>
	void ClearUserInfoCache()
	{
		for(int i = 0; i < _userInfoCache.Count; i++)
		{
			if(_userInfoCache[i] != null)
			{
				Destroy(_userInfoCache[i].gameObject);
			}
		}
		
		_userInfoCache.Clear();
	}
	
	/// <summary>
	/// The container is added only once per row, because pooled rows keep it between loads.
	/// </summary>
	void AddUserInfoToList(UserInfo userInfo, UIScrollList list)
	{
		userInfo.SetWidth(list.viewableArea.x);
		
		UIListItemContainer container = userInfo.GetComponent<UIListItemContainer>();
		if(container == null)
		{
			container = userInfo.gameObject.AddComponent<UIListItemContainer>();
		}
		
		container.ScanChildren();
		list.AddItem(container);
	}
	
	/// <summary>
	/// Rows are pooled, so both buttons are unhooked before being hooked again; otherwise handlers
	/// from earlier loads would pile up. The challenge helper is used only when no event is
	/// current, and a challenge button appears only for other players in friends scope whom the
	/// helper allows. The change button hides itself while the user info popup is open.
	/// </summary>
	void InitUserInfo(UserInfo userInfo, SocialHelper.ScoreInfo scoreInfo, long maxScore, float maxPercentage, bool isLocalPlayer, int playerRank)
	{
		userInfo.gameObject.SetActive(true);
		userInfo.Init(playerRank, scoreInfo.User.userName, scoreInfo.Score.value, isLocalPlayer, scoreInfo.MaxRankInLeaderboard, maxPercentage);

		var endlessChallengeHelper = EndlessEventHelper.GetCurrentEvent() == null ? Singleton.GetEndlessChallengeHelper(_leaderboardID) : null;
		bool isChallengeAvailable = endlessChallengeHelper != null ? endlessChallengeHelper.CanSendScoreChallengeToPlayer(scoreInfo.User.id, maxScore) : false;
		
		bool challengeToFriend = _previousListButton == _friendsButton;
		bool isFriendsScores = (_userScope == UnityEngine.SocialPlatforms.UserScope.FriendsOnly);
		
		GUIUtils.UnHookButton(userInfo.ChallengeButton);
		if(!isLocalPlayer && isChallengeAvailable && isFriendsScores)
		{
			string[] userIDs = new string[]{ scoreInfo.User.id };
			string message = Zenmetor.Localization.Strings.GetStringFormat("Beat my score {0}", new object[] { maxScore });
			
			GUIUtils.HookButton(userInfo.ChallengeButton, delegate()
                {
                    // After sending, the button hides so the same row cannot send the challenge
                    // twice.
                    endlessChallengeHelper.SendScoreChallengeToPlayer(userIDs, maxScore, message, null, challengeToFriend);
                    userInfo.ShowChallengeButton(false);
                });

			userInfo.ShowTopText(false);
		}
		else
		{
			userInfo.ShowChallengeButton(false);
			if(_eventEnabled)
				userInfo.ShowTopText(true);
		}
		
		GUIUtils.UnHookButton(userInfo.ChangeButton);
		GUIUtils.HookButton(userInfo.ChangeButton, delegate()
			{
				var checkedTransform = userInfo.ChangeButton.transform;
				checkedTransform.gameObject.SetActive(false);
				
				// The popup receives the row's rank and the current leaderboard, mode and scopes
				// as they are when the button is tapped.
				var popup = PopupManager.CreateUserInfoWindow(scoreInfo, maxScore, _leaderboardID, challengeToFriend, _eventEnabled, _userScope, playerRank);
				popup.AddOnCloseDelegate( delegate() 
				                         { 
					checkedTransform.gameObject.SetActive(true);
				});
				
				popup.AddOnChallengeClickedDelegate( delegate() 
				                                    {
					userInfo.ShowChallengeButton(false);
				}
				                                   );
			});
	}

	/// <summary>
	/// Scrolls back to the top after clearing so the next fill starts at the first row.
	/// </summary>
	void ClearList(UIScrollList list, bool destroy)
	{
		if(list != null)
		{
			list.ClearList(destroy);
			list.ScrollListTo(0f);
		}
	}
	
	/// <summary>
	/// Lists and pooled rows are cleaned up before _instance is cleared, so late callbacks stop
	/// reaching this view.
	/// </summary>
	void OnDestroy()
	{
		ClearList(_usersList, true);
		ClearList(_eventUsersList, true);
		ClearList(_challengesList, true);
		ClearList(_wavesList, true);
		ClearUserInfoCache();
		
		_instance = null;
	}
	#endregion
	#endregion
	
	#region external
	private MapsScreen_HideableElement _elementHE;
	private Transform _challengesRootTransform;
	private Transform _usersRootTransform;
	
	private bool _initedWaveList;
	
	private List<SocialHelper.ScoreInfo> _friendsScores = new List<SocialHelper.ScoreInfo>();
	private List<SocialHelper.ScoreInfo> _globalScores = new List<SocialHelper.ScoreInfo>();
	private List<UnityEngine.SocialPlatforms.IUserProfile> _challengeFriends = new List<UnityEngine.SocialPlatforms.IUserProfile>();
	private List<ScoreChallengeHelper.ScoreChallengeInfo> _playerChallenges = new List<ScoreChallengeHelper.ScoreChallengeInfo>();
	
	/// <summary>
	/// Defaults used before any scope button is tapped: AllTime, FriendsOnly and the overall
	/// leaderboard.
	/// </summary>
	private UnityEngine.SocialPlatforms.TimeScope _timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
	private UnityEngine.SocialPlatforms.UserScope _userScope = UnityEngine.SocialPlatforms.UserScope.FriendsOnly;
	private string _leaderboardID = "FLCN_LAB_DEFENCE";
	
	/// <summary>
	/// -1 means no single wave is selected and the overall total score button is active.
	/// </summary>
	private int _selectedWaveNumber = -1;
	private List<UIButton> _allWavesButtons = new List<UIButton>();
	private List<WaveGroupInfo> _allWavesGroups = new List<WaveGroupInfo>();
	private List<UserInfo> _userInfoCache = new List<UserInfo>();
	
	/// <summary>
	/// The one live view used by the static social callbacks; Exist is false before Awake and after
	/// OnDestroy.
	/// </summary>
	private static EndlessView _instance = null;
	private static bool Exist
	{
		get
		{
			return _instance != null;
		}
	}
	
	/// <summary>
	/// Set on app resume so the next wave click loads fresh scores instead of the cache.
	/// </summary>
	private bool _isNeedLoadUsers = false;
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			_isNeedLoadUsers = true;
		}
	}
	
	/// <summary>
	/// Enabling shows the element and places screen GUI. On first open (the stored flag defaults to
	/// true) the permission prize window opens and the event check waits for it to close; otherwise
	/// the check starts at once. Disabling hides the element and refreshes badges.
	/// </summary>
	public void EnableView(bool enable, bool fast)
	{
		_viewEnabled = enable;

		if(_elementHE != null)
		{
			if(enable)
			{
				_elementHE.Show();
				PositionOnScreenGUIElemets();
				if (StorageHelper.ReadBool("FirstOpenEndlessPremissionScreen", true)) 
				{
					PopupWindow window = PopupManager.CreateEndlessPremissionPrizeWindow();
					if (window != null)
					{
						window.AddOnCloseDelegate(() => {
									StartCoroutine(CheckEventActive(true));
						});
					}
					// Resets the event poll counter so Update does not start a check for another
					// MAX_WAITING_TIME_FOR_EVENT seconds while the window is open.
					_timeSinceLastEventCheck = 0f;
				}
				else 
				{
					StartCoroutine(CheckEventActive(true));
				}
			}
			else
			{
				_elementHE.Hide();
				
				ReinitTotalScoreBadge(_totalScoreTransform);
				ReInitWaveBadges();
			}
		}
	}
	
	bool _isStartcheckEventActivity = false;
	/// <summary>
	/// Guarded so only one check runs at a time. It collects end prizes for an ended event and
	/// waits, polling each second, while the event leaderboard is being checked. Pending prizes
	/// open a popup chain that keeps the guard set until CheckGetEventPrize releases it. Otherwise
	/// it settles event mode, switches the screen when the mode changed, and may show a no-network
	/// popup.
	/// </summary>
	IEnumerator CheckEventActive(bool needCheckConnect) 
	{
		if (!_isStartcheckEventActivity) 
		{
			_isStartcheckEventActivity = true;

			GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
			if (EndlessEventHelper.CheckEndedEvent(eventInfo))
			{
				EndlessEventHelper.GetEndEventPrizes(eventInfo);
			}
			
			if (eventInfo != null)
			{
				while (eventInfo.IsCheckLeaderboard)
				{
					yield return new WaitForSeconds(1f);

					eventInfo = EndlessEventHelper.GetCurrentEventInfo();
				}
			}

			var prize = EndlessEventHelper.FindStandardPrizeForCurrentEvent(eventInfo);
			if (prize != null)
			{
				var eventForPrize = Singleton.GameEventsManager.GetGameEventForName(eventInfo.NameEvent);
				PopupWindow popup = PopupManager.CreateWinEventPrizeWindow(prize, eventForPrize != null ? eventForPrize.GameEventNumber : "0");
				popup.AddOnDestroyDelegate(CheckGetEventPrize);
			}
			else
			{
				bool lastEventButtonState = _eventEnabled;
				var currEvent = EndlessEventHelper.GetCurrentEvent();
				
				// Event mode needs a current event, a signed-in user and a reachable network;
				// missing any of them gives standard mode.
				if(currEvent != null && SocialHelper.IsPlayerAuthenticated() && Utils.IsNetworkReachable())
				{						
					if(EndlessEventHelper.CheckNeedShowStartPopup(currEvent, eventInfo))
					{
						if (_eventScoreTransform != null)
						{
							InitEventScore(_eventScoreTransform);
							eventInfo.IsEnded = false;
						}
						
						PopupWindow popup = PopupManager.CreateEventStartWindow(currEvent);
						if (popup != null) 
						{
							popup.AddOnCloseDelegate(CheckInternetConnection);
						}
						
						// The start popup checks the connection itself when it closes, so the
						// check at the end is skipped.
						needCheckConnect = false;
					}
					
					// Event mode holds only when event info exists and is not ended.
					_eventEnabled = eventInfo != null && !eventInfo.IsEnded;
					
					if (_eventEnabled)
					{
						InitEventScore(_eventScoreTransform);
					}
				}
				else
				{
					if (currEvent == null) 
					{
						needCheckConnect = false;
					}
					_eventEnabled = false;
				}
				
				// The screen is rebuilt only when the mode actually changed, so repeated polls do
				// not reload the list.
				if(_eventEnabled != lastEventButtonState)
				{
					ShowHideEventButtons(_eventEnabled);
					if (_eventEnabled)
					{
						// Entering event mode selects the event leaderboard only once;
						// _eventButtonClicked then blocks wave clicks from changing it.
						if(!_eventButtonClicked)
						{
							ShowTappedStateWaveButton(_totalScoreButton, false);
							ShowTappedStateWaveButton(_eventScoreButton, true);
						
							_leaderboardID = Singleton.GameEventsManager.GetCurrentEventLeaderboardID();
							_timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
							_userScope = UnityEngine.SocialPlatforms.UserScope.Global;

							TryLoadUsersScores();
							_eventButtonClicked = true;
						}
					}
					else
					{
						// Leaving event mode untaps the event and wave buttons, selects the
						// overall board and reloads.
						ShowTappedStateWaveButton(_eventScoreButton, false);
						ShowTappedStateWaveButton(_previousWaveButton, false);
						ShowTappedStateWaveButton(_totalScoreButton, true);
						_previousWaveButton = _totalScoreButton;
						
						_leaderboardID = "FLCN_LAB_DEFENCE";
						
						TryLoadUsersScores();
						_eventButtonClicked = false;
					}
					InitWavesNames(_eventEnabled);
				}
				
				_timeSinceLastEventCheck = 0f;
				
				if(needCheckConnect)
				{
					CheckInternetConnection();
				}  
				
				_isStartcheckEventActivity = false;
			}	
		}
	}
	
	/// <summary>
	/// Shows the no-network window only when event info exists and either the event is not ended or
	/// a different event is now current, and the network or sign-in is missing.
	/// </summary>
	void CheckInternetConnection()
	{
		GameEvent ev = EndlessEventHelper.GetCurrentEvent();
		GameEventInfo info = EndlessEventHelper.GetCurrentEventInfo();
		if (info != null) 
		{
			if(!info.IsEnded || (ev != null && ev.GameEventName != info.NameEvent))
			{
				if(!Utils.IsNetworkReachable() || !SocialHelper.IsPlayerAuthenticated())
				{
					PopupManager.CreateNoNetworkConnectionWindow();
				}
			}
		}
	}
	
	/// <summary>
	/// Shows prize windows one after another, each opened when the previous one is destroyed, until
	/// no prize is left; it then releases the guard and runs a full event check again.
	/// </summary>
	void CheckGetEventPrize()
	{
		GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
		var prize = EndlessEventHelper.FindStandardPrizeForCurrentEvent(eventInfo);
		if (prize != null)
		{
			var evt = Singleton.GameEventsManager.GetGameEventForName(eventInfo.NameEvent);
			PopupWindow popup = PopupManager.CreateWinEventPrizeWindow(prize, evt != null ? evt.GameEventNumber : "0");
			popup.AddOnDestroyDelegate(CheckGetEventPrize);
		}
		else
		{
			_isStartcheckEventActivity = false;
			
			StartCoroutine(CheckEventActive(true));
		}
	}

	/// <summary>
	/// Returns a new empty list on each call.
	/// </summary>
	public List<BaseControlledElement> OnMappingActiveElements()
	{
		var item = new List<BaseControlledElement>();
		return item;
	}
	#endregion
}
