/*
 * Loads the shared presentation and behaviour settings of a weapon from the attributes of one XML
 * node, and lets upgrades adjust them afterwards. Init fills the clip size, scope and crosshair
 * models, effect and sound paths, effect rates and the damage and recoil types, passing defaults
 * for the optional numbers. Upgrade matches an upgrade parameter's name against the same attribute
 * names Init reads: most numeric settings grow by the parsed value, while strings and bools are
 * replaced. The damage and recoil types go through the same string-mapping setters on both paths.
 * The WeaponClip object is exposed so callers can count bullets in it.
 */
using System.Globalization;
using System.Xml;

public class CommonSubWeaponData
{
    /// <summary>
    /// Protected so subclasses can reach the clip directly; the WeaponClip property returns this
    /// same instance, so bullet counts changed through it are shared by every caller that took it.
    /// </summary>
    protected WeaponClip _weaponClip = new WeaponClip();

    private string _scopeModel = string.Empty;
    private bool _hidePlayerInScope = false;
    private string _crosshairModel = string.Empty;
    private float _phoneFOVInScope;
    private float _tabletFOVInScope;
    private string _projectileModel = string.Empty;
    /// <summary>
    /// Starts true, but Init overwrites it with the XML bool, so this default only holds before
    /// Init runs.
    /// </summary>
    private bool _spawnProjectileFromCamera = true;
    private float _reloadTime = 0;
    private float _sideEffectRate;
    private float _sideEffectLength;
    private float _firstEffectRate;
    private float _decreaseDamageWhileUnderEffect;
    private string _muzzleFlashModelName = string.Empty;
    /// <summary>
    /// Starts at 1, and Init also passes 1 as the default for muzzleFlashScale.
    /// </summary>
    private float _muzzleFlashScale = 1f;

    private string _specialShootingEffectModel = string.Empty;
    private string _specialShootingSound = string.Empty;
    private string _shootingEffectModel = string.Empty;
    private string _exhaustEffectModel = string.Empty;

    /// <summary>
    /// Starts at 5, the same default that Init passes for weightDifficulty.
    /// </summary>
    private float _weightDifficult = 5;
    /// <summary>
    /// Keeps the enum's default value until a recognised damage-type string is applied.
    /// </summary>
    private EDamageType _damageType;
    
    private ERecoilAnimationType _recoilAnimationType;

    private string _reloadSoundPath = string.Empty;
    private string _shotSoundPath = string.Empty;
    private string _fireDummyName = string.Empty;
    private string _shootingEffectDummyName = string.Empty;
    private string _exhaustDummyName = string.Empty;
    private string _exhaustEffectDummyName = string.Empty;
    private string _faceFlash = string.Empty;
    private float _delayAfterStopShooting;

    public WeaponClip WeaponClip { get { return _weaponClip; } }
    /// <summary>
    /// Assigning ClipSize also refills the clip, so a clip holding 4 of 30 that is set to 30 again
    /// ends up holding 30.
    /// </summary>
    public void SetClipSize(int newClipSize) { _weaponClip.ClipSize = newClipSize; }
    
    public string ScopeModel { get { return _scopeModel; } }
    public bool HidePlayerInScope { get { return _hidePlayerInScope; } }
    public string CrosshairModel { get { return _crosshairModel; } }
    public float PhoneFOVInScope {get { return _phoneFOVInScope;}}
    public float TabletFOVInScope { get { return _tabletFOVInScope; } } 
    public string ProjectileModel { get { return _projectileModel; } }
    public bool SpawnProjectileFromCamera { get { return _spawnProjectileFromCamera; } }
    public float ReloadTime { get { return _reloadTime; } }
    public float SideEffectRate { get { return _sideEffectRate; } }
    public float SideEffectLength { get { return _sideEffectLength; } }
    public float FirstEffectRate { get { return _firstEffectRate; } }
    public float DecreaseDamageWhileUnderEffect { get { return _decreaseDamageWhileUnderEffect; } }
    public EDamageType DamageType { get { return _damageType; } }
    /// <summary>
    /// Maps exact, case-sensitive config strings to EDamageType; any other string, including an
    /// empty one, leaves the current type unchanged.
    /// </summary>
    public void SetDamageType(string newDamageType)
    {
        if (newDamageType == "human_damage")
        {
                _damageType = EDamageType.HUMAN_DAMAGE;
            }
            else if (newDamageType == "tank_human_damage")
            {
                _damageType = EDamageType.TANK_HUMAN_DAMAGE;
            }
            else if (newDamageType == "freeze_damage")
            {
                _damageType = EDamageType.FREEZE_DAMAGE;
            }
            else if (newDamageType == "psyho_damage")
            {
                // The config string spelled "psyho_damage" is what selects PSYCHO_DAMAGE.
                _damageType = EDamageType.PSYCHO_DAMAGE;
            }
            else if (newDamageType == "surrender_damage")
            {
                _damageType = EDamageType.SURRENDER_DAMAGE;
            }
            else if (newDamageType == "antigravity_damage")
            {
                // The string "antigravity_damage" selects GRAVITY_DAMAGE.
                _damageType= EDamageType.GRAVITY_DAMAGE;
            }
            else if (newDamageType == "flamethrower_damage")
            {
                _damageType = EDamageType.FLAMETHROWER_DAMAGE;
            }
    }

    public string MuzzleFlashModelName { get { return _muzzleFlashModelName; } }
    public float MuzzleFlashScale { get { return _muzzleFlashScale; } }
    public string SpecialShootingEffectModel { get { return _specialShootingEffectModel; } }
    public string SpecialShootingSound { get { return _specialShootingSound; } }
    public string ShootingEffectModel { get { return _shootingEffectModel; } }
    public string ExhaustEffectModel { get { return _exhaustEffectModel; } }
    public float WeightDifficult { get { return _weightDifficult; } } 
    public ERecoilAnimationType RecoilAnimationType { get { return _recoilAnimationType; } }
    /// <summary>
    /// Maps the strings "none", "hardRecoil" and "chargeRail" to ERecoilAnimationType; any other
    /// value, empty or null included, keeps the current type because no branch matches.
    /// </summary>
    public void SetRecoilAnimationType(string newRecoilAnimationId)
    {
        if (newRecoilAnimationId == "none")
        {
            _recoilAnimationType = ERecoilAnimationType.NONE;
        }
        else if (newRecoilAnimationId == "hardRecoil")
        {
            _recoilAnimationType = ERecoilAnimationType.HARD_RECOIL;
        }
        else if (newRecoilAnimationId == "chargeRail")
        {
            _recoilAnimationType = ERecoilAnimationType.CHARGE_RAIL;
        }
    }
    public string ReloadSoundPath { get { return _reloadSoundPath; } }
    public string ShotSoundPath { get { return _shotSoundPath; } }
    public string FireDummyName { get { return _fireDummyName; } }
    public string ShootingEffectDummyName { get { return _shootingEffectDummyName; } }
    public string ExhaustDummyName { get { return _exhaustDummyName; } }
    public string ExhaustEffectDummyName { get { return _exhaustEffectDummyName; } }
    public string FaceFlash { get { return _faceFlash; } }
    public float DelayAfterStopShooting { get { return _delayAfterStopShooting; } }

    public virtual void Init(XmlNode node)
    {
        // TimeDischarging is tried first with -1 passed as its default, so a negative result means
        // it gave no usable size and clipSize (default 0) is read instead; each assignment to
        // ClipSize also refills the clip.
        _weaponClip.ClipSize = XmlHelper.GetIntAttribute(node, "TimeDischarging", -1);
        if (_weaponClip.ClipSize < 0)
        {
            _weaponClip.ClipSize = XmlHelper.GetIntAttribute(node, "clipSize", 0);
        }

        _scopeModel = XmlHelper.GetStringAttribute(node, "scopeModel");
        _hidePlayerInScope = XmlHelper.GetBoolAttribute(node, "hidePlayerInScope");
        _crosshairModel = XmlHelper.GetStringAttribute(node, "crosshairModel");
        _phoneFOVInScope = XmlHelper.GetFloatAttribute(node, "phoneFOVInScope");
        _tabletFOVInScope = XmlHelper.GetFloatAttribute(node,"tabletFOVInScope");
        _projectileModel = XmlHelper.GetStringAttribute(node, "projectileModel");
        _spawnProjectileFromCamera = XmlHelper.GetBoolAttribute(node, "spawnProjectileFromCamera");
        // The reloadSpeed attribute is stored as the reload time, and the Upgrade case of the same
        // name adds to this field.
        _reloadTime = XmlHelper.GetFloatAttribute(node, "reloadSpeed");
        // The three effect values pass 0 as their default, while the damage factor under effect
        // passes 1.
        _sideEffectRate = XmlHelper.GetFloatAttribute(node, "sideEffectRate", 0f);
        _sideEffectLength = XmlHelper.GetFloatAttribute(node, "sideEffectLength", 0f);
        _firstEffectRate = XmlHelper.GetFloatAttribute(node, "firstEffectRate", 0f);
        _decreaseDamageWhileUnderEffect = XmlHelper.GetFloatAttribute(node, "decreaseDamageWhileUnderEffect",1f);

        string damageType = XmlHelper.GetStringAttribute(node, "damageType");
        // Only a non-empty damageType is mapped; otherwise the type keeps its prior value.
        if ( !string.IsNullOrEmpty(damageType))
        {
            SetDamageType(damageType);
        }

        string recoilAnimationType = XmlHelper.GetStringAttribute(node, "recoilAnimationID");
        // The recoil string is passed on without an emptiness check; the setter simply leaves the
        // type as it was for an empty or unknown value.
        SetRecoilAnimationType(recoilAnimationType);

        _shotSoundPath = XmlHelper.GetStringAttribute(node,"shootSound");
        _specialShootingSound = XmlHelper.GetStringAttribute(node,"specialShootingSound");
        _reloadSoundPath = XmlHelper.GetStringAttribute(node, "reloadSound");
        _fireDummyName = XmlHelper.GetStringAttribute(node, "fireDummyName");
        _shootingEffectDummyName = XmlHelper.GetStringAttribute(node,"shootingEffectDummyName");
        _exhaustDummyName = XmlHelper.GetStringAttribute(node, "exhaustDummyName");
        _exhaustEffectDummyName = XmlHelper.GetStringAttribute(node, "exhaustEffectDummyName");

        _muzzleFlashModelName = XmlHelper.GetStringAttribute(node, "muzzleFlashModel");
        _muzzleFlashScale = XmlHelper.GetFloatAttribute(node, "muzzleFlashScale",1);
        _shootingEffectModel = XmlHelper.GetStringAttribute(node, "shootingEffectModel");
        _exhaustEffectModel = XmlHelper.GetStringAttribute(node,"exhaustEffectModel");
        _weightDifficult = XmlHelper.GetFloatAttribute(node, "weightDifficulty", 5);
        _faceFlash = XmlHelper.GetStringAttribute(node, "faceFlash");
        // A faceFlash read as the empty string is replaced by the standard face-flash prefab path.
        if (_faceFlash == string.Empty) _faceFlash = "Assets/Resources/Prefabs/FaceFlash/StandardFaceFlash.prefab";
            _delayAfterStopShooting = XmlHelper.GetFloatAttribute(node,"delayAfterStopShooting",0);
    }

    /// <summary>
    /// Applies one upgrade parameter whose Name matches an XML attribute name; names not listed do
    /// nothing here, which lets subclasses handle their own names after calling this. Numbers are
    /// parsed with the invariant culture, so "0.5" means one half under any locale, and float.Parse
    /// or bool.Parse throw on text they cannot read.
    /// </summary>
    public virtual void Upgrade(UpgradePoint.UpgradeableParams param)
    {
        switch (param.Name)
        {
            // Both clip-size names add to ClipSize, and the setter refills the clip: ClipSize 30
            // upgraded with "5" becomes 35, and BulletsInClip becomes 35 as well.
            case "TimeDischarging":
                _weaponClip.ClipSize +=float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "clipSize":
                _weaponClip.ClipSize += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "phoneFOVInScope":
                _phoneFOVInScope += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "tabletFOVInScope":
                _tabletFOVInScope += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "spawnProjectileFromCamera":
                // Bool settings are replaced, not toggled; bool.Parse accepts "true" or "false" in
                // any letter case.
                _spawnProjectileFromCamera = bool.Parse(param.UpgradeableValue);
                break;
            case "reloadSpeed":
                // Adds to the reload time, so a value like "-0.5" turns a 2.0 reload time into
                // 1.5.
                _reloadTime += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "projectileModel":
                _projectileModel = param.UpgradeableValue;
                break;
            case "scopeModel":
                _scopeModel = param.UpgradeableValue;
                break;
            case "hidePlayerInScope":
                _hidePlayerInScope = bool.Parse(param.UpgradeableValue);
                break;
            case "crosshairModel":
                _crosshairModel = param.UpgradeableValue;
                break;
            case "sideEffectLength":
                _sideEffectLength += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "sideEffectRate":
                _sideEffectRate += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "firstEffectRate":
                _firstEffectRate += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "decreaseDamageWhileUnderEffect":
                _decreaseDamageWhileUnderEffect += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "muzzleFlashModel":
                _muzzleFlashModelName = param.UpgradeableValue;
                break;
            // Unlike most numbers here, the muzzle flash scale is replaced rather than added to: a
            // scale of 1 upgraded with "1.5" becomes 1.5.
            case "muzzleFlashScale":
                _muzzleFlashScale = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "specialShootingEffectModel":
                _specialShootingEffectModel = param.UpgradeableValue;
                break;
            case "specialShootingSound":
                _specialShootingSound = param.UpgradeableValue;
                break;
            case "shootingEffectModel":
                _shootingEffectModel = param.UpgradeableValue;
                break;
            case "exhaustEffectModel":
                _exhaustEffectModel = param.UpgradeableValue;
                break;
            case "reloadSound":
                _reloadSoundPath = param.UpgradeableValue;
                break;
            case "shootSound":
                _shotSoundPath = param.UpgradeableValue;
                break;
            case "fireDummyName":
                _fireDummyName = param.UpgradeableValue;
                break;
            case "shootingEffectDummyName":
                _shootingEffectDummyName = param.UpgradeableValue;
                break;
            case "exhaustDummyName":
                _exhaustDummyName = param.UpgradeableValue;
                break;
            case "exhaustEffectDummyName":
                _exhaustEffectDummyName = param.UpgradeableValue;
                break;
            case "faceFlash":
                _faceFlash = param.UpgradeableValue;
                break;
            // Recoil and damage types reuse the setters, so an unrecognised string leaves them
            // unchanged.
            case "recoilAnimationID":
                SetRecoilAnimationType(param.UpgradeableValue);
                break;
            case "damageType":
                SetDamageType(param.UpgradeableValue);
                break;
            case "delayAfterStopShooting":
                // Adds to the delay, which Init defaults to 0.
                _delayAfterStopShooting += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
        }

        
    }
}
