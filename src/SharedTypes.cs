/*
 * Gathers small shared declarations used across the game and its UI toolkit: enums for input axes
 * and buttons, damage, hit and HUD element kinds, game modes and tutorial steps; delegate types
 * for asset loading, GUID and path mapping, drag-and-drop, input and value-change callbacks; and
 * interfaces that sprite, mesh, trajectory, movie, tutorial, shop and score code implement. No
 * method bodies appear here, only contracts and values. Several enums give one number a second
 * name, which shifts the numbering of the members that follow.
 */
using System;
using System.Xml;
using UnityEngine;


internal class OsMarker
{
}

public enum AndroidAxis
{
	AXIS_X = 0,
	AXIS_Y = 1,
	AXIS_PRESSURE = 2,
	AXIS_SIZE = 3,
	AXIS_TOUCH_MAJOR = 4,
	AXIS_TOUCH_MINOR = 5,
	AXIS_TOOL_MAJOR = 6,
	AXIS_TOOL_MINOR = 7,
	AXIS_ORIENTATION = 8,
	AXIS_VSCROLL = 9,
	AXIS_HSCROLL = 10,
	AXIS_Z = 11,
	AXIS_RX = 12,
	AXIS_RY = 13,
	AXIS_RZ = 14,
	AXIS_HAT_X = 15,
	AXIS_HAT_Y = 16,
	AXIS_LTRIGGER = 17,
	AXIS_RTRIGGER = 18,
	AXIS_THROTTLE = 19,
	AXIS_RUDDER = 20,
	AXIS_WHEEL = 21,
	AXIS_GAS = 22,
	AXIS_BRAKE = 23,
	AXIS_DISTANCE = 24,
	AXIS_TILT = 25,
	/// <summary>
	/// The numbering jumps from 25 to 32 here, so AXIS_GENERIC_1 through AXIS_GENERIC_16 are 32 to
	/// 47, and casting an int from 26 to 31 gives an unnamed value instead of throwing.
	/// </summary>
	AXIS_GENERIC_1 = 32,
	AXIS_GENERIC_2 = 33,
	AXIS_GENERIC_3 = 34,
	AXIS_GENERIC_4 = 35,
	AXIS_GENERIC_5 = 36,
	AXIS_GENERIC_6 = 37,
	AXIS_GENERIC_7 = 38,
	AXIS_GENERIC_8 = 39,
	AXIS_GENERIC_9 = 40,
	AXIS_GENERIC_10 = 41,
	AXIS_GENERIC_11 = 42,
	AXIS_GENERIC_12 = 43,
	AXIS_GENERIC_13 = 44,
	AXIS_GENERIC_14 = 45,
	AXIS_GENERIC_15 = 46,
	AXIS_GENERIC_16 = 47
}

public enum AndroidButton
{
	BUTTON_A,
	BUTTON_B,
	BUTTON_C,
	BUTTON_X,
	BUTTON_Y,
	BUTTON_Z,
	BUTTON_TL,
	BUTTON_TR,
	BUTTON_TL2,
	BUTTON_TR2,
	BUTTON_SELECT,
	BUTTON_START,
	BUTTON_MODE,
	BUTTON_THUMBL,
	BUTTON_THUMBR,
	/// <summary>
	/// Implicit numbering makes BUTTON_MAX 15, one past BUTTON_THUMBR, which equals the number of
	/// buttons listed above it.
	/// </summary>
	BUTTON_MAX
}

public interface ArmorAdditionalInfo
{
	BaseAdditionalInfo GetArmorAdditionalInfoByID(string id);
}

public enum ArmorSpecialType
{
	NONE,
	FIRE,
	TESLA,
	CRITICAL_STRIKE,
	EXPLOSIVE,
	FROST,
	RADIATION,
	SURRENDER,
	CHAOS
}

public delegate UnityEngine.Object AssetLoaderDelegate(string path, Type type);

public enum AttemptPopupState
{
	START,
	/// <summary>
	/// UPGRADE is START under another name, so both are 0, FAILED is 1 and SUCCESS 2; a switch
	/// cannot list START and UPGRADE as separate case labels.
	/// </summary>
	UPGRADE = START,
	FAILED,
	SUCCESS
}

public enum BonusCrateType
{
	None,
	BombCrate,
	TimeCrate,
	ScoreCrate
}

public enum BrokenType
{
	HEALTH_BROKEN_TYPE,
	SEASONAL_BROKEN_TYPE
}

public enum CameraCollisionModeEnum
{
	BindingBased,
	Allways,
	Never
}

/// <summary>
/// Pairs a color-correction trigger with a collider; as a struct it is copied on assignment, so
/// editing a copy leaves the stored pair unchanged.
/// </summary>
public struct ColorCorrectionTriggerInfo
{
	public ColorCorrectionTrigger trigger;
	public Collider collider;
}

public enum EAdvanceType
{
	AdvanceShort,
	AdvanceNear,
	AdvanceCross,
	AdvanceRetreat,
	AdvanceAny,
	AdvanceAnyNonBroken
}

public enum EDamageType
{
	HUMAN_DAMAGE,
	TANK_HUMAN_DAMAGE,
	FREEZE_DAMAGE,
	PSYCHO_DAMAGE,
	SURRENDER_DAMAGE,
	GRAVITY_DAMAGE,
	FLAMETHROWER_DAMAGE,
	LIGHTNING_DAMAGE
}

public enum EExplosionType
{
	EXPLOSION_GROUND,
	EXPLOSION_WATER
}

public enum EGamePlayType
{
	GAMEPLAY_NORMAL,
	GAMEPLAY_ENDLESS,
	GAMEPLAY_ARCADE,
	// Other names the code uses for the campaign mission type.
	GAMEPLAY_CAMPAIGN = GAMEPLAY_NORMAL, GAMEPLAY_MAIN = GAMEPLAY_NORMAL, GAMEPLAY_STANDARD = GAMEPLAY_NORMAL,
	/// <summary>
	/// Every alias equals 0, so a comparison with GAMEPLAY_NORMAL matches each of them, and
	/// ToString on that value may return any of the seven names that share it.
	/// </summary>
	GAMEPLAY_STANDART = GAMEPLAY_NORMAL, GAMEPLAY_STORY = GAMEPLAY_NORMAL, GAMEPLAY_TUTORIAL = GAMEPLAY_NORMAL
}

public enum EHUDElementState
{
	None,
	Hidden,
	Active,
	Disabled
}

public enum EHUDElementType
{
	NONE,
	COVER_BUTTON,
	CROSSHAIR,
	SCOPE,
	ENEMY_HEALTH_BAR,
	EXTRADAMAGE_BUTTON,
	FIRE_BUTTON,
	GRENADE_BUTTON,
	MEDKIT_BUTTON,
	MESSAGE,
	MOVE_LEFT_BUTTON,
	MOVE_RIGHT_BUTTON,
	PAUSE_BUTTON,
	PLAYER_HEALTH_BAR,
	RELOAD_BUTTON,
	SCOPE_BUTTON,
	STATIONARY_BUTTON,
	TIMER_PANEL,
	WEAPON_SWITCH_BUTTON,
	LEAVE_BUTTON,
	RELOAD_PROGRESS,
	TAP_ANYWHERE,
	DIRECTOR_CUT,
	WAVE_COUNTER,
	SCORE_SURVIVAL,
	GRENADE_MARKER,
	BAZOOKA_BUTTON,
	DODGE_BUTTON,
	TUTORIAL_ARROW,
	TUTORIAL_TEXT,
	GRENADE_CROSSHAIR,
	AIRSTRIKE_BUTTON,
	TANK_MARKER,
	TANK_HEALTH_BAR,
	ARCADE_TEXT_ARRAY,
	SPY_MARKER,
	BOSS_MARKER,
	WEAPON_SELECTOR,
	WEAPON_SELECTOR_ELEMENT,
	HUD_LOCK,
	MUL_SUR_SCORE_INDICATOR,
	SCORE_SURVIVAL_LABEL
}

public enum ERecoilAnimationType
{
	DEFAULT,
	/// <summary>
	/// SIMPLE shares 0 with DEFAULT, so NONE is 1, HARD_RECOIL 2 and CHARGE_RAIL 3.
	/// </summary>
	SIMPLE = DEFAULT,
	NONE,
	HARD_RECOIL,
	CHARGE_RAIL
}

public enum ETankTutorial
{
	NONE_TANK_TUTORIAL,
	GRENADE_TANK_TUTORIAL,
	BAZOOKA_TANK_TUTORIAL
}

public enum ETypeDirectionEnter
{
	ENTER_NONE_ROTATION,
	ENTER_ROTATION_180
}

public delegate void EZDragDropDelegate(EZDragDropParams parms);

public enum EZDragDropEvent
{
	Begin,
	Update,
	DragEnter,
	DragExit,
	Cancelled,
	CancelDone,
	Dropped
}

/// <summary>
/// The pointer info is passed by ref, so when several handlers are attached, each sees changes made
/// by those invoked before it, and the caller sees the final state.
/// </summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

public delegate void EZValueChangedDelegate(IUIObject obj);

public delegate void FinishMovingDelegate();

public enum FlowTypes
{
	NoneFlow,
	ShootingFlow,
	RunningFlow,
	CutsceneFlow,
	ShootingWhileRunningFlow
}

public delegate string GUIDFromPathDelegate(string guid);

public delegate string GetAssetPathDelegate(UnityEngine.Object asset);

public enum GroupShape
{
	Line,
	Wedge,
	LineAngle
}

public enum HintMessageType
{
	None,
	DeathFromTank,
	SkippedPlanes,
	DeathFromMine,
	DeathFromPlane,
	DeathFromBullet,
	DeathFromGrenade,
	Factoid
}

public enum HitType
{
	None,
	Freeze_Hit,
	Surrender_Hit,
	Fire_Hit,
	Lightning_Hit,
	XRay_Hit,
	CriticalStrike_Hit,
	Explosion_Hit,
	Chaos_Hit
}

public interface IDiscoverItem
{
	bool IsDiscover();
}

public interface IEZLinkedListItem<T>
{
	T prev { get; set; }
	T next { get; set; }
}

public interface IGUIScriptSelector
{
	MonoBehaviour DrawScriptSelection(MonoBehaviour script, ref string method);
}

public interface IGround
{
	Vector3 GetGroundProjection(Vector3 WorldPoint);
}

public interface IMoviePlayer
{
	void StartMovie(string filename, bool canSkip);
	void UpdateMovie();
	void RenderMovie();
	void FinishMovie();
	bool IsComplete();
}

public interface IRadioButton
{
	bool Value { get; set; }
	string name { get; set; }
}

public interface IRenderTextureWrapperInterface
{
	void ApplyToMaterial(Material mat, string paramName);
	void ApplyToGlobal(string paramName);
	void SetAsDestination();
	RenderBuffer ColorBuffer();
	RenderBuffer DepthBuffer();
}

public interface ISaleItem
{
	bool IsOnSale();
}

public interface IScoreAlgorithm
{
	/// <summary>
	/// Maps a base score, together with source and calculator info, to a float; Init receives an
	/// XmlNode to configure the algorithm.
	/// </summary>
	float Calculate(float baseScore, SourceInfo sourceInfo, CalculatorInfo calcInfo);
	void Init(XmlNode node);
}

public interface IShopConfigProvider
{
	ShopConfig shopConfig { get; }
}

public interface ISpriteAggregator
{
	/// <summary>
	/// Receives callbacks for converting between GUIDs and paths and for loading assets rather than
	/// resolving them itself; GetPackedMaterial reports problems through its out string.
	/// </summary>
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	Texture2D[] SourceTextures { get; }
	CSpriteFrame[] SpriteFrames { get; }
	Material GetPackedMaterial(out string errString);
	CSpriteFrame DefaultFrame { get; }
	void SetUVs(Rect uvs);
	GameObject gameObject { get; }
	bool DoNotTrimImages { get; }
}

public interface ISpriteAnimatable
{
	/// <summary>
	/// StepAnim takes an elapsed time and returns a bool; prev and next let animatables be chained
	/// into a doubly linked list by the objects themselves.
	/// </summary>
	bool StepAnim(float time);
	ISpriteAnimatable prev { get; set; }
	ISpriteAnimatable next { get; set; }
}

public interface ISpriteMesh
{
	SpriteRoot sprite { get; set; }
	Texture texture { get; }
	Material material { get; }
	Vector3[] vertices { get; }
	Vector2[] uvs { get; }
	Vector2[] uvs2 { get; }
	bool UseUV2 { get; set; }
	void Init();
	void UpdateVerts();
	void UpdateUVs();
	void UpdateColors(Color color);
	void Hide(bool tf);
	bool IsHidden();
}

public interface ISpritePackable
{
	GameObject gameObject { get; }
	TextureAnim[] States { get; set; }
	SpriteRoot.ANCHOR_METHOD Anchor { get; }
	Color Color { get; set; }
	bool SupportsArbitraryAnimations { get; }
}

public interface ITrajectoryMover
{
	void SetFinishMovingDelegate(FinishMovingDelegate finishMovingDelegate);
	/// <summary>
	/// MoveTo and PointAtLength each return a point and also hand back a tangent through their out
	/// parameter; InstersectSegmentYProjection writes into chosenPoint by ref.
	/// </summary>
	Vector3 MoveTo(Vector3 point, float deltaDist, out Vector3 tangent);
	Vector3 GetNearestPoint(Vector3 point);
	bool InstersectSegmentYProjection(Vector3 SegmentStartPoint, Vector3 SegmentEndPoint, ref Vector3 chosenPoint);
	bool PointLeftward(Vector3 point);
	bool PointRightward(Vector3 point);
	Vector3 Tangent(Vector3 point);
	Vector3 Start { get; }
	Vector3 End { get; }
	float Length { get; }
	Vector3 PointAtLength(float length, out Vector3 tangent);
	float LengthAtPoint(Vector3 Point);
	float LengthPointToPoint(Vector3 start, Vector3 end);
	bool Intersect(Plane plane, out Vector3 point);
}

public interface ITutorialState
{
	bool CheckCondition();
	void Activate(IVisibleHUDElementTypeManager visHUDManager);
	void Deactivate(IVisibleHUDElementTypeManager visHUDManager);
}

/// <summary>
/// Any container is also an IEZDragDrop and an IUIObject, so an implementer must provide both
/// parent interfaces besides the child and subject methods.
/// </summary>
public interface IUIContainer : IEZDragDrop, IUIObject
{
	void AddChild(GameObject go);
	void RemoveChild(GameObject go);
	void AddSubject(GameObject go);
	void RemoveSubject(GameObject go);
}
