/*
 * Spawns AI tanks and sets them up from an XML table of per-tank stats. Awake creates the lists,
 * runs the base setup and loads the table into _initerTank, keyed by tank id. In tutorial mode,
 * Start swaps the spawn list for one entry built from the stage's tank id, then runs the base
 * Start. Each spawned tank gets the trajectories, a turned heading and is enabled, then kept in
 * _spawnedTanks, which Clear walks in endless mode. InitPrefetchedObject lets outside code apply
 * the table's stats for an id to a behaviour that already exists.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;

public class AITankSpawner : AISpawnObject
{	
	//for tutorial A5 4
	[HideInInspector]
	public StageRoot ParentStage;
	
	//tank ignore tanks ineters at inits
	private List<AITankBehaviour_Wrapper> _spawnedTanks;	
	
	//spawn info for tutorial A2 1
	public string TankID = "none";
    /// <summary>
    /// Per-tank settings parsed by LoadTankInfos, keyed by the id attribute; stays null when the
    /// config document cannot be loaded.
    /// </summary>
    private Dictionary< string, InitTank > _initerTank; 
	
	/// <summary>
	/// Handed to every spawned tank through ApplyTrajectory in SpawnPostProcess.
	/// </summary>
	public Trajectory[] MoveTrajectories;
	
	private bool _needDisableSpawner; //for tutorial A5 4
	public bool NeedDisableSpawner
    {
        get { return _needDisableSpawner; }
        set { _needDisableSpawner = value; }
    }
	
	//for AI
	private List< AIConfiguration.SquadData.EnemySetting > _enemySettingsToSpawn;
	/// <summary>
	/// Start in tutorial mode and ReinitilizeSpawning both replace its contents with a single
	/// entry.
	/// </summary>
	public override List< AIConfiguration.SquadData.EnemySetting > EnemySettingsToSpawn
	{
		get { return _enemySettingsToSpawn; }
	}
		
	/// <summary>
	/// The lists are created before base.Awake runs, and LoadTankInfos must finish before Start
	/// looks up TankID.
	/// </summary>
	protected override void Awake()
	{
		_spawnedTanks = new List<AITankBehaviour_Wrapper>();
		//base impl is after SpawnSetting initialization
		_enemySettingsToSpawn = new List< AIConfiguration.SquadData.EnemySetting >();
		
		base.Awake();
		
		LoadTankInfos();
		
		ParentStage = transform.root.GetComponent<StageRoot>();
	}
	
	protected override void Start()
	{
		// Only tutorial mode rebuilds the spawn list from the stage; other modes go straight to
		// base.Start.
		if ( GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_TUTORIAL )
		{
			StageRoot stg = transform.root.GetComponent<StageRoot>();

			if (stg != null)
			{
				// A non-null stage id overrides the inspector value; if the id is still "none",
				// the spawner destroys its GameObject and skips base.Start, so nothing spawns.
				if (stg.Info.TankID != null)
					TankID = stg.Info.TankID;
				if (TankID == "none")
				{
                    Destroy(gameObject);
					return;
				}
			
				_enemySettingsToSpawn = new List< AIConfiguration.SquadData.EnemySetting >();
				
				var setting = new AIConfiguration.SquadData.EnemySetting();
				
				InitTank initTank = null;
				// TryGetValue leaves initTank null for an unknown id, and then the setting carries
				// only the id with default idea limits.
				_initerTank.TryGetValue( TankID, out initTank );
					
				setting.EnemyID = TankID;
				if (initTank != null && initTank._tankIdeas != null)
				{
					setting.MaxAxisIdeas = initTank._tankIdeas.MaxAxisIdeas;
					setting.MaxHardIdeas = initTank._tankIdeas.MaxHardIdeas;
					setting.MaxSoftIdeas = initTank._tankIdeas.MaxSoftIdeas;
				}
				
				_enemySettingsToSpawn.Add( setting );
			}
		}
		
		base.Start();
	}
	
	/// <summary>
	/// Applies the XML stats for tankID to the components of an already created behaviour; an
	/// unknown id changes nothing.
	/// </summary>
	public void InitPrefetchedObject( string tankID, AIBehaviour initedBehaviour )
	{
		InitedSpawnObjectFromIniter( tankID, initedBehaviour );
	}
	
	/// <summary>
	/// Adds nothing to the base behaviour. OnEnable calls it, and Unity runs OnEnable after Awake
	/// but before Start, so the tutorial spawn list is not built yet at that point.
	/// </summary>
	protected override void EnableSpawner()
	{
		base.EnableSpawner();
	}
	
	
	public void Clear()
	{	
		// Only endless mode clears spawned tanks, and the list is kept, so a second call clears
		// the same wrappers again.
		if ( GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS )
		{
			for (int i = 0; i < _spawnedTanks.Count; i++)
			{
				_spawnedTanks[i].Clear();
			}
		}
	}
	
	void OnEnable()
	{
		EnableSpawner();
	}
	
	//for tutorial A2 2
	public void ReinitilizeSpawning( string tankID )
	{
		// Unlike Start, the new entry gets only the id, so its idea limits stay at the
		// EnemySetting defaults; the old entries are dropped before RestartSpawn(false).
		_enemySettingsToSpawn.Clear();
				
		AIConfiguration.SquadData.EnemySetting _setting = new AIConfiguration.SquadData.EnemySetting();
		_setting.EnemyID = tankID;
		_enemySettingsToSpawn.Add( _setting );
		
		RestartSpawn( false );
	}
	
	protected override void SpawnPostProcess( AIBehaviour spawnedBehaviour )
	{
		( spawnedBehaviour as AITankBehaviour_Wrapper ).ApplyTrajectory( MoveTrajectories );
		// Left-multiplying turns the spawner's rotation a further 90 degrees about world up; for
		// an unrotated spawner facing +Z, the tank faces +X.
		spawnedBehaviour.transform.rotation = Quaternion.AngleAxis( 90.0f, Vector3.up ) * transform.rotation;
		
		// The tank is enabled and tracked only when it has a wrapper component and the list
		// exists.
		AITankBehaviour_Wrapper _wrapper = spawnedBehaviour.GetComponent<AITankBehaviour_Wrapper>();
		if ( _wrapper != null && _spawnedTanks != null )
		{
			_wrapper.EnableTank( true );
			_spawnedTanks.Add( _wrapper );
		}
		
		// StopCoroutine with a string stops only coroutines started on this behaviour through
		// StartCoroutine with that same name.
		StopCoroutine( "SpawnCoroutine" );
	}
	
	private void InitedSpawnObjectFromIniter( string tankID, AIBehaviour initedBehaviour )
	{
		// An unknown id or a missing table leaves initedBehaviour untouched.
		if( _initerTank != null && _initerTank.ContainsKey( tankID ) )
	    {
			InitTank _initTank = _initerTank[ tankID ];
			
	        AITankBehaviour_Wrapper _twBeh = initedBehaviour.GetComponent<AITankBehaviour_Wrapper>();
            if( _twBeh != null && _initTank._tank != null )
	        {
	            // Each value is applied only when the XML had that attribute, so missing
	            // attributes keep the component's own values.
	            if( _initTank._tank.maxHealth != null )
	                _twBeh.MaxHealth = ( float )_initTank._tank.maxHealth;
				if( _initTank._tank.script != null )
					_twBeh.TankScriptPath = ( string )_initTank._tank.script;
				if( _initTank._tank.speed != null )
			    	_twBeh.Speed = ( float )_initTank._tank.speed;
				if( _initTank._tank.speedYawMax != null )
			    	_twBeh.TankSpeedYawMax = ( float )_initTank._tank.speedYawMax;
				if( _initTank._tank.speedYaw != null )
			    	_twBeh.TankSpeedYaw = ( float )_initTank._tank.speedYaw;
				if( _initTank._tank.accelerationYaw != null )
			    	_twBeh.TankAccelerationYaw = ( float )_initTank._tank.accelerationYaw;		    		        
	        }
	        
	        GunTankWeaponBehaviour _gtwBeh = initedBehaviour.transform.GetComponent<GunTankWeaponBehaviour>();
            if( _gtwBeh != null && _initTank._gun != null )
	        {
	            if( _initTank._gun.fireRate != null )
	                _gtwBeh.FireRate = ( float )_initTank._gun.fireRate;
	            // One configured damage sets both Damage1 and Damage2, and exp_radius likewise
	            // sets both Range1 and Range2.
	            if( _initTank._gun.damage != null )
	                _gtwBeh.Damage1 = _gtwBeh.Damage2 = ( float )_initTank._gun.damage;
                if( _initTank._gun.expRadius != null )
	                _gtwBeh.Range1 = _gtwBeh.Range2 = ( float )_initTank._gun.expRadius;
            }
	        
	        MachineGunTankWeaponBehaviour _mwBeh = initedBehaviour.transform.GetComponent<MachineGunTankWeaponBehaviour>();
            if( _mwBeh != null && _initTank._machineGun != null )
	        {
	            if( _initTank._machineGun.fireRate != null )
	                _mwBeh.FireRate = ( float )_initTank._machineGun.fireRate;
	            if( _initTank._machineGun.damage != null )
	                _mwBeh.Damage1 = _mwBeh.Damage2 = ( float )_initTank._machineGun.damage;
	        }
			
			// Idea limits need the tank wrapper. They are copied whenever a currency_ideas node
			// existed, with absent attributes already turned into 0 at load time.
			if ( _initTank._tankIdeas != null && _twBeh != null )
			{
				_twBeh.MaxAxisIdeas = _initTank._tankIdeas.MaxAxisIdeas;
				_twBeh.MaxHardIdeas = _initTank._tankIdeas.MaxHardIdeas;
				_twBeh.MaxSoftIdeas = _initTank._tankIdeas.MaxSoftIdeas;
			}
	    }
	}
	    
	private void LoadTankInfos()
    {
        XmlDocument xDoc = Utils.LoadXMLConfig( "Assets/Configs/XML/tanks_descr.xml" );
        if( xDoc == null )
            return;
            
        _initerTank = new Dictionary< string, InitTank >();
            
        // Expected layout: tanks/tank elements with an id attribute and optional description,
        // weapon_gun, weapon_machine_gun and currency_ideas children; each section is parsed only
        // if present.
        XmlNodeList xNodes = xDoc.SelectNodes( "tanks/tank" );
        foreach( XmlNode xNode in xNodes )
        {
            XmlNode _id = xNode.Attributes.GetNamedItem( "id" );
            // A tank element without an id is skipped entirely.
            if( _id == null )
                continue;
            InitTank _initTank = new InitTank();
            
            XmlNode _description = xNode.SelectSingleNode( "description" );
            if( _description != null )
            {
                _initTank._tank = new TankDescription();
                
                XmlNode _health = _description.Attributes.GetNamedItem( "health" );
                if( _health != null )
                    _initTank._tank.maxHealth = float.Parse( _health.Value, CultureInfo.InvariantCulture );
				XmlNode _script = _description.Attributes.GetNamedItem( "script" );
                if( _script != null )
                    _initTank._tank.script = _script.Value;
				XmlNode _speed = _description.Attributes.GetNamedItem( "speed" );
                if( _speed != null )
                    _initTank._tank.speed = float.Parse( _speed.Value, CultureInfo.InvariantCulture );
				XmlNode _speedYawMax = _description.Attributes.GetNamedItem( "speed_yaw_max" );
                if( _speedYawMax != null )
                    _initTank._tank.speedYawMax = float.Parse( _speedYawMax.Value, CultureInfo.InvariantCulture );
				XmlNode _speedYaw = _description.Attributes.GetNamedItem( "speed_yaw" );
                if( _speedYaw != null )
                    _initTank._tank.speedYaw = float.Parse( _speedYaw.Value, CultureInfo.InvariantCulture );
				XmlNode _accelerationYaw = _description.Attributes.GetNamedItem( "acceleration_yaw" );
                if( _accelerationYaw != null )
                    _initTank._tank.accelerationYaw = float.Parse( _accelerationYaw.Value, CultureInfo.InvariantCulture );
            }
            
            XmlNode _wGun = xNode.SelectSingleNode( "weapon_gun" );
            if( _wGun != null )
            {
                _initTank._gun = new GunDescription();
                
                XmlNode _fireRate = _wGun.Attributes.GetNamedItem( "fire_rate" );
                if( _fireRate != null )
                    _initTank._gun.fireRate = float.Parse( _fireRate.Value, CultureInfo.InvariantCulture );
                XmlNode _damage = _wGun.Attributes.GetNamedItem( "damage" );
                if( _damage != null )
                    _initTank._gun.damage = float.Parse( _damage.Value, CultureInfo.InvariantCulture );
                XmlNode _expRadius = _wGun.Attributes.GetNamedItem( "exp_radius" );
                if( _expRadius != null )
                    _initTank._gun.expRadius = float.Parse( _expRadius.Value, CultureInfo.InvariantCulture );
            }
            
            XmlNode _wMachineGun = xNode.SelectSingleNode( "weapon_machine_gun" );
            if( _wMachineGun != null )
            {
                _initTank._machineGun = new MachineGunDescription();
                
                XmlNode _fireRate = _wMachineGun.Attributes.GetNamedItem( "fire_rate" );
                if( _fireRate != null )
                    _initTank._machineGun.fireRate = float.Parse( _fireRate.Value, CultureInfo.InvariantCulture );
                XmlNode _damage = _wMachineGun.Attributes.GetNamedItem( "damage" );
                if( _damage != null )
                    _initTank._machineGun.damage = float.Parse( _damage.Value, CultureInfo.InvariantCulture );
            }
			
			XmlNode _tankIdeas = xNode.SelectSingleNode( "currency_ideas" );
			if ( _tankIdeas != null )
			{
				_initTank._tankIdeas = new TankCurrencyIdeas();
				// Unlike the other sections, a missing idea attribute falls back to 0.0 instead of
				// staying unset.
				_initTank._tankIdeas.MaxAxisIdeas = XmlHelper.GetFloatAttribute( _tankIdeas, "max_axis_ideas", 0.0f );
				_initTank._tankIdeas.MaxHardIdeas = XmlHelper.GetFloatAttribute( _tankIdeas , "max_hard_ideas", 0.0f );
				_initTank._tankIdeas.MaxSoftIdeas = XmlHelper.GetFloatAttribute( _tankIdeas, "max_soft_ideas", 0.0f );
			}
            
            // Dictionary.Add throws ArgumentException on a repeated id, so ids must be unique in
            // the file.
            _initerTank.Add( _id.Value, _initTank );
        }
    }
}
