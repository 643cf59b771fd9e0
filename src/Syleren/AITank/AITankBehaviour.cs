/*
 * Drives one scripted enemy or ally tank: it loads a list of commands from an XML file, steps
 * through them to feed states into the tank's state machine, takes hits, and turns a dead tank
 * into a burning wreck. Awake and Init load the script, and Reset (from Start or EnableTank(true))
 * restores health and sound and runs the first command. ChangeStateByScipt is the single entry for
 * advancing the script, and it uses _commandList, _currentCommandIndex and _moveTrajectory. Damage
 * arrives through OnHit. Update watches health and, once it drops to zero or below, plays the
 * explosion, waits DelayDestroy seconds, spawns the wreck and hands the tank back to AIFactory.
 * EnableTank(false) and the _prefetched flag park a pooled tank below the level with its
 * behaviours switched off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using UnityEngine;

using Zenmetor.Localization;

using Syleren;
using Syleren.Achievements;

namespace Syleren.AITank
{
/// <summary>
/// Works with components on the same GameObject: AITankModel handles visuals, the two weapon
/// behaviours do the shooting, and an AITankStateMachine_Wrapper is added in Awake.
/// </summary>
public class AITankBehaviour : AIBehaviour
{
    /// <summary>
    /// Path given to Utils.LoadXMLConfig, and the file must have a commands/command layout. If
    /// loading returns null, the command list is left as it was, so on first load the tank never
    /// leaves its starting state.
    /// </summary>
    public string               TankScriptPath = string.Empty;
    
    public float                Speed = 0.5f;    
    public float 			    TankSpeedYawMax = 50f;
    public float 			    TankSpeedYaw = 50f;
    public float 			    TankAccelerationYaw = 100f;
    /// <summary>
    /// Used only for the death explosion in Update. ExplosionToCameraOffset pulls the spawn point
    /// toward the camera, and ExplosionUpOffset is subtracted along world up, so it lowers the
    /// point.
    /// </summary>
    public float                ExplosionUpOffset = 2.0f;
    public float                ExplosionToCameraOffset = 3.0f;
    /// <summary>
    /// Seconds between the moment health reaches zero and the wreck swap in Update, counted by
    /// DeactivateScreenCam.
    /// </summary>
    public float                DelayDestroy = 3.0f;

    /// <summary>
    /// An empty EngineSound makes Reset skip creating both audio sources, so TreadsSound only plays
    /// when EngineSound is set too.
    /// </summary>
    public string               EngineSound = string.Empty;
    public string               TreadsSound = string.Empty;
    
    private AITankStateMachine  _stateMachine = null;
    
    private AITankModel         _theModel = null;
    private GameObject          _destroyedModel = null;  

    /// <summary>
    /// Commands built from the XML script in file order. GO_TO commands look entries up by their
    /// _id.
    /// </summary>
    private List<TankScriptCommand> _commandList = null;
    /// <summary>
    /// Index of the next command to run. ChangeStateByScipt wraps it back to 0 once it passes the
    /// end, so the script loops.
    /// </summary>
    private int                     _currentCommandIndex = 0;
    /// <summary>
    /// Index of the command that ran most recently. Freeze copies it back into _currentCommandIndex
    /// so that command runs again after the freeze.
    /// </summary>
    private int                     _lastCommandIndex = 0;

    /// <summary>
    /// Makes sure the death explosion is spawned once per death, even though Update keeps seeing
    /// health at zero or below every frame.
    /// </summary>
    private bool                _spawnExplosion = false;
    public bool                 TutorialTank = false;
    public GameObject           Explosion = null;
    public string               ExplosionDummyTransformName = null;
    /// <summary>
    /// Set by DeactivateScreenCam after DelayDestroy. Update clears it before it builds the wreck,
    /// so the wreck is built once per set.
    /// </summary>
    private bool                _needDestroy = false;

    /// <summary>
    /// Asset paths, and one is picked at random for the wreck. Update reads Count on both lists, so
    /// each must be assigned.
    /// </summary>
    public List<string>         BurningEffects = null;
    public List<string>         BurningDummyTransformNames = null;

    /// <summary>
    /// Trajectories set through ApplyTrajectory. Script commands address points as (trajectory
    /// index, point index) through GetPointTrajectory.
    /// </summary>
    private Trajectory[]        _moveTrajectory = null;
    private Vector3             _aimTarget;
    
    private ITrajectoryMover    _trajectoryMovier = null;

    private GunTankWeaponBehaviour _barrelWeaponBehaviour = null;
    private MachineGunTankWeaponBehaviour _machinegunWeaponBehaviour = null;

    #region Explosion Dummy
    /// <summary>
    /// Optional child found by name in Awake. When it is found, the death explosion is centred on
    /// it instead of the tank origin.
    /// </summary>
    private Transform               _explosionDummy = null;
    #endregion

    private AudioSourceWrapper _engineAudioSource = null;
    private AudioSourceWrapper _treadsAudioSource = null;

    #region public prorerty
    internal AITankStateMachine StateMachine 
    { get { return _stateMachine; } }

    /// <summary>
    /// Gets the model for the tank.
    /// </summary>
    public AITankModel Model 
    { get { return _theModel; } }

    public override bool IsTank { get { return true; } }
    #endregion

    /// <summary>
    /// True while the tank is parked by EnableTank(false). Update returns at once while it is set.
    /// </summary>
    private bool _prefetched = false;
    /// <summary>
    /// Blocks a second Freeze coroutine while one is running. A later freeze hit still does damage
    /// but does not extend the freeze.
    /// </summary>
    private bool _freezed = false;

    #region private method

    //Called when tank is created
    private void Awake()
    {
        // Created before LoadScriptAITank runs, because that method returns without loading when
        // the list is null.
        _commandList = new List<TankScriptCommand>();

        _theModel = GetComponent<AITankModel>();

        _barrelWeaponBehaviour       = GetComponent<GunTankWeaponBehaviour>();
        _machinegunWeaponBehaviour   = GetComponent<MachineGunTankWeaponBehaviour>();

        // The state machine is added at runtime, not placed on the prefab, so Awake is where it
        // comes into being. ChangeStateByScipt and Freeze both use it.
        _stateMachine = gameObject.AddComponent<AITankStateMachine_Wrapper>();
        _explosionDummy = Utils.FindTransformRecursive(transform, ExplosionDummyTransformName);

        // Loads the script with whatever TankScriptPath holds at Awake. Init loads it again for
        // pooled tanks.
        LoadScriptAITank();
    }

    private void Start()
    {
        // Start runs once after Awake, so a tank placed directly in a scene begins its script
        // here. Pooled tanks get the same reset through EnableTank(true).
        Reset();
    }

    /// <summary>
    /// Removes the wreck left by the last death. Update creates it, and this class keeps only a
    /// reference to it.
    /// </summary>
    public void Clear()
    {
        if (_destroyedModel != null)
        {
            Destroy(_destroyedModel);
            _destroyedModel = null;
        }
    }

    //Reset all variables to default
    private void Reset()
    {
        // Health restarts at MaxHealth scaled by HealthMultiply. For example, 100 × 1.5 gives 150.
        _health = (MaxHealth * HealthMultiply);
        // The script always restarts from its first command on reset, not from where it stopped.
        _currentCommandIndex = 0;
        _needDestroy = false;
        _spawnExplosion = false;

        // Both audio sources are made only when EngineSound is set. StartTreadsSound and
        // StopTreadsSound use them without a null check, so a tank with no engine sound
        // must never reach those calls.
        if (EngineSound != string.Empty)
        {
            // Any audio object left from an earlier Reset is destroyed first, so enabling a pooled
            // tank again does not pile up sound sources.
            if ( _engineAudioSource != null )
            {
                Destroy(_engineAudioSource.gameObject);
            }

            _engineAudioSource = (new GameObject("TankEngineAudioSource", typeof(AudioSourceWrapper))).GetComponent<AudioSourceWrapper>();
            _engineAudioSource.Init(transform);

            if ( _treadsAudioSource != null )
            {
                Destroy(_treadsAudioSource.gameObject);
            }

            _treadsAudioSource = (new GameObject("TankTreadsAudioSource", typeof(AudioSourceWrapper))).GetComponent<AudioSourceWrapper>();
            _treadsAudioSource.Init(transform);


            Singleton.SoundManager.PlaySound(_engineAudioSource, EngineSound, 1.0f);
        }

        // Starts the first command straight away, so the tank gets a state as soon as it is reset.
        ChangeStateByScipt();
    }

    public void EnableTank(bool enableTank)
    {
        // A disabled tank is dropped 1000 units below its current position so it is out of view.
        // Enabling it does not move it back up.
        if ( enableTank == false )
        {
            var pos = transform.position;
            pos.y = -1000;
            transform.position = pos;
        }

        // Update checks this flag, so a parked tank skips the death logic even if its health is at
        // zero or below.
        _prefetched = !enableTank;

        enabled = enableTank;

        if (_barrelWeaponBehaviour != null)
        {
            _barrelWeaponBehaviour.enabled = enableTank;
        }

        if (_machinegunWeaponBehaviour != null)
        {
            _machinegunWeaponBehaviour.enabled = enableTank;
        }

        if (_stateMachine != null)
        {
            _stateMachine.enabled = enableTank;
        }

        if (_theModel != null)
        {
            _theModel.transform.gameObject.SetVisibilityForGameObject(enableTank);
        }

        // Reset runs only after the components are turned back on, so the state picked by the
        // first command goes to an enabled state machine.
        if ( enableTank )
        {
            Reset();
        }
    }

    public void StartTreadsSound()
    {
        Singleton.SoundManager.PlaySound(_treadsAudioSource, TreadsSound, 1.0f);
    }

    public void StopTreadsSound()
    {
        _treadsAudioSource.Stop(1.0f);
    }

    #endregion

    #region public method    

    /// <summary>
    /// Used when the tank is pooled ahead of time. Any initializer that is not a PrefetchAITank
    /// with a spawner is ignored.
    /// </summary>
    public override void Init(object initializer)
    {
        if (initializer == null)
        {
            return;
        }

        var inited = initializer as PrefetchAITank;
        if (inited == null || inited.spawner == null)
        {
            return;
        }

        // Registers this instance with the spawner under the given id before the tank is parked.
        inited.spawner.InitPrefetchedObject(inited.id, this);

        // Sets the position to (0, -1000, 0) directly. EnableTank(false) then lowers y to -1000
        // again.
        transform.position = Vector3.zero + Vector3.down * 1000.0f;
        LoadScriptAITank();

        EnableTank(false);
    }

    public void ApplyTrajectory(Trajectory[] MoveTrajectory)
    {
        _moveTrajectory = MoveTrajectory;
    }

    /// <summary>
    /// Handles a hit from a projectile. The impact effect is always spawned, but damage only
    /// applies when the tank is alive, the shooter is on the other side, and the hit is of a kind
    /// that can hurt tanks.
    /// </summary>
    public void OnHit(HitDescriptor hitDescr)
    {
        if (hitDescr == null)
        {
            return;
        }

        // Hits flagged tanksBreaker show the "Cumulative" effect, and every other hit shows
        // "Metal".
        if (hitDescr.tanksBreaker)
        {
            EffectsRoot.SpawnHitEffect("Cumulative", hitDescr);
        }
        else
        {
            EffectsRoot.SpawnHitEffect("Metal", hitDescr);
        }

        // Runs after the effect, so a dead or friendly tank still shows where it was hit.
        if (!IsAlive)
        {
            return;
        }

        // Friendly fire filter. An ally tank ignores Ally projectiles, and an enemy tank ignores
        // shots from enemy soldiers and enemy tanks.
        if (Ally && ( hitDescr.projectileOwner == WeaponOwner.Ally ) )
        {
            return;
        }
        if ( !Ally && ( hitDescr.projectileOwner == WeaponOwner.EnemyHuman || hitDescr.projectileOwner == WeaponOwner.EnemyTank) )
        {
            return;
        }

        // Plain bullets do nothing to a tank. Only hits flagged explosion, tanksBreaker or
        // tankFreeze go on to deal damage.
        if ( !( hitDescr.explosion || hitDescr.tanksBreaker || hitDescr.tankFreeze ) )
        {
            return;
        }

        // A freeze hit also deals its damageForTank below, so freezing and damage can come from
        // the same hit.
        if ( hitDescr.tankFreeze && !_freezed)
        {
            _freezed = true;

            Singleton.SoundManager.PlaySound(SoundManager.SOUND_TANK_FREEZE, transform.position);
            StartCoroutine( Freeze(hitDescr.freezeDuration) );
        }

        _health -= hitDescr.damageForTank;

        // Every damaging hit that leaves health at zero or below records the kill statistics and
        // sends AIDied. Update then runs the destruction sequence.
        if (_health <= 0)
        {
            Singleton.AchievementsManager.DestroyedWeaponry(hitDescr);
            if( hitDescr.weaponType == WeaponType.ROCKET_LAUNCHER || hitDescr.weaponType == WeaponType.QUADZOOKA )
                GameStatistic.AddValue( "killed_with_rocketlauncher", 1 );
            if( hitDescr.weaponType == WeaponType.GRENADE )
                GameStatistic.AddValue( "killed_with_grenade", 1 );
            GameStatistic.AddValue( "killed_tanks", 1 );
            GameMessenger.Send(GameMessenger.Messages.AIDied, this);
        }
    }

    /// <summary>
    /// Picks one trajectory at random and puts the tank at the start of its mover. A null or empty
    /// trajectory array leaves everything unchanged.
    /// </summary>
    private void StartRandomTrajectory()
    {
        if (_moveTrajectory == null || _moveTrajectory.Length <= 0)
        {
            return;
        }

        // The integer Random.Range excludes its maximum, so the index is always valid. For
        // example, with 3 trajectories it returns 0, 1 or 2.
        Trajectory tmpTrajectory = _moveTrajectory[UnityEngine.Random.Range(0, _moveTrajectory.Length)];
        _trajectoryMovier = tmpTrajectory.GetTrajectoryMovier();

        transform.position = _trajectoryMovier.Start;
    }

    /// <summary>
    /// Holds the tank in place for duration seconds: sounds stop, the model shows its frozen look,
    /// and the state machine idles. Afterwards the visuals return and the engine sound starts
    /// again.
    /// </summary>
    private IEnumerator Freeze(float duration)
    {
        if (_engineAudioSource != null)
        {
            _engineAudioSource.Stop(1.0f);
            // The treads are stopped only inside this check, because the treads source exists only
            // when the engine source does.
            StopTreadsSound();
        }

        Model.StartFreeze();

        // Replaces whatever state was running with an idle that lasts as long as the freeze.
        _stateMachine.ChangeState(new AITankState_Idle(duration));
        // Rewinds the script by one command, so the next ChangeStateByScipt call repeats the
        // command that was running when the freeze hit. For example, a Move taken at index 4 is
        // taken again.
        _currentCommandIndex = _lastCommandIndex; 

        yield return new WaitForSeconds(duration);

        Model.EndFreeze();

        _freezed = false;

        // Only the engine sound comes back here, and the treads are left silent.
        if (_engineAudioSource != null)
        {
            Singleton.SoundManager.PlaySound(_engineAudioSource, EngineSound, 1.0f);
        }
    }

    /// <summary>
    /// Waits DelayDestroy seconds, then flags the tank for the wreck swap in Update.
    /// </summary>
    protected IEnumerator DeactivateScreenCam()
    {
        yield return new WaitForSeconds(DelayDestroy);

        _needDestroy = true;
    }

    /// <summary>
    /// Stops all sounds.
    /// </summary>
    public void StopSounds()
    {
        // Both sources are checked for null, because they exist only on tanks that have an
        // EngineSound. A fade of 0 stops them at once.
        if ( _engineAudioSource != null )
        {
            _engineAudioSource.Stop(0.0f);
        }

        if ( _treadsAudioSource != null )
        {
            _treadsAudioSource.Stop(0.0f);
        }
    }


    // Update is called once per frame
    private void Update()
    {
        if ( _prefetched )
        {
            return;
        }

        // Death sequence. It is driven from Update rather than OnHit, so it keeps running over
        // later frames until _needDestroy is handled.
        if(_health <= 0)
        {
            StartCoroutine(DeactivateScreenCam());

            // The explosion spawns once. The model's own activity is stopped in the same step.
            if (Explosion != null && _spawnExplosion == false)
            {
                var explosionPos = transform.position;

                if ( _explosionDummy != null )
                {
                    explosionPos = _explosionDummy.position;
                }

                // Worked example: with the dummy at (0,5,10), a camera ray direction of (0,0,1)
                // and the default offsets 3 and 2, the explosion spawns at (0,3,7).
                explosionPos -= (CameraRoot.ScreenCenterRay.direction * ExplosionToCameraOffset) + (Vector3.up * ExplosionUpOffset);

                Instantiate(Explosion, explosionPos, Quaternion.identity);

                _theModel.StopAll();

                _spawnExplosion = true;
            }

            // Set by DeactivateScreenCam after DelayDestroy seconds, so the wreck appears once the
            // explosion has had time to play.
            if ( _needDestroy == true )
            {
                StopSounds();

                // Cleared first, so the wreck is built only once even while health stays at zero
                // or below.
                _needDestroy = false;
                if (_theModel.DestroyedModel != null)
                {
                    // The wreck hangs under an empty parent that copies the tank's position and
                    // rotation, so its fixed local rotation below is measured from the tank's
                    // heading.
                    var desObj = new GameObject("DestroyedTankGameObject");
                    desObj.transform.localRotation = transform.localRotation;
                    desObj.transform.position = transform.position;

                    _destroyedModel = Instantiate(_theModel.DestroyedModel, transform.position, Quaternion.identity) as GameObject;
                    _destroyedModel.transform.parent = desObj.transform;
                    _destroyedModel.transform.localPosition = Vector3.zero;
                    // The -90° turn about the right axis is applied first, then -90° about up,
                    // which lines the wreck mesh up with the tank's facing.
                    _destroyedModel.transform.localRotation = Quaternion.AngleAxis(-90.0f, Vector3.up) * Quaternion.AngleAxis(-90.0f, Vector3.right);

                    var burningDummyTr = _destroyedModel.transform;
                    // Picks a random named child of the wreck to hold the fire effect. If the list
                    // is empty, the wreck root is used.
                    if ( BurningDummyTransformNames.Count > 0 )
                    {
                        var dummyName = BurningDummyTransformNames[UnityEngine.Random.Range(0, BurningDummyTransformNames.Count)];
                        burningDummyTr = Utils.FindTransformRecursive(_destroyedModel.transform, dummyName);
                    }

                    // A random fire effect is attached at that point. If the path fails to load,
                    // the wreck gets no fire.
                    if ( BurningEffects.Count > 0 )
                    {
                        var effectPath = BurningEffects[UnityEngine.Random.Range(0, BurningEffects.Count)];  
                        var effectObj = Utils.LoadAndInstantiateAssetByPath(effectPath);
                        if ( effectObj != null )
                        {
                            effectObj.transform.parent = burningDummyTr;
                            effectObj.transform.localPosition = Vector3.zero;
                            effectObj.transform.localRotation = Quaternion.AngleAxis(-90.0f, Vector3.right);
                        }
                    }

                    // Colliders are built on the wreck after it has been placed, so they match its
                    // final transform.
                    _theModel.CreateColliders(_destroyedModel.transform);
                }

                // Parks the tank before it goes back to AIFactory, so its behaviours are off when
                // it is handed over.
                EnableTank(false);
                AIFactory.Destroy(this);
            }
        }
    }

    /// <summary>
    /// True when a GunTankWeaponBehaviour was found on the tank in Awake.
    /// </summary>
    public bool HasGun()
    {
        if (_barrelWeaponBehaviour == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fires the main gun once at targetPos and plays the model's gun shot. It does nothing on
    /// tanks without a main gun.
    /// </summary>
    public void BarrelShoot(Vector3 targetPos, VantagePoint playerVP)
    {
        if ( _barrelWeaponBehaviour == null)
        {
            return;
        }

        _barrelWeaponBehaviour.PerformSingleShot(targetPos, playerVP);
        Model.DoShotGun();
    }

    /// <summary>
    /// True when a MachineGunTankWeaponBehaviour was found on the tank in Awake.
    /// </summary>
    public bool HasMachineGun()
    {
        if (_machinegunWeaponBehaviour == null)
        {
            return false;
        }
        return true;
    }

    public void FireMachineGun()
    {
        if (_machinegunWeaponBehaviour == null)
        {
            return;
        }
        _machinegunWeaponBehaviour.FireMachineGun();
    }

    public void StopFireMachineGun()
    {
        if (_machinegunWeaponBehaviour == null)
        {
            return;
        }
        _machinegunWeaponBehaviour.StopFireMachineGun();
    }

    /// <summary>
    /// Enemies aim at the tank's transform origin, not at any child point.
    /// </summary>
    public override Vector3 PointThatEnemyWillAim()
    {
        return this.transform.position;
    }
    

    //-------------------------Script-----------------------------------------------
    public struct TankCommandParams
    {
        /// <summary>
        /// Temporary holder filled by ParsingCommandParams for one XML command. Its slots are
        /// shared between command types, so what each slot means depends on the command type.
        /// </summary>
        public float time;
        public string id;

        public float paramFloat1;
        public float paramFloat2;
        public float paramFloat3;
        
        public bool paramBool1;
        public bool paramBool2;

        public string paramString1;
        public string paramString2;
        public string paramString3;
        public string paramString4;

        /// <summary>
        /// Resets every slot, so any attribute the XML leaves out reads as 0, false or an empty
        /// string.
        /// </summary>
        public void Clear()
        {
            time = 0.0f;
            id = string.Empty;

            paramFloat1 = 0.0f;
            paramFloat2 = 0.0f;
            paramFloat3 = 0.0f;
            
            paramBool1 = false;
            paramBool2 = false;

            paramString1 = string.Empty;
            paramString2 = string.Empty;
            paramString3 = string.Empty;
            paramString4 = string.Empty;
        }
    }

    /// <summary>
    /// Decides whether an IdleTutorial command should pause the tank. It is true only while the
    /// matching tutorial is active and its hint has not yet been shown. Any other tutType returns
    /// false.
    /// </summary>
    private bool CheckTutType(string tutType)
    {
        if ( tutType == "BazookaTut")
        {
            return GameplayRoot.TankTutorial == ETankTutorial.BAZOOKA_TANK_TUTORIAL && Singleton.PlayerData.ShowedHintTankBazooka == false;
        }
        else if (tutType == "GrenadeTut" )
        {
            return GameplayRoot.TankTutorial == ETankTutorial.GRENADE_TANK_TUTORIAL && Singleton.PlayerData.ShowedHintTankGrenade == false;
        }

        return false;
    }

    /// <summary>
    /// Runs the next script command. Commands that take time hand a new state to the state machine
    /// and return. Instant commands, and commands that cannot be resolved, call this method again
    /// at once, so one call keeps going until a state-setting command has run.
    /// </summary>
    public void ChangeStateByScipt()
    {
        if (_commandList == null || _commandList.Count <= 0)
        {
            return;
        }

        // The script wraps around. For example, with 5 commands, index 5 becomes 0 and the list
        // starts over.
        if (_currentCommandIndex >= _commandList.Count)
        {
            _currentCommandIndex = 0;
        }

        // Recorded before the increment, so Freeze can rewind to this exact command.
        _lastCommandIndex = _currentCommandIndex;

        TankScriptCommand command = _commandList[_currentCommandIndex];
        // Advanced before the switch, so GO_TO commands can overwrite it and the recursive calls
        // below move forward.
        _currentCommandIndex++;

        switch (command._command)
        {
            case ETankScriptCommand.IDLE:
                {
                    _stateMachine.ChangeState(new AITankState_Idle(command._time));
                    break;
                }
            case ETankScriptCommand.TANK_WARNING:
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_STAGE_CONTAINS_TANK_WARNING);
                    HUD_Controller.ShowTutorialMessage(Strings.GetString("TANK INCOMING"), 2f);
                    // The warning sound and message take no time, so the next command runs in the
                    // same call.
                    ChangeStateByScipt();
                    return;
                }
            case ETankScriptCommand.IDLE_TUT:
            {
                    // When the tutorial does not apply, this idle is skipped and the next command
                    // runs at once.
                    if (CheckTutType(command._paramStr1))
                    {
                        _stateMachine.ChangeState(new AITankState_Idle(command._time));
                    }
                    else
                    {
                        ChangeStateByScipt();
                        return;
                    }
                    
                    break;
            }
            case ETankScriptCommand.TELEPORT:
                {
                    Vector3 pos;
                    // The float parameters hold the trajectory and point indices, cut down to
                    // integers, so 2.7 becomes 2. An invalid point makes the command skip itself.
                    if (!GetPointTrajectory((int)command._paramFloat1, (int)command._paramFloat2, out pos))
                    {
                        ChangeStateByScipt();
                        return;
                    }

                    transform.position = pos;
                    ChangeStateByScipt();
                    break;
                }
            case ETankScriptCommand.START_MOVE:
                {
                    Vector3 pos;
                    if (!GetPointTrajectory((int)command._paramFloat1, (int)command._paramFloat2, out pos))
                    {
                        ChangeStateByScipt();
                        return;
                    }
                    // The two flags come from the forward and look_at_target attributes.
                    _stateMachine.ChangeState(new AITankState_StartMove(pos, command._time, command._paramBool1, command._paramBool2));
                    break;
                }
            case ETankScriptCommand.MOVE:
                {
                    Vector3 pos;
                    if (!GetPointTrajectory((int)command._paramFloat1, (int)command._paramFloat2, out pos))
                    {
                        ChangeStateByScipt();
                        return;
                    }
                    _stateMachine.ChangeState(new AITankState_Move(pos, command._time, command._paramBool1, command._paramBool2));
                    break;
                }
            case ETankScriptCommand.END_MOVE:
                {
                    Vector3 pos;
                    if (!GetPointTrajectory((int)command._paramFloat1, (int)command._paramFloat2, out pos))
                    {
                        ChangeStateByScipt();
                        return;
                    }

                    _stateMachine.ChangeState(new AITankState_EndMove(pos, command._time, command._paramBool1));
                    break;
                }
            case ETankScriptCommand.ROTATION_TO_POINT:
                {
                    Vector3 pos;
                    if (!GetPointTrajectory((int)command._paramFloat1, (int)command._paramFloat2, out pos))
                    {
                        ChangeStateByScipt();
                        return;
                    }
                    _stateMachine.ChangeState(new AITankState_Rotation(pos, command._time, command._paramBool1, command._paramBool2));
                    break;
                }
            case ETankScriptCommand.ROTATION_TO_TARGET:
                {
                    Vector3 pos = Vector3.zero;
                    // paramStr1 holds the target name, which is either "Player" or the name of an
                    // AITankTarget in the scene. If nothing matches, the rotation is skipped.
                    bool result = GetTargetPoint(command._paramStr1, ref pos);
                    if (!result)
                    {
                        ChangeStateByScipt();
                        return;
                    }
                    _stateMachine.ChangeState(new AITankState_Rotation(pos, command._time, command._paramBool1, command._paramBool2));

                    break;
                }
            case ETankScriptCommand.GUN_FIRE:
                {
                    _stateMachine.ChangeState(new AITankState_GunFire(command._time, command._paramFloat1, command._paramStr1));
                    break;
                }
            case ETankScriptCommand.MACHINE_GUN_FIRE:
                {
                    _stateMachine.ChangeState(new AITankState_MachineGunFire(command._time, command._paramFloat1, command._paramStr1));
                    break;
                }
            case ETankScriptCommand.SPAWN_EFFECT:
                {
                    // Spawns the effect and moves straight on to the next command.
                    SpawnFakeEffect(command._gObject);
                    ChangeStateByScipt();
                    break;
                }
            case ETankScriptCommand.GO_TO_COMMAND:
                {
                    // Jumps to the first command whose id matches. If the id is not found, the
                    // script just goes on with the next command in order.
                    int commandIndex = _commandList.FindIndex(item => { return item._id == command._paramStr1; });
                    if (commandIndex != -1)
                    {
                        _currentCommandIndex = commandIndex;
                    }
                    ChangeStateByScipt();
                    return;
                }
            case ETankScriptCommand.GO_TO_COMMAND_POINT_LESS:
                {
                    // Jumps only when count_point is greater than the number of points in the
                    // first trajectory. For example, with 4 points, a count_point of 5 jumps and a
                    // count_point of 4 falls through.
                    if (_moveTrajectory == null || _moveTrajectory.Length < 1 || _moveTrajectory[0] == null ||
                      _moveTrajectory[0].Points == null || command._paramFloat1 <= _moveTrajectory[0].Points.Length)
                    {
                        ChangeStateByScipt();
                        return;
                    }

                    int commandIndex = _commandList.FindIndex(item => { return item._id == command._paramStr1; });
                    if (commandIndex != -1)
                    {
                        _currentCommandIndex = commandIndex;
                    }
                    ChangeStateByScipt();
                    return;
                }
            case ETankScriptCommand.GO_TO_COMMAND_RANDOM:
            {                    
                    // Chooses between two targets by weight. If both weights are 0 (or their sum
                    // is below 0), the command is skipped.
                    float weight = command._paramFloat1 + command._paramFloat2;
                    if (weight <= 0)
                    {
                        ChangeStateByScipt();
                        return;
                    }
                    // Example: weights 3 and 1 give a roll from 0 to 400, and a roll below 300
                    // picks the first target, which is about a 75% chance.
                    float randWeight = UnityEngine.Random.Range(0, weight * 100);
                    string commandID = string.Empty;

                    if (randWeight < (command._paramFloat1 * 100))
                    {
                        commandID = command._paramStr1;
                    }
                    else
                    {
                        commandID = command._paramStr2;
                    }

                    int commandIndex = _commandList.FindIndex(item => { return item._id == commandID; });
                    if (commandIndex != -1)
                    {
                        _currentCommandIndex = commandIndex;
                    }
                    ChangeStateByScipt();
                    return;
                }
        }
    }

    /// <summary>
    /// Fills point with the target's position and returns true. "Player" maps to the player's
    /// aiming location, and any other name is looked up among the scene's AITankTarget objects,
    /// with the first name match taken. If nothing matches, point is left unchanged and the method
    /// returns false.
    /// </summary>
    public bool GetTargetPoint(string target, ref Vector3 point)
    {
        if (target == "Player")
        {
            point = PlayerRoot.AimingTargetLocation;
            return true;
        }

        // Searches the whole scene on every call, not a cached list.
        AITankTarget[] targetList = (AITankTarget[])UnityEngine.Object.FindSceneObjectsOfType(typeof(AITankTarget));
        foreach(AITankTarget tankTarget in targetList)
        {
            if (tankTarget.name == target)
            {
                point = tankTarget.transform.position;
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Looks up one point of one trajectory. Any null array, null trajectory, null points or index
    /// out of range gives Vector3.zero and false.
    /// </summary>
    private bool GetPointTrajectory(int indexTrajectory, int indexPoint, out Vector3 point)
    {
        if (_moveTrajectory == null || indexTrajectory < 0 || indexTrajectory >= _moveTrajectory.Length)
        {
            point = Vector3.zero;
            return false;
        }

        if (_moveTrajectory[indexTrajectory] == null || 
            _moveTrajectory[indexTrajectory].Points == null || 
            indexPoint < 0 || indexPoint >= _moveTrajectory[indexTrajectory].Points.Length)
        {
            point = Vector3.zero;
            return false;
        }
        point = _moveTrajectory[indexTrajectory].Points[indexPoint];
        return true;
    }

    /// <summary>
    /// Turns the tank's hull in place about world up by at most yawSpeed degrees per second toward
    /// target. It returns true while the turn is still unfinished and false once this frame's step
    /// reaches the target direction. dirRot and lastAngle give the caller the chosen turn direction
    /// and the angle that was left.
    /// </summary>
    public bool RotateTankToTarget(Vector3 target, float yawSpeed, bool moveForward, bool fixTurretAngle, ref float dirRot, ref float lastAngle)
    {
        bool result = false;

        // Height is removed so only the horizontal direction counts.
        Vector3 pos = target - transform.position;
        pos.y = 0.0f;
        // The sign of this dot product tells whether the target is to the right (positive) or the
        // left (negative). A target exactly ahead or exactly behind gives about 0, so no turn
        // happens and false is returned.
        float sideAngle = Vector3.Dot(transform.right, pos.normalized);

        if (!Mathf.Approximately(sideAngle, 0.0f))
        {
            // When moving backward the tail is pointed at the target, so the turn direction is
            // flipped.
            dirRot = moveForward ? (sideAngle < 0.0f ? -1.0f : 1.0f) : (sideAngle < 0.0f ? 1.0f : -1.0f);
            // The angle is measured from the front when moving forward and from the back when
            // reversing.
            lastAngle = Mathf.Abs(Vector3.Angle(moveForward ? transform.forward : transform.forward * -1.0f, pos.normalized));
            float rotAngle = 0.0f;
            // Example: at 50°/s with deltaTime 0.02 the step is 1°. With 10° left the tank turns
            // 1° and returns true, and with 0.5° left it turns 0.5° and returns false.
            float angleSpeed = yawSpeed * Time.deltaTime;
            if (lastAngle > angleSpeed)
            {
                rotAngle = dirRot * angleSpeed;
                result = true;
            }
            else
            {
                rotAngle = dirRot * lastAngle;
                result = false;
            }

            // This overload of RotateAround takes radians, which is why the angle is converted
            // from degrees.
            transform.RotateAround(Vector3.up, rotAngle * Mathf.Deg2Rad);
            if (fixTurretAngle)
            {
                // Turns the turret back by the same angle, so it keeps pointing the same way in
                // the world while the hull turns.
                Model.AddTowerYawAngle(-rotAngle * Mathf.Deg2Rad);
            }
        }

        return result;
    }

    /// <summary>
    /// Copies the known attributes of one command node into the shared slots. Unknown attributes
    /// are ignored. The numbers are parsed in invariant culture, so "0.5" reads the same in every
    /// locale. A value that cannot be parsed throws an exception.
    /// </summary>
    private void ParsingCommandParams(XmlNode commandNode, ref TankCommandParams commandParams)
    {
        commandParams.Clear();
        foreach (XmlAttribute xmlAttr in commandNode.Attributes)
        {
            if (xmlAttr == null)
            {
                continue;
            }

            if (xmlAttr.Name == "id")
            {
                commandParams.id = xmlAttr.Value;
            }
            else
            if (xmlAttr.Name == "time")
            {
                commandParams.time = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else
            if (xmlAttr.Name == "index_trajectory")
            {
                // paramFloat1 is shared by index_trajectory, pt1_weight and count_point, and
                // paramString1 by target, command_id, pt1_command_id, effect and tut_type. If a
                // node has more than one of them, the last one in attribute order wins.
                commandParams.paramFloat1 = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else
            if (xmlAttr.Name == "index_point")
            {
                commandParams.paramFloat2 = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else
            if (xmlAttr.Name == "forward")
            {
                // bool.Parse accepts "true" or "false" in any letter case. Anything else throws an
                // exception.
                commandParams.paramBool1 = bool.Parse(xmlAttr.Value);
            }
            else
            if (xmlAttr.Name == "look_at_target")
            {
                commandParams.paramBool2 = bool.Parse(xmlAttr.Value);
            }
            else
            if (xmlAttr.Name == "target")
            {
                commandParams.paramString1 = xmlAttr.Value;
            }
            else
            if (xmlAttr.Name == "wait_time")
            {
                commandParams.paramFloat3 = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else
            if (xmlAttr.Name == "command_id")
            {
                commandParams.paramString1 = xmlAttr.Value;
            }
            else if (xmlAttr.Name == "pt1_command_id")
            {
                commandParams.paramString1 = xmlAttr.Value;
            }
            else if (xmlAttr.Name == "pt2_command_id")
            {
                commandParams.paramString2 = xmlAttr.Value;
            }
            else if (xmlAttr.Name == "pt1_weight")
            {
                commandParams.paramFloat1 = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else if (xmlAttr.Name == "pt2_weight")
            {
                commandParams.paramFloat2 = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else
            if (xmlAttr.Name == "effect")
            {
                commandParams.paramString1 = xmlAttr.Value;
            }else
            if (xmlAttr.Name == "pt1_if")
            {
                commandParams.paramString3 = xmlAttr.Value;
            }
            else
            if (xmlAttr.Name == "pt2_if")
            {
                commandParams.paramString4 = xmlAttr.Value;
            }
            else
            if (xmlAttr.Name == "count_point")
            {
                commandParams.paramFloat1 = float.Parse(xmlAttr.Value, CultureInfo.InvariantCulture);
            }
            else
                if (xmlAttr.Name == "tut_type")
            {
                commandParams.paramString1 = xmlAttr.Value;
            }
        }
    }

    /// <summary>
    /// Rebuilds _commandList from the XML at TankScriptPath, turning each recognised type attribute
    /// into one TankScriptCommand. Node types it does not recognise are skipped silently.
    /// </summary>
    public void LoadScriptAITank()
    {
        // The list is created in Awake, so a call made before Awake does nothing.
        if (_commandList == null)
        {
            return;
        }

        XmlDocument xmlDocument = Utils.LoadXMLConfig(TankScriptPath);
        if (xmlDocument == null)
        {
            return;
        }

        // Only command elements directly under a root element named commands are read.
        XmlNodeList xmlCommandList = xmlDocument.SelectNodes("commands/command");

        // Cleared before the loop, so loading again from Init replaces the commands instead of
        // adding to them.
        _commandList.Clear();

        foreach (XmlNode commandNode in xmlCommandList)
        {
            // Each node must have a type attribute, because Attributes["type"] would be null
            // without one.
            if (commandNode.Attributes["type"].Value == "Idle")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.IDLE, commandParams.id, commandParams.time);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "TankWarning")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.TANK_WARNING, commandParams.id, commandParams.time);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "IdleTutorial")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.IDLE_TUT, commandParams.id, commandParams.time, commandParams.paramString1);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "Teleport")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.TELEPORT, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat1, commandParams.paramFloat2,
                                                       commandParams.paramBool1, commandParams.paramBool2);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "StartMove")
            {
                TankCommandParams  commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.START_MOVE, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat1, commandParams.paramFloat2,
                                                       commandParams.paramBool1, commandParams.paramBool2);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "Move")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.MOVE, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat1, commandParams.paramFloat2,
                                                       commandParams.paramBool1, commandParams.paramBool2);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "EndMove")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.END_MOVE, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat1, commandParams.paramFloat2,
                                                       commandParams.paramBool1, commandParams.paramBool2);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "GunFire")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.GUN_FIRE, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat3, commandParams.paramString1);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "MachineGunFire")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.MACHINE_GUN_FIRE, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat3, commandParams.paramString1);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "RotationToPoint")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.ROTATION_TO_POINT, commandParams.id, commandParams.time,
                                                       commandParams.paramFloat1, commandParams.paramFloat2,
                                                       commandParams.paramBool1, commandParams.paramBool2);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "RotationToTarget")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.ROTATION_TO_TARGET, commandParams.id, commandParams.time,
                                                       commandParams.paramString1,
                                                       commandParams.paramBool1, commandParams.paramBool2);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "SpawnEffect")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                // The effect prefab is loaded once, when the script loads. SpawnFakeEffect later
                // ignores a null result.
                GameObject go = Utils.LoadAssetByPath(commandParams.paramString1) as GameObject;
                var newCommand = new TankScriptCommand(ETankScriptCommand.SPAWN_EFFECT, commandParams.id, go);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "GoToCommand")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.GO_TO_COMMAND, commandParams.id, commandParams.paramString1);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "GoToCommandPointLess")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                var newCommand = new TankScriptCommand(ETankScriptCommand.GO_TO_COMMAND_POINT_LESS, commandParams.id, commandParams.time,
                    commandParams.paramFloat1, commandParams.paramString1);
                _commandList.Add(newCommand);
            }
            else if (commandNode.Attributes["type"].Value == "GoToCommandRandom")
            {
                TankCommandParams commandParams = new TankCommandParams();
                ParsingCommandParams(commandNode, ref commandParams);

                // A branch marked have_fake_target gets weight 0 when the scene has no
                // AITankTarget at load time, so it cannot be chosen. If both branches drop to 0,
                // the command is skipped when it runs.
                if (commandParams.paramString3 == "have_fake_target")
                {
                    AITankTarget[] targetList = (AITankTarget[])UnityEngine.Object.FindSceneObjectsOfType(typeof(AITankTarget));
                    if ( targetList.Length <= 0)
                    {
                        commandParams.paramFloat1 = 0;
                    }
                }

                if (commandParams.paramString4 == "have_fake_target")
                {
                    AITankTarget[] targetList = (AITankTarget[])UnityEngine.Object.FindSceneObjectsOfType(typeof(AITankTarget));
                    if (targetList.Length <= 0)
                    {
                        commandParams.paramFloat2 = 0;
                    }
                }

                var newCommand = new TankScriptCommand(ETankScriptCommand.GO_TO_COMMAND_RANDOM, commandParams.id, commandParams.paramString1, commandParams.paramString2,
                    commandParams.paramFloat1, commandParams.paramFloat2);
                _commandList.Add(newCommand);
            }
        }
    }

    /// <summary>
    /// Spawns a decoy explosion near the tank. Only prefabs that carry an Explosion component are
    /// used.
    /// </summary>
    private void SpawnFakeEffect(GameObject gObject)
    {
        if (gObject == null)
        {
            return;
        }

        Explosion explPrefab = gObject.GetComponent<Explosion>();
        if (explPrefab == null)
        {
            return;
        }

        // The point is picked at a random yaw and a random distance of 4 to 6 units on a flat ring
        // around the tank.
        Vector3 explPos = transform.position + Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f), Vector3.up) * Vector3.forward * UnityEngine.Random.Range(4.0f, 6.0f);
  
        var expl = Instantiate(explPrefab, explPos, transform.rotation) as Explosion;
        // Fires the explosion with default launch parameters, so it goes off where it was placed.
        expl.Fire(new SerializableProjectileLaunchParameters());
    }

    #endregion
}
}
