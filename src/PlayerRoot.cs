/*
 * Central player object: one MonoBehaviour whose static accessors let other code read the player's
 * position, health, armor and vantage point, and whose static DoDamage applies incoming hits.
 * Awake builds the hierarchy (settings root, animated model, armor, audio), subscribes to game
 * messages and starts the player at full health. Every health change goes through the private
 * Health setter, which clamps the value, manages the death reason and reports it to statistics.
 * Update handles medkit input, the low-health effect and the countdown of immortality after a
 * revive. Message handlers switch between the main and cutscene behaviours, bind weapons, and
 * react to revives, health transfers and stage changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Syleren.Player;
using Random = UnityEngine.Random;

public class PlayerRoot : MonoBehaviour
{
    private PlayerBehaviour_Parameters _behaviourParameters;
    private float _health;
    private HitDescriptor _deathReason;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Accessors that check it return defaults when no
    /// player exists. Those that read Instance directly need a live player.
    /// </summary>
    private static PlayerRoot _instance;

    private PlayerAnimatedModel _animatedModel;
    private BureauWeaponDamageForPlayerHelper _damageFromBureauWeapon;

    private AudioSourceWrapper _audioSource;

    private FlowTypes _flowType;

    private PlayerBehaviour_MainFlow _behaviour;
    private PlayerBehaviour_CutsceneFlow _cutsceneBehaviour;

    private bool _lowHealth;


    public GameObject AnimatedModel;
    public GameObject RagdollDeadBody;
    public float RagdollDeathTime = 5.0f;

    //only for Revive
    private float _remainPlayerImmortalTime;

    public ParticleSystem DustStepParticleSystem;
    public ParticleSystem WaterStepParticleSystem;


    // Armor
    private ArmorBehaviour _armorBehaviour;

    // Cheat components
    private GameObject _pumpkin;

    /// <summary>
    /// Nullable so UpdateLowHealth reads the tutorial flags once, on its first unpaused frame, and
    /// caches them afterwards.
    /// </summary>
    private bool? _isFirstMission;
    private bool? _isSecondMission;


    public static PlayerRoot Instance
    {
        get { return _instance; }
    }

    public static bool NeedFreezeEndlessMultiplier
    {
        get
        {
            if (_instance == null)
                return false;
            return _instance._behaviour.NeedFreezeEndlessMultiplier;
        }
    }


    private PlayerBehaviour_Parameters BehaviourParameters
    {
        get
        {
            if (_behaviourParameters == null)
                _behaviourParameters = GetComponent<PlayerBehaviour_Parameters>();
            return _behaviourParameters;
        }
    }

    public static Vector3 Position
    {
        get
        {
            if (_instance == null)
                return Vector3.zero;
            return _instance.gameObject.transform.position;
        }
    }

    public static Transform RotationTransform
    {
        get
        {
            if (_instance == null)
                return null;
            // Finds the child that Awake creates under this name. All of the player's original
            // children are moved under it.
            return _instance.transform.FindChild("PlayerSettingsRoot");
        }
    }

    public static VantagePoint CurrentVP
    {
        get
        {
            if (_instance != null && _instance._behaviour != null && _instance._behaviour.enabled)
            {
                return _instance._behaviour.CurrentVP;
            }
            else
            {
                return null;
            }
        }
    }

    public static Vector3 AimingTargetLocation
    {
        get { return (_instance != null) ? _instance._animatedModel.GetAimingTargetLocation() : Vector3.zero; }
    }

    public static float HealthPercentage
    {
        // Example: health 30 with MaxHealth 120 gives 0.25. With no player it reports full health.
        get { return (_instance != null) ? _instance._health / Singleton.PlayerData.MaxHealth : 1.0f; }
    }

    public static float ArmorPercentage
    {
        get { return (_instance != null) ? Singleton.PlayerData.CurrentArmor.Durability : 1.0f; }
    }

    /// <summary>
    /// In some scenirios we can't lose the game:
    /// <para> - First mission (tutorial)</para>
    /// <para> - Verrucano demonstration after completing second mission</para>
    /// </summary>
    private float Health
    {
        get { return _health; }
        set
        {
            // During the first two missions health cannot drop below MinHealthForTutorial. Damage,
            // Kill and the debug decrease all stop at that floor, so the player cannot die there.
            if (TutorialHelper.IsFirstMission || TutorialHelper.IsSecondMission)
            {
                if (value < Singleton.PlayerData.MinHealthForTutorial)
                    value = Singleton.PlayerData.MinHealthForTutorial;
            }

            _health = value;
            // Negative results are clamped to exactly 0. RecordDeath relies on that when it
            // compares against 0. Any positive health clears the stored death reason, so it is
            // only kept while the player is dead.
            if (_health <= 0.0f)
            {
                _health = 0.0f;
            }
            else
            {
                _deathReason = null;
            }
            // The statistic gets the truncated integer, so 12.9 is reported as 12.
            GameStatistic.SetValue("hp_player", (int)_health);
        }
    }

    /// <summary>
    /// Timer, fires when player is avoiding the fight state.
    /// </summary>
    public static float InactivityTimer
    {
        get { return _instance != null && _instance._behaviour != null ? _instance._behaviour.PlayerAvoidsFightTimer : 0f; }
    }

    /// <summary>
    /// When BWeapon hits, it calls _Instance.DoDamage
    /// </summary>
    /// <param name="hitDescriptor"></param>
    public static void DoDamage(HitDescriptor hitDescriptor)
    {
        // Checks run in this order: immortality first, then an obstacle hit that would reach or
        // pass current health is ignored. Obstacles can wound but never kill.
        if (Instance.PlayerImmortal)
            return;

        if (hitDescriptor.obstacle && hitDescriptor.damage >= _instance.Health)
            return;

        // Captured before any health change, so RecordDeath can tell the killing hit apart from
        // hits on a player who is already dead.
        bool wasAlive = IsAlive;

        if(Instance._damageFromBureauWeapon != null)
            Instance._damageFromBureauWeapon.DoDamage(hitDescriptor);

        // If armor is not installed or broken
        if (Instance._armorBehaviour == null || Instance._armorBehaviour.IsBroken)
        {
            // DamageReduction is a percentage. Example: damage 40 with reduction 25 gives 40 ×
            // 0.75 = 30. A reduction above 100 would make the product negative, so it is floored
            // at 0.
            float afterArmor = hitDescriptor.damage * (1 - Singleton.PlayerData.DamageReduction / 100f);
            Instance.Health -= afterArmor > 0 ? afterArmor : 0; // if damage reduction is huge, and damage is small, health can't become greater than it is... strange

            RecordDeath(hitDescriptor, wasAlive);
        }
        else
        {
            // If armor is installed
            float damageDelta = Instance._armorBehaviour.DoDamage(hitDescriptor);
            // A negative delta is the overflow the armor could not absorb; adding it lowers
            // health. As in the unarmored path, a lethal overflow records the death reason and
            // plays the kill sound.
            if (damageDelta < 0f)
            {
                Instance.Health += damageDelta; // if it's huge hit, and armor is broken, then we destroy it without damage on character, but gain the damage to player's health
                RecordDeath(hitDescriptor, wasAlive);
            }

            // Runs whether or not the hit overflowed. Once armor breaks, the helmet is unbound and
            // thrown off. Later hits keep taking the unarmored path until the armor is repaired or
            // replaced.
            if (Instance._armorBehaviour.IsBroken)
            {
                Instance._armorBehaviour.BindTo(null); // Unbind helmet
                Instance._armorBehaviour.DoHelmetFlyOff(Vector3.zero);
            }
        }                
    }

    /// <summary>
    /// A hit that leaves no health records the death reason; the hit that kills also plays the
    /// kill sound and stops the player's audio.
    /// </summary>
    static void RecordDeath(HitDescriptor hitDescriptor, bool wasAlive)
    {
        // Health is exactly 0 after the setter clamps it, so this matches only a lethal outcome.
        // The stored reason is later readable through DeathReason.
        if (Mathf.Approximately(_instance.Health, 0f))
        {
            Instance._deathReason = hitDescriptor;

            // Only the transition from alive to dead plays the enemy-kill sound and stops the
            // player's audio. Further hits on a corpse only overwrite the death reason.
            if (wasAlive)
            {
                // player die by enemy shoot!
                if (hitDescriptor.projectileOwner == WeaponOwner.EnemyHuman)
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_KILL_YOU, hitDescriptor.sourcePosition);
                }

                Instance._audioSource.Stop(0);
            }
        }
    }

    public static bool Exist
    {
        get { return _instance != null; }
    }

    public static bool IsAlive
    {
        get
        {
            return Instance.Health > 0.0f;
        }
    }

    public static HitDescriptor DeathReason
    {
        get { return Instance._deathReason; }
    }

    public static FlowTypes CurrentFlowType
    {
        get { return Instance._flowType; }
    }

    #region Player Immortality

    public bool PlayerImmortal { get; private set; }

    public void SetPlayerImmortal(bool playerImmortal)
    {
        PlayerImmortal = playerImmortal;
    }

    #endregion

    #region Unity Callbacks

    void Awake()
    {
        // Assigned first, so the static accessors work for anything the rest of Awake triggers.
        _instance = this;
        
        var playerParametersRoot = new GameObject();
        playerParametersRoot.name = "PlayerSettingsRoot";
        playerParametersRoot.transform.position = transform.position;
        playerParametersRoot.transform.rotation = transform.rotation;

        // Always takes child 0, because each re-parenting removes that child from this transform's
        // list. The loop ends once all original children have moved under the settings root.
        while (transform.GetChildCount() > 0)
        {
            transform.GetChild(0).transform.parent = playerParametersRoot.transform;
        }
        playerParametersRoot.transform.parent = transform;

        // The animated model is created before the armor is bound to its HelmetDummy and before
        // foot dust is enabled, because both need _animatedModel.
        GameObject animModel = Instantiate(AnimatedModel) as GameObject;
        animModel.transform.parent = transform;
        animModel.transform.localPosition = Vector3.zero;
        animModel.transform.localRotation = Quaternion.identity;

        // Add debug gizmo for shoot path
        animModel.transform.FindChild("motion").gameObject.AddComponent<GizmoSphere>();

        _animatedModel = animModel.AddComponent<PlayerAnimatedModel>();
        if (SylerenQualityRenderSettings.UseAdditionalParticleEffects)
            _animatedModel.EnableFootDust(DustStepParticleSystem, WaterStepParticleSystem);

        _behaviour = GetComponent<PlayerBehaviour_MainFlow>();
        // Both flow behaviours start disabled. OnFlowChanged enables the right one when the first
        // flow message arrives.
        _behaviour.enabled = false;
        _cutsceneBehaviour = GetComponent<PlayerBehaviour_CutsceneFlow>();
        _cutsceneBehaviour.enabled = false;

        // Walks from the hierarchy root, not just this object, and sets the player layer on every
        // descendant recursively.
        AssignPlayerLayer(transform.root);

        // Each subscribed message has a matching On-prefixed handler method in this class.
        GameMessenger.Subscribe(GameMessenger.Messages.FlowChanged, this);
        GameMessenger.Subscribe(GameMessenger.Messages.WeaponInstalled, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerRevive, this);
        GameMessenger.Subscribe(GameMessenger.Messages.SetTypeGamePlay, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartUsePowerup, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndUsePowerup, this);
        GameMessenger.Subscribe(GameMessenger.Messages.AIHealthTransfer, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerNeedChangeWeapon, this);
        GameMessenger.Subscribe(GameMessenger.Messages.CurrentStageChanged, this);

        // Goes through the Health setter, so the tutorial floor and the statistic update apply
        // from the start.
        Health = Singleton.PlayerData.MaxHealth;
        _lowHealth = false;

        _armorBehaviour = EquipmentFactory.InstallArmor(Singleton.PlayerData.CurrentArmor);
        _armorBehaviour.BindTo(_animatedModel.HelmetDummy);

        _instance._damageFromBureauWeapon = _instance.gameObject.AddComponent<BureauWeaponDamageForPlayerHelper>();

        _audioSource = new GameObject("PlayerAudioSource", typeof(AudioSourceWrapper)).GetComponent<AudioSourceWrapper>();
        _audioSource.Init(transform);
    }

    void OnDestroy()
    {
        StopAllCoroutines();

        _instance = null;
    }

    private void OnAIHealthTransfer (float healthTransfer)
    {
        // Two setter calls: add first, then clamp to MaxHealth. Example: 90 + 30 with max 100 ends
        // at 100.
        Instance.Health += healthTransfer;
        if (Instance.Health > Singleton.PlayerData.MaxHealth)
            Instance.Health = Singleton.PlayerData.MaxHealth;
    }

    private void OnPlayerStartUsePowerup (PowerupBase powerup)
    {
        if (powerup is PowerupAirStrike)
        {
            (powerup as PowerupAirStrike).Execute();
        }
    }

    private void OnPlayerEndUsePowerup (PowerupBase powerup)
    {
        if (powerup is PowerupAirStrike)
        {
        }
    }

    private void OnCurrentStageChanged()
    {
        // Only broken armor that is not the default set is destroyed on a stage change. With
        // _armorBehaviour null, DoDamage then takes the unarmored path.
        if (_armorBehaviour != null && _armorBehaviour.IsBroken && _armorBehaviour.IsDefaultArmor == false)
        {
            Destroy(_armorBehaviour.gameObject);
            _armorBehaviour = null;            
        }
    }

    void Update()
    {
        if (GameplayRoot.IsGameplayStarted)
        {
            UpdateInput();
            UpdateLowHealth();
            UpdateRevive();

            // Debug keys. P loads a pumpkin prefab onto the helmet dummy, only if none exists. O
            // removes it.
            if (Input.GetKeyDown(KeyCode.P) && _pumpkin == null)
            {
                _pumpkin = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/3D/Armors/pumpkin.prefab");
                _pumpkin.transform.parent = _animatedModel.HelmetDummy;
                _pumpkin.transform.localPosition = Vector3.zero;
                _pumpkin.transform.localRotation = Quaternion.identity;
            }

            if (Input.GetKeyDown(KeyCode.O) && _pumpkin != null)
            {
                Destroy(_pumpkin);
                _pumpkin = null;
            }
        }
    }

    private void UpdateRevive()
    {
        if (_remainPlayerImmortalTime > 0)
        {
            // When the timer reaches zero or below, immortality granted by OnPlayerRevive ends.
            // Immortality set through SetPlayerImmortal is not touched while the timer is 0.
            _remainPlayerImmortalTime -= Time.deltaTime;
            if (_remainPlayerImmortalTime <= 0)
                PlayerImmortal = false;
        }
    }

    private void UpdateLowHealth()
    {
        if (GameplayRoot.IsGamePaused)
            return;

        if (_isFirstMission == null)
            _isFirstMission = TutorialHelper.IsFirstMission;

        if (_isSecondMission == null)
            _isSecondMission = TutorialHelper.IsSecondMission;

        // The effect turns on only outside both tutorial missions and below MinHealthPercentage.
        // _lowHealth makes the effect and sound start once per dip rather than every frame.
        if (_isFirstMission == false && _isSecondMission == false && HealthPercentage < Singleton.PlayerData.MinHealthPercentage)
        {
            if (!_lowHealth)
            {
                CameraRoot.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.LowHealth);
                if (IsAlive)
                {
                    Singleton.SoundManager.PlaySound(_audioSource, SoundManager.SOUND_PLAYER_LOW_HEALTH, 1.0f);
                }

                _lowHealth = true; // only if enabled first time
            }
        }
        else if (_lowHealth == true)
        {
            CameraRoot.ClearLowHealthEffect();
            _lowHealth = false;
            _audioSource.Stop(1.0f);
        }
    }

    private void UpdateInput()
    {
        if (GameInput.GetButtonUp(GameInput.Buttons.Medkit))
        {
            if (!IsAlive)
                return;

            if (CanPlayerUseMedkit())
            {
                UseMedkit();
            }
            else
            {
                // With no medkits, the store popup opens with medkit items. TryUseMedkit runs when
                // it closes, so a medkit bought there is used right away.
                InMissionStore store = PopupManager.CreateInGameStorePopup(Singleton.MiscellaneousManager.FindMedkitShopItems());
                store.AddOnCloseDelegate(TryUseMedkit);
            }
        }
    }

    void TryUseMedkit()
    {
        if (CanPlayerUseMedkit())
        {
            UseMedkit();
        }
    }

    bool CanPlayerUseMedkit()
    {
        return Singleton.PlayerData.MedkitsAmount > 0;
    }

    public static bool ReadyToChanngeCover
    {
        get
        {
            if (_instance != null && _instance._behaviour != null)
            {
                return _instance._behaviour.ReadyToChanngeCover;
            }
            else
            {
                return false;
            }
        }
    }

    void UseMedkit()
    {
        // At full health the medkit is not consumed and nothing happens. Otherwise one medkit is
        // spent and health is capped at MaxHealth. Example: 70 + 50 with max 100 gives 100.
        bool isMaxHealth = Mathf.Approximately(Health, Singleton.PlayerData.MaxHealth);

        if (!isMaxHealth)
        {
            Singleton.PlayerData.MedkitsAmount--;

            GameAnalytics.ConsumableUsed("medkits", "medkits");
            GameAnalyticsKontagent.ConsumableUsed("medkits");

            var medkitHealth = Health + Singleton.PlayerData.HealthInMedkit;
            Health = medkitHealth < Singleton.PlayerData.MaxHealth ? medkitHealth : Singleton.PlayerData.MaxHealth;

            GameStatistic.AddValue("tut_use_medkit", 1);

            Singleton.SoundManager.PlaySound(SoundManager.SOUND_MEDKIT_USE);

            Singleton.AchievementsManager.MedkitUsed();
        }
    }

    public static void CameraReset()
    {
        Instance._behaviour.ResetCamera();
    }

    public static void SetStartCamera()
    {
        Instance._behaviour.SetStartCamera();
    }

    bool _alreadyInColorCorrectionVolume;
    public void ColorCorrectionTriggerEnter(ColorCorrectionTriggerInfo triggerInfo)
    {
        // Reacts only to the body collider. The flag keeps repeated enters from stacking color
        // corrections. Entry also needs this component to be enabled.
        if (triggerInfo.collider.transform == _animatedModel.GetBodyCollider()
            && !_alreadyInColorCorrectionVolume && this.enabled)
        {
            ColorCorrectionManager.EnterColorCorrectionTrigger(triggerInfo.trigger.SelectedColorCorrection, triggerInfo.trigger.fadeInTime);
            _alreadyInColorCorrectionVolume = true;
        }
    }

    public void ColorCorrectionTriggerLeave(ColorCorrectionTriggerInfo triggerInfo)
    {
        // Leaving is allowed even while disabled, so a correction that was entered can always be
        // undone.
        if (triggerInfo.collider.transform == _animatedModel.GetBodyCollider() &&
            _alreadyInColorCorrectionVolume)
        {
            ColorCorrectionManager.LeaveColorCorrectionTrigger(triggerInfo.trigger.SelectedColorCorrection, triggerInfo.trigger.fadeOutTime);
            _alreadyInColorCorrectionVolume = false;
        }
    }

    IEnumerator InvulnerabilityCoroutine()
    {
        List<Material> objectsThatShowInvulnerability = new List<Material>();

        // Collects each child renderer's material and switches its shader keyword from disabled to
        // enabled invulnerability.
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            if (rend.material != null)
            {
                objectsThatShowInvulnerability.Add(rend.material);
                List<string> materialKeywords = new List<string> (rend.material.shaderKeywords);
                materialKeywords.Add("INVULNERABILITY_ENABLED");
                materialKeywords.Remove("INVULNERABILITY_DISABLED");
                rend.material.shaderKeywords = materialKeywords.ToArray();
            }
        }        

        while (_remainPlayerImmortalTime > 0)
        {
            foreach (Material material in objectsThatShowInvulnerability)
            {
                // Effect strength is sqrt(remaining / total). Example: 1 second left of 4 gives
                // sqrt(0.25) = 0.5. It fades toward 0 as the countdown in UpdateRevive runs out.
                material.SetFloat("_InvulnerabilityEffectAmount", Mathf.Sqrt(_remainPlayerImmortalTime / Singleton.PlayerData.ImmortalTimeAfterRevive));
            }
            yield return new WaitForFixedUpdate();
        }

        // After the timer ends, the keywords are switched back. Materials destroyed in the
        // meantime are skipped by the null check.
        foreach (Material mat in objectsThatShowInvulnerability)
        {
            if (mat != null)
            {
                List<string> materialKeywords = new List<string>(mat.shaderKeywords);
                materialKeywords.Remove("INVULNERABILITY_ENABLED");
                materialKeywords.Add("INVULNERABILITY_DISABLED");
                mat.shaderKeywords = materialKeywords.ToArray();
            }
        }
        objectsThatShowInvulnerability = null;
    }

    void OnPlayerRevive()
    {
        Health = Singleton.PlayerData.MaxHealth;
        // Timer, flag and coroutine are set together. UpdateRevive clears the flag and the
        // coroutine ends on the same timer.
        _remainPlayerImmortalTime = Singleton.PlayerData.ImmortalTimeAfterRevive;
        PlayerImmortal = true;
        StartCoroutine(InvulnerabilityCoroutine());

        Singleton.AchievementsManager.ReviveUsed();
    }

    void OnFlowChanged(FlowTypes newFlow)
    {
        // Repeated messages for the current flow are ignored. A new flow is stored before the
        // switch, so ShootingWhileRunningFlow is recorded without changing which behaviour is
        // enabled.
        if (_flowType == newFlow)
            return;

        _flowType = newFlow;
        switch (newFlow)
        {
            case FlowTypes.ShootingFlow:
            case FlowTypes.RunningFlow:
                _behaviour.enabled = true;
                _cutsceneBehaviour.enabled = false;
                _animatedModel.enabled = true;
                break;

            case FlowTypes.CutsceneFlow:
                _cutsceneBehaviour.enabled = true;
                _behaviour.enabled = false;
                _animatedModel.enabled = false;
                break;
            case FlowTypes.ShootingWhileRunningFlow:
                break;
        }
    }

    void OnWeaponInstalled(PlayerWeaponBehaviour weaponBehaviour)
    {
        var stationaryWeaponBehaviour = weaponBehaviour as StationaryGun;
        // Stationary guns are not attached to the hand dummy. Other weapons are bound there and
        // copy their scope FOV into both the right and left scope camera bindings.
        if (stationaryWeaponBehaviour == null)
        {
            weaponBehaviour.BindTo(_animatedModel.WeaponDummy);
            BehaviourParameters.ScopeShootingCameraBinding.FOV.phoneFOV = weaponBehaviour.CommonSubWeaponData.PhoneFOVInScope;
            BehaviourParameters.ScopeShootingCameraBinding.FOV.tabletFOV = weaponBehaviour.CommonSubWeaponData.TabletFOVInScope;

            BehaviourParameters.ScopeShootingLeftCameraBinding.FOV.phoneFOV = weaponBehaviour.CommonSubWeaponData.PhoneFOVInScope;
            BehaviourParameters.ScopeShootingLeftCameraBinding.FOV.tabletFOV = weaponBehaviour.CommonSubWeaponData.TabletFOVInScope;
        }
    }

    private void AssignPlayerLayer(Transform transform)
    {
        transform.gameObject.layer = Const.PlayerLayer;

        for (int i = 0; i < transform.childCount; i++)
        {
            AssignPlayerLayer(transform.GetChild(i));
        }
    }

    #endregion

    #region Debug Cheat Methods
    public static void Kill()
    {
        // Subtracting twice the current health always makes the result negative, so the setter
        // clamps it to 0. Example: 40 − 80 = −40 becomes 0. The tutorial floor still applies.
        Instance.Health -= Instance.Health * 2;
    }

    public static void DebugIncreaseHealth()
    {
        Instance.Health += Singleton.PlayerData.MaxHealth / 10;
        if (Instance.Health > Singleton.PlayerData.MaxHealth)
            Instance.Health = Singleton.PlayerData.MaxHealth;
    }

    public static void DebugDecreaseHealth()
    {
        Instance.Health -= Singleton.PlayerData.MaxHealth / 10;
    }

    public static void DebugDecreaseArmor()
    {
        if (!Instance._armorBehaviour.IsBroken)
        {
            // Each call applies 20% of the armor's MaxHealth directly to the armor, bypassing
            // DoDamage. Example: 50 gives 10. Breaking the armor throws off the helmet, as in
            // DoDamage.
            float damageSize = Singleton.PlayerData.CurrentArmor.MaxHealth * 0.2f;
            HitDescriptor hDesc = new HitDescriptor();
            hDesc.damage = damageSize;
            Instance._armorBehaviour.DoDamage(hDesc);

            if (Instance._armorBehaviour.IsBroken)
            {
                Instance._armorBehaviour.BindTo(null); // Unbind helmet
                Instance._armorBehaviour.DoHelmetFlyOff(Vector3.zero);
            }
        }
    }

    #endregion

    void OnDrawGizmos()
    {
        float playerBboxHeight = 2;
        float playerBboxWidth = 0.7f;

        Gizmos.color = Color.green;
        Vector3 playerBBox = new Vector3(playerBboxWidth, playerBboxHeight, playerBboxWidth);
        // Draws the player's bounding box, 0.7 × 2 × 0.7, centered 1 unit above the pivot, as
        // three nested outlines.
        Gizmos.DrawWireCube(transform.position + playerBboxHeight / 2 * Vector3.up, playerBBox);
        Gizmos.DrawWireCube(transform.position + playerBboxHeight / 2 * Vector3.up, 0.98f * playerBBox);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position + playerBboxHeight / 2 * Vector3.up, 0.99f * playerBBox);
    }
    
    void OnSetTypeGamePlay()
    {
        if (!Exist || !GameplayRoot.Exists())
            return;

        // Adds the score component matching the game type, at most once per object.
        if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ARCADE)
        {
            var arcadeScore = Instance.gameObject.GetComponent<ArcadeScore>();
            if (arcadeScore == null)
                Instance.gameObject.AddComponent<ArcadeScore>();
        }
        else if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS)
        {
            var survivalScore = Instance.gameObject.GetComponent<SurvivalScore>();
            if(survivalScore == null)
                Instance.gameObject.AddComponent<SurvivalScore>();
        }
    }

    void OnPlayerNeedChangeWeapon()
    {
        Instance._behaviour.PlayerNeedChangeWeapon();
    }
}
