/*
 * Builds one mission node on a campaign map and reacts to taps on it. Awake caches the node's
 * named child parts and, once for all nodes, the shared brief view and map flow; one of the two
 * Init overloads then fills the node from a level description and saved progression. The first
 * overload also wires the tap handler, places the link arrow and picks colours and states from
 * whether this level and its parent were passed. A tap on an active node either opens the brief
 * through the map flow or shows an explanation popup when the player lacks the required weapons.
 * Update pulses the alpha of the war pain marker once one exists.
 */
using Zenmetor.Localization;
using UnityEngine;


public class ButtonItem : MonoBehaviour
{
    /// <summary>
    /// Star prefab path: the first Init takes it from the campaign's prefab cache and the second
    /// Init loads it directly.
    /// </summary>
    private const string CAMPAIGN_STAR_PREFAB = "Assets/Resources/GUI/Prefabs/Maps/CampaignStar.prefab";
    private const string CAMPAIGN_WAR_PAIN_PREFAB = "Assets/Resources/GUI/Prefabs/Maps/WarPainCampaign.prefab";

    #region Exposed to editor
    /// <summary>
    /// Lower bound of the war pain pulse: Update's alpha swings between 2*MinAlpha-1 and 1, so 0.8
    /// gives 0.6 to 1.0.
    /// </summary>
    public float MinAlpha = 0.8f;
    /// <summary>
    /// Rate, in radians of pulse phase per second, at which the war pain alpha oscillates.
    /// </summary>
    public float ScaleSpeed = 5;
    #endregion

    private UIButton _button;
    private Transform _icon;
    private UIButton _arrow;
    private Transform _stars;
    private Transform _warPain;
    /// <summary>
    /// Direction from the parent node; the first Init sets it from the arrow code, and the second
    /// Init leaves it at Down.
    /// </summary>
    private ControlledActions.ActionType _positionFromParent = ControlledActions.ActionType.Down;
    /// <summary>
    /// Set by the first Init when the arrow path has a single step; it decides whether an unlocked
    /// child gets full colour and a war pain marker or stays greyed.
    /// </summary>
    private bool _mainTree;
    private SpriteText _captionA;
    private SpriteText _captionB;
    private SpriteText _captionA_sh;
    private SpriteText _captionB_sh;
    public CampaignView Campaign;

    /// <summary>
    /// Static, so every node shares one brief, hideable element and flow; whichever Awake runs
    /// first fills them in.
    /// </summary>
    private static MapsScreen_HideableElement _briefHE;
    private static MapFlowScript _flow;
    private LevelBuilderUtility.LevelDescription _levelDescription;
    private LevelBuilderUtility.LevelDescription _parentLevelDescription;
    private float _proportionality;
    private int _missionNumber;
    private int _parentMissionNumber;
    private float _pulse;
	/// <summary>
	/// Weight used when scoring weapons: each bazooka counts as six grenades.
	/// </summary>
	private const int ONE_BAZOOKA_EQUALS_GRENADES = 6;
	private static BriefView _brief = null;

    public int MissionNumber { get { return _missionNumber; } }
    public ControlledActions.ActionType PosFromParent
    {
        get { return _positionFromParent; }
    }
    public int ParentMissionNumber { get { return _parentMissionNumber; } }
    /// <summary>
    /// True when progression holds a record for this level; it needs Init to have set
    /// _levelDescription first.
    /// </summary>
    public bool StatusMission { get 
    {
        return !(Singleton.LevelProgression.GetPassedByName(_levelDescription.levelName) == null);
    }}
    /// <summary>
    /// The pulsing war pain renderer, found lazily in Update rather than in Init.
    /// </summary>
    private Transform _warPainButton;

	/// <summary>
	/// Unity runs Awake on instantiation, before any Init call, and both Init overloads depend on
	/// the parts cached here.
	/// </summary>
	private void Awake()
    {
        _button = transform.GetComponent<UIButton>();
        _icon = transform.FindTransform("Icon");
        _arrow = transform.FindComponent<UIButton>("Arrow");
        _stars = transform.FindTransform("Stars");
        _warPain = transform.FindTransform("WarPain");

        _captionA = transform.FindComponent<SpriteText>("CaptionA");
        _captionB = transform.FindComponent<SpriteText>("CaptionB");
        _captionA_sh = transform.FindComponent<SpriteText>("CaptionA_sh");
        _captionB_sh = transform.FindComponent<SpriteText>("CaptionB_sh");

        // The scene search runs only while the shared reference is still unset, so later nodes
        // reuse the first result.
        if(_brief == null)
        {
            _brief = FindObjectOfType(typeof(BriefView)) as BriefView;
        }

        if (_brief != null && _briefHE == null)
        {
            _briefHE = _brief.GetComponent<MapsScreen_HideableElement>();
        }

        if(_flow == null)
        {
            _flow = MapFlowScript.MapFlow;
        }
    }

    /// <summary>
    /// Sets up a map-tree node: arrow is the path of steps from the tree root, and its last entry
    /// picks the direction from the parent. Returns the button's width and height.
    /// </summary>
    public Vector2 Init(LevelBuilderUtility.LevelDescription description, float proportionality, string[] arrow, float arrowProportionality, LevelBuilderUtility.LevelDescription parentDescription)
    {
        // One step means the node is on the main line of the tree rather than a side branch.
        _mainTree = arrow.Length == 1? true : false;
        // TrimStart removes every leading character in the set m,i,s,o,n rather than the exact
        // word, so "mission12" becomes "12" and parses to 12. With no parent, the parent number is
        // -1.
        _missionNumber = int.Parse( description.levelName.TrimStart("mission".ToCharArray()) );
        _levelDescription = description;
        _parentLevelDescription = parentDescription;
        if(parentDescription != null)
            _parentMissionNumber = int.Parse(parentDescription.levelName.TrimStart("mission".ToCharArray()));
        else
            _parentMissionNumber = -1;

        _proportionality = proportionality;

        // add event handlers
        if (_button != null)
        {
            // Registered only here, so nodes set up through the second Init never receive this tap
            // handler.
            _button.AddInputDelegate(OnNodeButtonInput);
        }

        // adjust arrow size and position
        _arrow.SetSize(_arrow.width*arrowProportionality/proportionality, _arrow.height*arrowProportionality/proportionality);
        // The SetSize just above divides by proportionality because the whole node is scaled by
        // proportionality at the end. For example, a width of 40 with arrowProportionality 0.5 and
        // proportionality 2 is set to 10 and then shows as 20, which is 40*0.5. Angles given to
        // RotateAround are in radians.
        switch (arrow[arrow.Length - 1])
        {
            // Node to the left of its parent: the arrow sits on the right edge, turned a quarter
            // turn clockwise.
            case "-":
                _positionFromParent = ControlledActions.ActionType.Left;
                _arrow.transform.localPosition = new Vector3(_button.width / 2, 0, 0);
                _arrow.transform.RotateAround(Vector3.forward, -Mathf.PI/2);
                break;
            // Node to the right of its parent: the arrow sits on the left edge, turned a quarter
            // turn counter-clockwise.
            case "+":
                _positionFromParent = ControlledActions.ActionType.Right;
                _arrow.transform.localPosition = new Vector3(-_button.width / 2, 0, 0);
                _arrow.transform.RotateAround(Vector3.forward, Mathf.PI/2);
                break;
            case "--":
                _positionFromParent = ControlledActions.ActionType.Up;
                // When the step before was a single sideways step, the arrow moves to a quarter
                // width along the bottom edge and turns 180 degrees. Otherwise it is placed as for
                // "-". Two-character codes read arrow[Length-2], so they need at least two
                // entries.
                if (arrow[arrow.Length - 2] == "-" || arrow[arrow.Length - 2] == "+")
                {
                    _arrow.transform.localPosition = new Vector3(_button.width / 4, -_button.height / 2, 0);
                    _arrow.transform.RotateAround(Vector3.forward, Mathf.PI);
                }
                else
                {
                    _arrow.transform.localPosition = new Vector3(_button.width / 2, 0, 0);
                    _arrow.transform.RotateAround(Vector3.forward, -Mathf.PI / 2);
                }
                break;
            case "-+":
                _positionFromParent = ControlledActions.ActionType.Down;
                // After a single sideways step, the arrow sits a quarter width in from centre on
                // the top edge, unrotated. Otherwise it is placed as for "-".
                if (arrow[arrow.Length - 2] == "-" || arrow[arrow.Length - 2] == "+")
                {
                    _arrow.transform.localPosition = new Vector3(_button.width / 4, _button.height / 2, 0);
                }
                else
                {
                    _arrow.transform.localPosition = new Vector3(_button.width / 2, 0, 0);
                    _arrow.transform.RotateAround(Vector3.forward, -Mathf.PI / 2);
                }
                break;
            case "+-":
                _positionFromParent = ControlledActions.ActionType.Up;
                // Mirror of "--" on the left side: the offsets are negative quarter and half
                // widths.
                if (arrow[arrow.Length - 2] == "-" || arrow[arrow.Length - 2] == "+")
                {
                    _arrow.transform.localPosition = new Vector3(-_button.width / 4, -_button.height / 2, 0);
                    _arrow.transform.RotateAround(Vector3.forward, Mathf.PI);
                }
                else
                {
                    _arrow.transform.localPosition = new Vector3(-_button.width / 2, 0, 0);
                    _arrow.transform.RotateAround(Vector3.forward, Mathf.PI / 2);
                }
                break;
            case "++":
                _positionFromParent = ControlledActions.ActionType.Down;
                // Mirror of "-+" on the left side.
                if (arrow[arrow.Length - 2] == "-" || arrow[arrow.Length - 2] == "+")
                {
                    _arrow.transform.localPosition = new Vector3(-_button.width / 4, _button.height / 2, 0);
                }
                else
                {
                    _arrow.transform.localPosition = new Vector3(-_button.width / 2, 0, 0);
                    _arrow.transform.RotateAround(Vector3.forward, Mathf.PI / 2);
                }
                break;
            default:
                _positionFromParent = ControlledActions.ActionType.Down;
                // The code "1" moves the arrow 5 units along z. Any other unknown code centres the
                // arrow on the top edge without rotating it.
                if (string.Equals(arrow[arrow.Length - 1], "1"))
                {
                    _arrow.transform.localPosition = new Vector3(0, 0, 5);
                }
                else
                {
                    _arrow.transform.localPosition = new Vector3(0, _button.height / 2, 0);
                }
                break;
        }
        
        // create stars
        var star = Campaign.GetPrefabFromCache(CAMPAIGN_STAR_PREFAB);
        // A null record means the level has not been passed; the star count and icon choice below
        // both use it.
        LevelProgressionInformation levelProgressionForIt = Singleton.LevelProgression.GetPassedByName(description.levelName);
        int stars = (levelProgressionForIt != null) ? levelProgressionForIt.StarsCount : 0;
        // Star i is parented to child i of Stars, so Stars needs at least as many children as the
        // saved star count.
        for (int i = 0; i < stars; i++)
        {
            var newStar = (GameObject)Instantiate(star);
            newStar.transform.parent = _stars.GetChild(i);
            newStar.transform.localPosition = Vector3.zero;
        }

        // create cup or lock
        var lockOrCup = Campaign.GetPrefabFromCache(levelProgressionForIt != null ? description.levelInfo.MissionIconPassed : description.levelInfo.MissionIconNotPassed);
        // Picks the passed icon or the not-passed icon from the level info by whether a
        // progression record exists.
        var newLockOrCup = (GameObject)Instantiate(lockOrCup);
        newLockOrCup.transform.parent = _icon;
        newLockOrCup.transform.localPosition = Vector3.zero;

        // change text
        string caption = string.Empty;
        string caption2 = string.Empty;
        bool isTrial = false;
        bool isTopSecretWeaponInLevel = false;

        // Trial captions appear only on an unpassed level that names a trial weapon and no top
        // secret weapon. If the shop item is missing or already bought, the captions are set to
        // empty strings instead of being destroyed.
        if (description.levelInfo.IdTrialWeapon != null && description.levelInfo.IdTopSecretWeapon == null && levelProgressionForIt == null)
        {
            //find trial weapon name
            var shopItem = Singleton.ShopData.shopConfig.items.Find((it) => it.id == description.levelInfo.IdTrialWeapon) as InventoryShopItem;
            if (shopItem != null && !shopItem.IsPurchaised())
            {
                caption = Strings.GetString("FREE TRIAL");
                caption2 = Strings.GetString(shopItem.LocalizatedName);
                isTrial = true;
            }

            _captionA.Text = caption;
            _captionB.Text = caption2;
            _captionA_sh.Text = caption;
            _captionB_sh.Text = caption2;
        }
        else
        {
            //no trial weapon? blow created texts
            Destroy(_captionA.gameObject);
            Destroy(_captionA_sh.gameObject);
            Destroy(_captionB.gameObject);
            Destroy(_captionB_sh.gameObject);

			if (description.levelInfo.IdTopSecretWeapon != null)
			{
				// Counts as received only when the level is passed and the stored flag reads true;
				// a missing flag defaults to true. So an unpassed level always goes on to the
				// stamp check.
				var topSecretWeaponHasBeenReceived = levelProgressionForIt != null &&
													StorageHelper.ReadBool(
														string.Format("IsPlayingTopSecretMission." + description.levelName), true);

				if (!topSecretWeaponHasBeenReceived)
				{
					//find top secret weapon name
					var shopItem =
						Singleton.ShopData.shopConfig.items.Find((it) => it.id == description.levelInfo.IdTopSecretWeapon)
							as InventoryShopItem;
					// The stamp, tint and weapon badge appear only while the weapon is still
					// unbought; isTopSecretWeaponInLevel later steers which weapon id the level
					// keeps.
					if (shopItem != null && !shopItem.IsPurchaised())
					{
						isTopSecretWeaponInLevel = true;

						// Locked tint now; the passed and parent-passed branches below switch it
						// to the unlocked top secret tint.
						_icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetColor("_TintColor", Const.TOP_SECRET_WEAPON_MAP_BUTTON_LOCKED_TINT_COLOR);

						var topSecretStampTransform = transform.FindChild("TopSecret");
						if (topSecretStampTransform != null)
						{
							var stamp = GUIUtils.SpawnPrefab(topSecretStampTransform,
								"Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/Badges/Stamp2/Prefabs/Stamp2.prefab");
							stamp.transform.localRotation = Quaternion.identity;
							// The spawned stamp is reset to no rotation and scaled 7 times under
							// the TopSecret anchor.
							stamp.transform.localScale = Vector3.one*7;

							var text1 = Utils.FindComponent<SpriteText>(stamp.transform, "Text1");
							var text2 = Utils.FindComponent<SpriteText>(stamp.transform, "Text2");


							text1.Text = Strings.GetString("TOP SECRET");
							text1.SetColor(Color.red);

							text1.transform.localPosition = Vector3.back;
							text1.Anchor = SpriteText.Anchor_Pos.Middle_Center;
							text1.UpdateMesh();

							text2.Text = string.Empty;
						}

						var weaponTransform = transform.FindChild("IconTopSecret");

						if (weaponTransform != null)
						{
							// The badge prefab path is built from the top secret weapon id, so
							// each such weapon needs a prefab of the same name.
							var weaponPrefab = GUIUtils.SpawnPrefab(weaponTransform,
								"Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/Badges/WeaponStamp/" +
								description.levelInfo.IdTopSecretWeapon + ".prefab");

							if (weaponPrefab != null)
							{
								weaponPrefab.transform.parent = weaponTransform;
								weaponPrefab.transform.localRotation = Quaternion.identity;
								weaponPrefab.transform.localScale = Vector3.one;
							}
						}
					}
				}
			}
		}

        // check if mission is effective
        if (levelProgressionForIt != null)
        {
            // fade if effective
            _icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetFloat("_Saturation", 1f);
            // Passed level: the icon keeps full saturation, the button frame goes grey and the
            // arrow is disabled, but the button stays active so the level can be opened again.
            _button.renderer.material.SetFloat("_Saturation", 0f);
            _arrow.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            _button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            
            // destroy war pain because it is already done
            for (var i = 0; i < _warPain.GetChildCount(); i++)
            {
                // Destroy is deferred to the end of the frame, so the child count stays fixed
                // during the loop and every war pain child is removed.
                Destroy(_warPain.GetChild(i).gameObject);
            }


            if (isTopSecretWeaponInLevel)
            {
                // This writes into the shared level info that the brief receives on tap, so the
                // top secret weapon is offered there as the trial weapon.
                _levelDescription.levelInfo.IdTrialWeapon = _levelDescription.levelInfo.IdTopSecretWeapon;
				_icon.GetComponentInChildren<SimpleSpriteAutoSized>()
					.renderer.material.SetColor("_TintColor", Const.TOP_SECRET_WEAPON_MAP_BUTTON_TINT_COLOR);
            }
        }
        else if (_parentLevelDescription == null)
        {
            // Root node with no parent and not passed: fully coloured, active, and given a pulsing
            // war pain marker.
            _arrow.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            // this is first
            _icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetFloat("_Saturation", 1f);
            _button.renderer.material.SetFloat("_Saturation", 1f);
            _button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);

            // create war pain
            var warpain = Campaign.GetPrefabFromCache(CAMPAIGN_WAR_PAIN_PREFAB);
            var newWarpain = (GameObject)Instantiate(warpain);
            // The new marker is parented only when the WarPain holder exists and is active in the
            // hierarchy.
            if (_warPain != null && _warPain.gameObject.activeInHierarchy && newWarpain != null)
            {
                newWarpain.transform.parent = _warPain;
                newWarpain.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            // check if   parent of mission is effective
            if (Singleton.LevelProgression.GetPassedByName(_parentLevelDescription.levelName) != null)
            {
                // Parent passed: a main-line child becomes fully coloured with a war pain marker.
                // A side-branch child keeps a coloured icon but a grey frame and disabled arrow.
                if (_mainTree)
                {
                    _icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetFloat("_Saturation", 1f);
                    _button.renderer.material.SetFloat("_Saturation", 1f);
                    _arrow.SetControlState(UIButton.CONTROL_STATE.ACTIVE);

                    // create warpain
                    var warpain = Campaign.GetPrefabFromCache(CAMPAIGN_WAR_PAIN_PREFAB);
                    var newWarpain = (GameObject)Instantiate(warpain);
                    newWarpain.transform.parent = _warPain;
                    newWarpain.transform.localPosition = Vector3.zero;
                }
                else
                {
                    _icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetFloat("_Saturation", 1f);
                    _button.renderer.material.SetFloat("_Saturation", 0f);
					_arrow.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                }


                if (isTopSecretWeaponInLevel)
                {
                    // These rewrites decide what the brief sees: top secret overrides trial, trial
                    // clears the top secret id, and otherwise both ids are cleared.
                    _levelDescription.levelInfo.IdTrialWeapon = _levelDescription.levelInfo.IdTopSecretWeapon;
					_icon.GetComponentInChildren<SimpleSpriteAutoSized>()
						.renderer.material.SetColor("_TintColor", Const.TOP_SECRET_WEAPON_MAP_BUTTON_TINT_COLOR);
                }
                else if (isTrial)
                {
                    _levelDescription.levelInfo.IdTopSecretWeapon = null;

                    _icon.GetComponentInChildren<SimpleSpriteAutoSized>()
						.renderer.material.SetColor("_TintColor", Const.TRIAL_WEAPON_MAP_BUTTON_TINT_COLOR);
                }
                else
                {
                    _levelDescription.levelInfo.IdTopSecretWeapon = null;
                    _levelDescription.levelInfo.IdTrialWeapon = null;
                }

                // The node is playable whenever its parent is passed, on the main line or a side
                // branch.
                _button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            }
            else
            {
                // parent not effective
                _arrow.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                // Parent not passed: everything is greyed and the button is disabled, so
                // OnNodeButtonInput ignores taps on it.
                _icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetFloat("_Saturation", 0f);
                _button.renderer.material.SetFloat("_Saturation", 0f);
                _button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }

        // set layers and scale by proportions
        Utils.SetLayerToRenderers(gameObject,Const.GUILayer);
        // Only x and y are scaled, so depth offsets such as the arrow's z stay as set.
        transform.localScale = new Vector3(transform.localScale.x * proportionality, transform.localScale.y * proportionality, transform.localScale.z);

        // Returns the button's own width and height fields.
        return new Vector2(_button.width, _button.height);
    }
    
    /// <summary>
    /// Display-only setup driven by the passed flag. It loads assets directly, so Campaign need not
    /// be set, and it registers no tap handler, places no arrow and leaves the parent number at 0.
    /// </summary>
    public Vector2 Init(LevelBuilderUtility.LevelDescription description, float proportionality, bool passed)
    {
        _missionNumber = int.Parse(description.levelName.TrimStart("mission".ToCharArray()));
        _levelDescription = description;
        _proportionality = proportionality;

        // create stars
        var star = Utils.LoadAssetByPath(CAMPAIGN_STAR_PREFAB);
        LevelProgressionInformation levelProgressionForIt = Singleton.LevelProgression.GetPassedByName(description.levelName);
        int stars = (levelProgressionForIt != null) ? levelProgressionForIt.StarsCount : 0;
        for (int i = 0; i < stars; i++)
        {
            var newStar = (GameObject)Instantiate(star);
            newStar.transform.parent = _stars.GetChild(i);
            newStar.transform.localPosition = Vector3.zero;
        }

        // create cup or lock
        var lockOrCup = Utils.LoadAssetByPath(levelProgressionForIt != null ? description.levelInfo.MissionIconPassed : description.levelInfo.MissionIconNotPassed);
        var newLockOrCup = (GameObject)Instantiate(lockOrCup);
        newLockOrCup.transform.parent = _icon;
        newLockOrCup.transform.localPosition = Vector3.zero;

        // fade if not effective
        _icon.GetComponentInChildren<SimpleSpriteAutoSized>().renderer.material.SetFloat("_Saturation", passed? 0f : 1f);
        // When passed is true the icon is desaturated, otherwise it is full colour; the frame is
        // always grey and the button active.
        _button.renderer.material.SetFloat("_Saturation", 0f);
        _button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);

        // destroy war pain
        for (var i = 0; i < _warPain.GetChildCount(); i++)
        {
            // Every war pain child is removed (deletion is deferred), so Update never finds a
            // marker to pulse.
            Destroy(_warPain.GetChild(i).gameObject);
        }

        // set layers and scale by proportions
        Utils.SetLayerToRenderers(gameObject, Const.GUILayer);
        transform.localScale = new Vector3(transform.localScale.x * proportionality, transform.localScale.y * proportionality, transform.localScale.z);

        // destroy captions
        if (_captionA != null)
        {
            // Captions and the arrow are destroyed only if Awake found them, since this overload
            // never uses them.
            Destroy(_captionA.gameObject);    
        }
        if (_captionA_sh != null)
        {
            Destroy(_captionA_sh.gameObject);    
        }
        if (_captionB != null)
        {
            Destroy(_captionB.gameObject);    
        }
        if (_captionB_sh != null)
        {
            Destroy(_captionB_sh.gameObject);    
        }
        if (_arrow != null)
        {
            Destroy(_arrow.gameObject);    
        }

        return new Vector2(_button.width, _button.height);
    }
    
    // handles input
    private void OnNodeButtonInput(ref POINTER_INFO ptr)
    {
        // The click sound plays on every tap, even on a disabled node; only the action below
        // checks the state.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
            UIButton button = ptr.targetObj as UIButton;
            // Only an ACTIVE node opens anything, which is how greyed locked nodes stay inert.
            if(button && button.controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                OnNodeButtonPressed();
            }
        }
    }

    private void OnNodeButtonPressed()
    {
        // The shared brief receives this node's level description, including any weapon ids Init
        // rewrote.
        _brief.Init(_levelDescription);

        // Both brief positions follow the negated flow position, so the brief lines up with the
        // current view of the map.
        _briefHE.HiddenPosition.y = -_flow.transform.position.y;
        _briefHE.VisiblePosition.y = -_flow.transform.position.y;
        _briefHE.HiddenPosition.x = -_flow.transform.position.x;

        _brief.transform.localPosition = _briefHE.VisiblePosition;

		// && binds tighter than ||: the check is true for a bazooka-tutorial level whose bazooka
		// hint is unseen, or a grenade-tutorial level whose grenade hint is unseen.
		bool enforcedTankTutorial =
												_levelDescription.gamePlayDescription.tankTutorial == ETankTutorial.BAZOOKA_TANK_TUTORIAL
											&& Singleton.PlayerData.ShowedHintTankBazooka == false
											|| _levelDescription.gamePlayDescription.tankTutorial == ETankTutorial.GRENADE_TANK_TUTORIAL
											&& Singleton.PlayerData.ShowedHintTankGrenade == false;

		int isEnoughWeapons = 0;
		if (enforcedTankTutorial == false)
		{
			// Anti-tank score in grenade units. For example, 2 grenades, 1 bazooka and 0 air
			// strikes give 2+6=8; that meets MinBazookas 1 (6) but alone would fail MinGrenades
			// 10. Owning any quadzookas adds one clip's size times 6.
			isEnoughWeapons
				= Singleton.PlayerData.GrenadesAmount
				  + Singleton.PlayerData.BazookasAmount*ONE_BAZOOKA_EQUALS_GRENADES +
				  Singleton.PlayerData.AirStrikeAmount;
		    if (Singleton.PlayerData.QuadzookasAmount != 0)
		    {
		        isEnoughWeapons +=
		            (int) Singleton.PlayerData.QuadzookaWeapon.WeaponClip.ClipSize*ONE_BAZOOKA_EQUALS_GRENADES;
		    }
        }

		// Any one condition is enough; each nonzero minimum is checked alone, so meeting either
		// the bazooka or the grenade minimum passes.
		if (
			   // tank tutorial will be shown - let it be valid
				enforcedTankTutorial == true

				// otherwise valid if no weapons are required, enough weapons are owned or an anti-tank weapon is equipped
			|| (_levelDescription.levelInfo.MinBazookas == 0 && _levelDescription.levelInfo.MinGrenades == 0)
			|| (_levelDescription.levelInfo.MinBazookas > 0 && isEnoughWeapons >= _levelDescription.levelInfo.MinBazookas*ONE_BAZOOKA_EQUALS_GRENADES)
			|| (_levelDescription.levelInfo.MinGrenades > 0 && isEnoughWeapons >= _levelDescription.levelInfo.MinGrenades)
			|| Singleton.PlayerData.PrimaryWeapon.DamageType == EDamageType.TANK_HUMAN_DAMAGE
			|| Singleton.PlayerData.SecondaryWeapon.DamageType == EDamageType.TANK_HUMAN_DAMAGE
		)
        {
            // The coroutine runs on this node, so it stops if the node is destroyed before the
            // view change completes.
            StartCoroutine(_flow.GoToView(MapFlowScript.TypeView.Brief, Singleton.PlayerData.CurrentCampaign));
        }
        else
        {
			// Otherwise the player gets an explanation window built from the level's weapon
			// minimums instead of the brief.
			PopupManager.CreateBriefExplanationWindow(_levelDescription.levelInfo);
        }
	}

    #region Update

    private void Update()
    {
        // Searches until the WarPain holder has a child, then caches that child's first child. A
        // destroyed object compares equal to null in Unity, so the search resumes if the cached
        // marker is removed.
        if (_warPainButton == null && _warPain != null && _warPain.GetChildCount() != 0)
        {
            _warPainButton = _warPain.GetChild(0).GetChild(0);
        }

        if (_warPainButton != null)
        {
            _pulse += Time.deltaTime * ScaleSpeed;
            // With MinAlpha 0.8, sin from -1 to 1 maps to an alpha of 0.6 to 1.0.
            _warPainButton.renderer.material.SetFloat("_AlphaValue", Mathf.Sin(_pulse) * (1 - MinAlpha) + MinAlpha);
        }
    }

    #endregion
}
