/*
 * Coordinates the AI humans under this object. It hands out limited "tickets" for shooting,
 * advancing, charging, grenade throws and stationary guns, and exclusive claims on firepoints. The
 * limits come from a cycle of timed periods, loaded from a hivemind XML preset once the level root
 * is ready. Update steps through these periods and runs the charge and grenade cooldown timers.
 * Each Retrieve method checks the current period's limit and records the caller in a holder list
 * when it grants. The matching Release method removes the caller again, so every granted ticket or
 * firepoint must be released by the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Globalization;
using Syleren.AIHuman;

public class AIHumanHivemind : MonoBehaviour
{
    /// <summary>
    /// One timed phase of the hivemind cycle; ticket counts cap how many AI humans may hold each
    /// kind of ticket at once, and the intervals are seconds measured on the hivemind's timers.
    /// </summary>
    [Serializable]
    public class HivemindPeriod
    {
        public string Name = string.Empty;
        public float Duration = 8f;
        public int ShootingTickets = 2;
        public int AdvancementTickets = 1;
        public int ChargeTickets = 1;
        public float MinChargeInterval = 30f;
        public int GrenadeTickets = 1;
        public float MinGrenadeInterval = 0f; 
        /// <summary>
        /// Seconds that PlayerRoot.InactivityTimer must reach before any grenade is allowed in this
        /// period.
        /// </summary>
        public float GrenadeInactivityTimerRequired = 10f;
        public float DamageMultiplier = 1f;
        public int StationaryGunTickets = 1;
        public float MinSpeechDelay = 5f;
        public float MaxSpeechDelay = 15f;

        /// <summary>
        /// Reads each period attribute from the node; a missing attribute makes the indexer return
        /// null and the .Value access throw, which LoadPeriods catches. Floats parse with the
        /// invariant culture while ints use the current culture, and the speech delays are not
        /// read, so they keep their field defaults.
        /// </summary>
        public void LoadFromXmlNode(XmlNode node)
        {
            this.Name = node.Attributes["Name"].Value;
            this.Duration = float.Parse(node.Attributes["Duration"].Value, CultureInfo.InvariantCulture);
            this.ShootingTickets = int.Parse(node.Attributes["ShootingTickets"].Value);
            this.AdvancementTickets = int.Parse(node.Attributes["AdvancementTickets"].Value);
            this.ChargeTickets = int.Parse(node.Attributes["ChargeTickets"].Value);
            this.GrenadeTickets = int.Parse(node.Attributes["GrenadeTickets"].Value);
            this.MinChargeInterval = float.Parse(node.Attributes["MinChargeInterval"].Value, CultureInfo.InvariantCulture);
            this.MinGrenadeInterval = float.Parse(node.Attributes["MinGrenadeInterval"].Value, CultureInfo.InvariantCulture);
            this.GrenadeInactivityTimerRequired = float.Parse(node.Attributes["GrenadeInactivityTimerRequired"].Value, CultureInfo.InvariantCulture);
            this.DamageMultiplier = float.Parse(node.Attributes["DamageMultiplier"].Value, CultureInfo.InvariantCulture);
            this.StationaryGunTickets = int.Parse(node.Attributes["StationaryGunTickets"].Value);
        }
    }

    /// <summary>
    /// Pairs a firepoint with the AI currently holding it; Occupier is null while free, set by
    /// RetrieveAdvanceFirepoint and cleared by ReleaseFirepoint.
    /// </summary>
    private class FirepointData
    {
        public AIHumanFirePoint_Base Firepoint;
        public AIBehaviour Occupier;
    }
    
    private List<FirepointData> _firepointsData;
    private List<HivemindPeriod> _periods;
    private string _presetName;
    /// <summary>
    /// Index into _periods; Update wraps it modulo the period count, and a stage change resets it
    /// to 0.
    /// </summary>
    private int _currentPeriodIndex = 0;
    private float _currentPeriodTimer = 0f;
    /// <summary>
    /// Seconds since the last granted charge, compared against MinChargeInterval.
    /// </summary>
    private float _lastChargeTimer = 0f;

    /// <summary>
    /// Throws if _periods is null or empty, so callers must run only after LoadPeriods, which
    /// always leaves at least one period.
    /// </summary>
    private HivemindPeriod CurrentPeriod
    {
        get { return _periods[_currentPeriodIndex]; }
    }

    /// <summary>
    /// Falls back to 1 only if the stored period object itself is null.
    /// </summary>
    public float CurrentDamageMultiplier
    {
        get { return CurrentPeriod != null ? CurrentPeriod.DamageMultiplier : 1f; }
    }

    /// <summary>
    /// Behaviours holding an advance ticket; RetrieveAdvanceFirepoint adds one only when
    /// poorProtectionPriority stays true.
    /// </summary>
    private List<AIHumanBehaviour> _advanceTicketsHolders;
    /// <summary>
    /// Filled lazily on first use and never refreshed, so spawners added under this object
    /// afterwards are not seen.
    /// </summary>
    private AIHumanSpawner[] _cachedSpawners;

    public float SpeechDelay
    {
        // Uniform random delay between MinSpeechDelay and MaxSpeechDelay; with the defaults,
        // Random.value 0.5 gives 0.5 * (15 - 5) + 5 = 10 seconds.
        get { return CurrentPeriod != null ? (UnityEngine.Random.value * (CurrentPeriod.MaxSpeechDelay - CurrentPeriod.MinSpeechDelay) + CurrentPeriod.MinSpeechDelay) : UnityEngine.Random.value * 10f + 5f; }
    }

    /// <summary>
    /// Returns the preset and current period names, or a notice while periods are not yet loaded.
    /// </summary>
    public string DebugString()
    {
        if (_periods == null)
        {
            return "hivemind not initialized";
        }

        return string.Empty + this._presetName + " : " + CurrentPeriod.Name;
    }

    private void Start()
    {
        // LoadPeriods runs only when the level-root message arrives, so Update does nothing until
        // then.
        GameMessenger.Subscribe(GameMessenger.Messages.CurrentStageChanged, this);
        GameMessenger.Subscribe(GameMessenger.Messages.Init_LevelRootReady, this);

        // Firepoints are collected once here; firepoints created later under this object can never
        // be claimed.
        var fp_scripts = GetComponentsInChildren<AIHumanFirePoint_Base>();
        _firepointsData = new List<FirepointData>();
        foreach (var fp in fp_scripts)
        {
            var fp_data = new FirepointData();
            fp_data.Firepoint = fp;
            fp_data.Occupier = null;
            _firepointsData.Add(fp_data);
        }

        _advanceTicketsHolders = new List<AIHumanBehaviour>();
        _shootingTicketsHolders = new List<AIHumanBehaviour>();
        _chargeTicketHolders = new List<AIHumanBehaviour>();
        _grenadeTicketHolders = new List<AIHumanBehaviour>();
        _stationaryGunTicketHolders = new List<AIHumanBehaviour>();

        _currentPeriodIndex = 0;
        _currentPeriodTimer = 0f;
    }

    private void OnInit_LevelRootReady()
    {
        LoadPeriods();
    }
    /// <summary>
    /// Restarts the period cycle for the new stage but keeps the already loaded periods and preset.
    /// </summary>
    private void OnCurrentStageChanged()
    {
        _currentPeriodIndex = 0;
        _currentPeriodTimer = 0f;
    }

    /// <summary>
    /// Picks the preset named by the current stage's level description, falling back to stage 0
    /// when the stage index is past the list. Any exception discards partly loaded periods and
    /// leaves one default period, including one from a bad XML attribute. As a result _periods is
    /// never empty afterwards, and the preset name stays "unknown" if the failure happens before
    /// the lookup.
    /// </summary>
    private void LoadPeriods()
    {
        _periods = new List<HivemindPeriod>();

        string presetName = "unknown";
        int stageNumber = -1;
        try
        {
            var stageRoot = transform.root.GetComponent<StageRoot>();
            stageNumber = LevelRoot.GetStageIndex(stageRoot);

            var levelDesc = LevelRoot.LoadedLevelDescription;

            if (stageNumber < levelDesc.stages.Count)
            {
                var stageInfo = levelDesc.stages[stageNumber];
                presetName = stageInfo.Hivemind;
            }
            else
            {
                var stageInfo = levelDesc.stages[0];
                presetName = stageInfo.Hivemind;
            }

            var xmlDoc = Utils.LoadXMLConfig("Assets/Configs/XML/Hivemind.xml");
            var hivemindList = xmlDoc.SelectNodes("HivemindPresets/Hivemind");
            foreach (XmlNode presetNode in hivemindList)
            {
                // Periods are added for every preset node with a matching name, so duplicate names
                // concatenate. If no preset matches, a single default period is used.
                if (presetNode.Attributes["name"].Value == presetName)
                {
                    var hivemindPeriods = presetNode.SelectNodes("Period");
                    foreach (XmlNode periodNode in hivemindPeriods)
                    {
                        var newPeriod = new HivemindPeriod();
                        newPeriod.LoadFromXmlNode(periodNode);
                        _periods.Add(newPeriod);
                    }
                }
            }
        }
        catch
        {
            // Clearing first drops any periods already added from a preset before the failure.
            _periods.Clear();
            _periods.Add(new HivemindPeriod());
        }

        if (_periods.Count == 0)
        {
            _periods.Add(new HivemindPeriod());
        }

        _presetName = presetName;
    }

    private void Update()
    {
        if (_periods == null)
        {
            return;
        }

        // When the timer passes the period's duration the index moves on, wrapping to 0 after the
        // last; e.g. with three periods, index 2 becomes (2 + 1) % 3 = 0. Any overshoot past the
        // duration is dropped when the timer resets.
        _currentPeriodTimer += Time.deltaTime;
        if (_currentPeriodTimer > CurrentPeriod.Duration)
        {
            _currentPeriodIndex = (_currentPeriodIndex + 1) % _periods.Count;
            _currentPeriodTimer = 0f;
        }

        // These run independently of periods and count seconds since the last charge grant or
        // grenade cooldown restart.
        _lastChargeTimer += Time.deltaTime;
        _lastGrenadeTimer += Time.deltaTime;
    }

    /// <summary>
    /// Chooses an advance type and claims a free, reachable firepoint on the caller's side that
    /// fits it, preferring stationary-gun firepoints. The out type is set even when null is
    /// returned. A returned firepoint stays occupied until ReleaseFirepoint. If
    /// poorProtectionPriority survives the first check, the caller also holds an advance ticket to
    /// return with ReleaseAdvanceTicket.
    /// </summary>
    public AIHumanFirePoint_Base RetrieveAdvanceFirepoint(AIHumanBehaviour aiBeh, out EAdvanceType advanceType, bool poorProtectionPriority)
    {
        // Only AIs that currently have good protection are held to the advance-ticket limit; for
        // the rest the ticket is neither checked nor taken.
        if (!aiBeh.HasGoodProtection)
        {
            poorProtectionPriority = false;
        }

        if (poorProtectionPriority && _advanceTicketsHolders.Count >= CurrentPeriod.AdvancementTickets)
        {
            advanceType = SelectAdvancementType(aiBeh);
            return null;
        }

        advanceType = SelectAdvancementType(aiBeh);

        if (_firepointsData.Count == 0)
        {
            return null;
        }

        //remove busy FPs
        var availableFirepoints = _firepointsData.FindAll((FirepointData fdata) => fdata.Firepoint.Ally == aiBeh.Ally && fdata.Occupier == null);

        //remove FPs that are not available
        List<AIHumanFirepointPath> reachableFirepoints;
        // Reachability comes from the current firepoint, or from the spawner for an AI not yet on
        // one. With neither, reachableFirepoints is null and the reachability and stationary-gun
        // filters below are all skipped.
        if (aiBeh.CurrentFP == null)
        {
            if (aiBeh.ParentSpawner != null)
            {
                reachableFirepoints = aiBeh.ParentSpawner.ReachableFirepoints;
            }
            else
            {
                reachableFirepoints = null;
            }
        }
        else
        {
            reachableFirepoints = aiBeh.CurrentFP.ReachableFirepoints;
        }

        if (reachableFirepoints != null)
        {
            availableFirepoints.RemoveAll((FirepointData fdata) => reachableFirepoints.Find((path) => path.Firepoint == fdata.Firepoint) == null);
        }

        //remove SG FPs if stationary gun shooting is not allowed
        if (reachableFirepoints != null)
        {
            // Stationary-gun firepoints are dropped when this AI does not use stationary guns or
            // the period allows zero stationary-gun tickets.
            if (!aiBeh.Params.StationaryGunShooting.DoShootingWithStationaryGun || CurrentPeriod.StationaryGunTickets == 0)
            {
                availableFirepoints.RemoveAll((FirepointData fdata) => fdata.Firepoint as AIHumanFirePoint_StationaryGun != null);
            }
        }
        //remove SG FPs that have no stationary gun
        if (reachableFirepoints != null)
        {
            availableFirepoints.RemoveAll((FirepointData fdata) => fdata.Firepoint as AIHumanFirePoint_StationaryGun != null
                && (fdata.Firepoint as AIHumanFirePoint_StationaryGun).StationaryGunParent == null);
        }

        if (availableFirepoints.Count == 0)
        {
            return null;
        }

        // Keeps firepoints matching the advance type, comparing squared distances against squared
        // limits. Near and Cross also require the firepoint to be less than 5 units farther from
        // the player than the AI is now, and Retreat requires it to be farther from the player
        // than the AI. Near is the only distance-based type without a protection check.
        var firepointsWithMatchingCriterion = new List<FirepointData>();
        foreach (var firepoint in availableFirepoints)
        {
            var diff = firepoint.Firepoint.transform.position - aiBeh.transform.position;
            var dist2 = diff.sqrMagnitude;
            switch (advanceType)
            {
                case EAdvanceType.AdvanceAny:
                    firepointsWithMatchingCriterion.Add(firepoint);
                    break;
                case EAdvanceType.AdvanceAnyNonBroken:
                    if (firepoint.Firepoint.HasGoodProtection)
                    {
                        firepointsWithMatchingCriterion.Add(firepoint);
                    }
                    break;
                case EAdvanceType.AdvanceShort:
                    if (dist2 <= aiBeh.Params.SelectFirePointParameters.ShortMaxDistance * aiBeh.Params.SelectFirePointParameters.ShortMaxDistance && firepoint.Firepoint.HasGoodProtection)
                    {
                        firepointsWithMatchingCriterion.Add(firepoint);
                    }
                    break;
                case EAdvanceType.AdvanceNear:
                        if (dist2 > aiBeh.Params.SelectFirePointParameters.ShortMaxDistance * aiBeh.Params.SelectFirePointParameters.ShortMaxDistance
                        && dist2 <= aiBeh.Params.SelectFirePointParameters.NearMaxDistance * aiBeh.Params.SelectFirePointParameters.NearMaxDistance)
                    {
                        if (Vector3.Magnitude(firepoint.Firepoint.transform.position - PlayerRoot.Position) < Vector3.Magnitude(aiBeh.transform.position - PlayerRoot.Position) + 5f)
                        {
                            firepointsWithMatchingCriterion.Add(firepoint);
                        }
                    }
                    break;
                case EAdvanceType.AdvanceCross:
                    if (dist2 > aiBeh.Params.SelectFirePointParameters.CrossMinDistance * aiBeh.Params.SelectFirePointParameters.CrossMinDistance
                        && dist2 < aiBeh.Params.SelectFirePointParameters.CrossMaxDistance * aiBeh.Params.SelectFirePointParameters.CrossMaxDistance
                        && firepoint.Firepoint.HasGoodProtection)
                    {
                        if (Vector3.Magnitude(firepoint.Firepoint.transform.position - PlayerRoot.Position) < Vector3.Magnitude(aiBeh.transform.position - PlayerRoot.Position) + 5f)
                        {
                            firepointsWithMatchingCriterion.Add(firepoint);
                        }
                    }
                    break;
                case EAdvanceType.AdvanceRetreat:
                    if (Vector3.SqrMagnitude(firepoint.Firepoint.transform.position - PlayerRoot.Position) > Vector3.SqrMagnitude(aiBeh.transform.position - PlayerRoot.Position)
                        && firepoint.Firepoint.HasGoodProtection)
                    {
                        firepointsWithMatchingCriterion.Add(firepoint);
                    }
                    break;
            }
        }

        // Orders candidates nearest first; the float difference of squared distances is truncated
        // to int, so candidates within one squared unit of each other compare as equal.
        firepointsWithMatchingCriterion.Sort((x, y) =>
        {
            float diff = Vector3.SqrMagnitude(aiBeh.transform.position - x.Firepoint.transform.position) - Vector3.SqrMagnitude(aiBeh.transform.position - y.Firepoint.transform.position);
            return (int)diff;
        });

        if (firepointsWithMatchingCriterion.Count == 0)
        {
            return null;
        }

        // A stationary-gun firepoint wins when present, taking the nearest one. Otherwise a
        // non-ally with more than two candidates picks the nearest or second nearest at random,
        // since Range(0, 2) yields 0 or 1. Everyone else takes the nearest.
        var SGFPIndex = firepointsWithMatchingCriterion.FindIndex((fdata) => fdata.Firepoint as AIHumanFirePoint_StationaryGun != null);
        if (SGFPIndex < 0)
        {
            SGFPIndex = (firepointsWithMatchingCriterion.Count > 2 && !aiBeh.Ally) ? UnityEngine.Random.Range(0, 2) : 0;
        }

        var firepointData = firepointsWithMatchingCriterion[SGFPIndex];

        firepointData.Occupier = aiBeh;

        if (poorProtectionPriority)
        {
            _advanceTicketsHolders.Add(aiBeh);
        }

        return firepointData.Firepoint;
    }

    /// <summary>
    /// Order matters: no firepoint gives Any, poor protection gives AnyNonBroken, allies always get
    /// Any, and an enemy with too few living same-side humans retreats. Otherwise the type is drawn
    /// by weight; e.g. Short 0.5, Near 0.3, Cross 0.2 give a total of 1.0, and a roll of 0.6 passes
    /// 0.5 but not 0.8, selecting Near.
    /// </summary>
    private EAdvanceType SelectAdvancementType(AIHumanBehaviour aiBeh)
    {
        if (aiBeh.CurrentFP == null)
        {
            return EAdvanceType.AdvanceAny;
        }

        if (!aiBeh.HasGoodProtection)
        {
            return EAdvanceType.AdvanceAnyNonBroken;
        }

        if (aiBeh.Ally)
        {
            return EAdvanceType.AdvanceAny;
        }

        // Counts living humans on the caller's side and subtracts one before comparing with
        // RetreatIfLessFriendsThan.
        float ally = AllLivingHumans.FindAll((AIHumanBehaviour bh) => (bh.Ally == aiBeh.Ally)).Count - 1;
        if (ally < aiBeh.Params.SelectFirePointParameters.RetreatIfLessFriendsThan)
        {
            return EAdvanceType.AdvanceRetreat;
        }

        float totalDist = aiBeh.Params.SelectFirePointParameters.ShortProbability
            + aiBeh.Params.SelectFirePointParameters.NearProbability
            + aiBeh.Params.SelectFirePointParameters.CrossProbability;

        var roll = UnityEngine.Random.Range(0f, totalDist);
        if (roll < aiBeh.Params.SelectFirePointParameters.ShortProbability)
        {
            return EAdvanceType.AdvanceShort;
        }
        else if (roll < aiBeh.Params.SelectFirePointParameters.ShortProbability + aiBeh.Params.SelectFirePointParameters.NearProbability)
        {
            return EAdvanceType.AdvanceNear;
        }
        else
        {
            return EAdvanceType.AdvanceCross;
        }
    }

    /// <summary>
    /// Removes one entry; releasing an AI that holds no ticket does nothing.
    /// </summary>
    public void ReleaseAdvanceTicket(AIHumanBehaviour aiBeh)
    {
        _advanceTicketsHolders.Remove(aiBeh);
    }

    /// <summary>
    /// Null or unknown firepoints are ignored; the occupier is cleared whoever held it.
    /// </summary>
    public void ReleaseFirepoint(AIHumanFirePoint_Base fpToRelease)
    {
        if (fpToRelease == null)
        {
            return;
        }

        var fpData = _firepointsData.Find((fdata) => fdata.Firepoint == fpToRelease);
        if (fpData == null)
        {
            return;
        }

        fpData.Occupier = null;
    }

    /// <summary>
    /// Builds a new list on every access from the cached spawners' living enemies and the static
    /// ally list, keeping only AIHumanBehaviour entries. Callers may filter the result freely, but
    /// each access costs a full rebuild.
    /// </summary>
    public List<AIHumanBehaviour> AllLivingHumans
    {
        get
        {
            List<AIHumanBehaviour> humansAlive = new List<AIHumanBehaviour>();
            if (_cachedSpawners == null)
            {
                _cachedSpawners = GetComponentsInChildren<AIHumanSpawner>();
            }
            foreach (var spawner in _cachedSpawners)
            {
                var b = spawner.AliveEnemies;
                foreach (var bh in b)
                {
                    if (bh is AIHumanBehaviour)
                    {
                        humansAlive.Add(bh as AIHumanBehaviour);
                    }
                }
            }

            if (AIAllySpawnSystem.AlliesHuman != null)
            {
                foreach (var bh in AIAllySpawnSystem.AlliesHuman)
                {
                    if (bh is AIHumanBehaviour)
                    {
                        humansAlive.Add(bh as AIHumanBehaviour);
                    }
                }
            }
            return humansAlive;
        }
    }

    public Vector3[] RetrieveShootingPoints(AIHumanBehaviour aiBeh, bool withTicket)
    {
        return RetrieveShootingPoints(aiBeh, withTicket, false);
    }

    /// <summary>
    /// Returns a burst of aim positions for an AI standing on a regular firepoint. It returns null
    /// if the AI is not on one, the shooting ticket limit is reached, or an ally has no visible
    /// target. With withTicket, the caller holds a shooting ticket until ReleaseShootingTicket.
    /// </summary>
    public Vector3[] RetrieveShootingPoints(AIHumanBehaviour aiBeh, bool withTicket, bool forceShootPlayer)
    {
        var firepoint = aiBeh.CurrentFP as AIHumanFirePoint;
        if (firepoint == null)
        {
            return null;
        }

        if (withTicket && _shootingTicketsHolders.Count >= CurrentPeriod.ShootingTickets)
        {
            return null;
        }

        // Integer Range excludes its upper bound, so adding 1 makes MaxShotsPerSequence reachable.
        var count = UnityEngine.Random.Range(aiBeh.Params.ShootingParameters.FirepointLoopParams.MinShotsPerSequence, aiBeh.Params.ShootingParameters.FirepointLoopParams.MaxShotsPerSequence + 1);

        //сдвиг усреднения нормального закона распределения поинтов
        var avgShift = 0f; //move gun to center from 2/3 in new points

        var shootingPoints = new List<Vector3>();

        // Targets are opposing non-spies that are valid AI targets and stand on a firepoint listed
        // as shootable from the caller's firepoint; if the caller's firepoint has no such list,
        // nobody qualifies.
        var enemiesInRage = AllLivingHumans.FindAll((AIHumanBehaviour beh) => 
            beh.Ally != aiBeh.Ally 
            && !beh.IsSpy
            );

        //проверка, что они стоят на фп, который доступен. чтобы не стрелять сквозь стену
        enemiesInRage.RemoveAll((beh) =>
            !beh.StateMachine.IsValidAITarget 
            || aiBeh.CurrentFP.ShootingAvailableFirepoints == null
            || (aiBeh.CurrentFP.ShootingAvailableFirepoints != null && aiBeh.CurrentFP.ShootingAvailableFirepoints.Find((fpp) => fpp.Firepoint == beh.CurrentFP) == null));


        Vector3 aimingPoint;
        if (aiBeh.Ally)
        {
            if (enemiesInRage.Count == 0)
            {
                return null;
            }
            else
            {
                aimingPoint = enemiesInRage[UnityEngine.Random.Range(0, enemiesInRage.Count)].PointThatEnemyWillAim();
            }
        }
        else
        {
            // Enemy AIs aim at the player when forced, by probability, or when no AI target is
            // visible, and aiming at the player spreads shots by 0.5 units.
            if (forceShootPlayer || UnityEngine.Random.value < aiBeh.Params.ShootingParameters.FirepointLoopParams.ChoosePlayerAsTargetProbability || enemiesInRage.Count == 0)
            {
                avgShift = 0.5f;
                aimingPoint = PlayerRoot.AimingTargetLocation;
            }
            else
            {
                aimingPoint = enemiesInRage[UnityEngine.Random.Range(0, enemiesInRage.Count)].PointThatEnemyWillAim();
            }
        }

        // An ally with a single target, or any ally in the first mission, aims one unit lower with
        // the widest spread of 1.
        if (aiBeh.Ally)
        {
            if (enemiesInRage.Count == 1 || TutorialHelper.IsFirstMission)
            {
                aimingPoint = aimingPoint - 1f * Vector3.up;
                avgShift = 1f;
            }
        }

        if (aiBeh.IsBoss)
        {
            avgShift = 0.01f;  //practically at center
        }

        // The shot at index 2 * count / 3 lands exactly on the aiming point; e.g. count 5 puts it
        // at index 3. Every other shot is pushed avgShift units left or right of the horizontal
        // line to the target and up to avgShift units up or down. With avgShift 0, all shots land
        // on the aiming point.
        for (int i = 0; i < count; ++i)
        {
            if (i == 2 * count / 3)
            {
                shootingPoints.Add(aimingPoint);
            }
            else
            {
                var line = aiBeh.transform.position - aimingPoint;
                line.y = 0f;
                line.Normalize();

                var perpendicular = Vector3.Cross(line, Vector3.up);

                float sign = 1f;
                if (UnityEngine.Random.value > 0.5f)
                {
                    sign = -1f;
                }
                shootingPoints.Add(aimingPoint
                    + sign * avgShift * perpendicular
                    + 2f * avgShift * (0.5f - UnityEngine.Random.value) * Vector3.up);
            }
        }

        // The ticket is taken only after the points are built, so a null return never leaves the
        // caller holding one.
        if (withTicket)
        {
            _shootingTicketsHolders.Add(aiBeh);
        }

        var retval = shootingPoints.ToArray();
        return retval;
    }

    public void ReleaseShootingTicket(AIHumanBehaviour aiBeh)
    {
        _shootingTicketsHolders.Remove(aiBeh);
    }

    /// <summary>
    /// Holder lists for shooting and charge tickets, created in Start.
    /// </summary>
    List<AIHumanBehaviour> _shootingTicketsHolders;
    List<AIHumanBehaviour> _chargeTicketHolders;

    /// <summary>
    /// Holds only the transform to charge toward, which is always the player's rotation transform.
    /// </summary>
    public class ChargeInfo
    {
        public Transform target_transform;
    }

    /// <summary>
    /// Seconds since the grenade cooldown last restarted.
    /// </summary>
    float _lastGrenadeTimer;

    List<AIHumanBehaviour> _grenadeTicketHolders;

    /// <summary>
    /// Carries no data; a non-null instance only grants the throw.
    /// </summary>
    public class GrenadeThrowInfo
    {
    }

    /// <summary>
    /// Grants a charge toward the player unless the stage has a tank, the charge cooldown is
    /// running, any grenade ticket is held, or prePosition is set and the charge tickets are used
    /// up. A granted charge always restarts the cooldown. It takes a ticket only with prePosition,
    /// to be returned with ReleaseChargeTicket.
    /// </summary>
    public ChargeInfo RetrieveChargeDestination(AIHumanBehaviour aiBeh, bool prePosition)
    {
        if (LevelRoot.CurrentStage.ContainsTank)
        {
            return null;
        }

        if (_lastChargeTimer < CurrentPeriod.MinChargeInterval)
        {
            return null;
        }

        if (_grenadeTicketHolders.Count > 0)
        {
            return null;
        }

        if (prePosition && _chargeTicketHolders.Count >= CurrentPeriod.ChargeTickets)
        {
            return null;
        }

        // The destination sits DistanceToPlayer units from the player, on the AI's side of the
        // player.
        var toPlayerDir = Vector3.Normalize(aiBeh.transform.position - PlayerRoot.Position);
        var dest = PlayerRoot.Position + aiBeh.Params.ChargeParameters.DistanceToPlayer * toPlayerDir;

        //проверка, что есть прямой путь
        var path = new NavMeshPath();
        NavMesh.CalculatePath(aiBeh.transform.position, dest, 65535, path);
        // A path more than twice the straight distance counts as indirect; e.g. with the AI 10
        // units from the player, a path whose corners are longer than 20 units refuses the charge.
        if (path.status != NavMeshPathStatus.PathComplete 
            || Utils.CurveLength(path.corners) > 2f * Vector3.Distance(aiBeh.transform.position, PlayerRoot.Position))
        {
            return null;
        }

        //проверка отсутствия препядствий
        var cubePosition = dest + 1.5f * Vector3.up;
        // The box is cast 1.5 units from the raised destination toward the player; any hit means
        // cover lies between them.
        var rayDir = -toPlayerDir;

        if (Utils.CubeCast(cubePosition, cubePosition + 1.5f * rayDir, 0.2f, 0.2f, 65535, false))
        {
            //if there is a cover - do not charge in this way
            return null;
        }

        var retval = new ChargeInfo();
        retval.target_transform = PlayerRoot.RotationTransform;

        if (prePosition)
        {
            _chargeTicketHolders.Add(aiBeh);
        }
        _lastChargeTimer = 0f;

        return retval;
    }


    public void ReleaseChargeTicket(AIHumanBehaviour aiBeh)
    {
        _chargeTicketHolders.Remove(aiBeh);
    }

    /// <summary>
    /// Grants a grenade throw only when all of these hold: at least two vantage points, an idle
    /// player, a firepoint with a standing pose, an elapsed cooldown, and no charge tickets held.
    /// With prePosition, a free grenade ticket is also required. Grenade and charge tickets exclude
    /// each other, since each Retrieve refuses while the other's holders exist.
    /// </summary>
    public GrenadeThrowInfo RetrieveGrenadeThrowDestination(AIHumanBehaviour aiBeh, bool prePosition)
    {
        if (LevelRoot.CurrentStage == null
            || LevelRoot.CurrentStage.VantagePoints == null
            || LevelRoot.CurrentStage.VantagePoints.Length <= 1)
        {
            return null;
        }

        if (PlayerRoot.InactivityTimer < CurrentPeriod.GrenadeInactivityTimerRequired)
        {
            //allow grenades only then player is not active a bit (until writing drone)
            return null;
        }

        if (aiBeh.CurrentFP == null || !aiBeh.CurrentFP.ShootPosesSupported.Contains(AIHuman_ShootPoseType.PoseStanding))
        {
            //grenade fp is disabled, or spray spot don't support standing pose
            return null;
        }

        if (_lastGrenadeTimer < CurrentPeriod.MinGrenadeInterval)
        {
            return null;
        }

        if (_chargeTicketHolders.Count > 0)
        {
            return null;
        }

        if (prePosition && _grenadeTicketHolders.Count >= CurrentPeriod.GrenadeTickets)
        {
            return null;
        }

        var retval = new GrenadeThrowInfo();

        if (prePosition)
        {
            _grenadeTicketHolders.Add(aiBeh);
        }
        // The cooldown restarts only once the holders fill the ticket limit; with GrenadeTickets
        // 2, the first grant leaves the timer running and the second resets it.
        if (_grenadeTicketHolders.Count >= CurrentPeriod.GrenadeTickets)
        {
            _lastGrenadeTimer = 0f;
        }

        return retval;
    }

    public void ReleaseGrenadeTicket(AIHumanBehaviour aiBeh)
    {
        _grenadeTicketHolders.Remove(aiBeh);
    }

    /// <summary>
    /// Officer spawns granted so far; it is never reset, so it spans every stage handled by this
    /// hivemind.
    /// </summary>
    int _officersSpawnsCount;
    public class OfficerSpawnInfo
    {
        public AIHumanSpawner[] AvailableSpawners;
    }

    /// <summary>
    /// Lets an enemy trigger officer spawns up to SpawnRepeats times while few enemies are alive.
    /// It returns a copy of the spawner array, so callers cannot change the cache.
    /// </summary>
    public OfficerSpawnInfo RetrieveOfficersSpawnInfo(AIHumanBehaviour aiBeh)
    {
        if (aiBeh.Ally)
        {
            return null;
        }

        if (!aiBeh.Params.OfficerSpawning.DoSpawning)
        {
            return null;
        }

        // After the repeats run out, if at most one enemy is left, the period's charge cooldown is
        // marked elapsed and its charge ticket count is raised by one. The raise changes the
        // period object itself, so it lasts through later cycles of that period. Null is returned
        // either way.
        if (_officersSpawnsCount >= aiBeh.Params.OfficerSpawning.SpawnRepeats)
        {
            var enemiesNum = AllLivingHumans.FindAll((h) => (!h.Ally)).Count;
            if (enemiesNum > 1)
            {
                return null;
            }
            _lastChargeTimer = CurrentPeriod.MinChargeInterval;
            CurrentPeriod.ChargeTickets += 1;
            return null;
        }


        {
            // Counts living enemies other than the caller against the spawn threshold.
            var enemiesNum = AllLivingHumans.FindAll((h) => (!h.Ally)).Count - 1;
            if (enemiesNum > aiBeh.Params.OfficerSpawning.MaxEnemiesAliveToStartSpawn)
            {
                return null;
            }
        }

        if (_cachedSpawners == null)
        {
            _cachedSpawners = GetComponentsInChildren<AIHumanSpawner>();
        }

        var retval = new OfficerSpawnInfo();
        retval.AvailableSpawners = new AIHumanSpawner[_cachedSpawners.Length];
        _cachedSpawners.CopyTo(retval.AvailableSpawners, 0);
        _officersSpawnsCount += 1;

        return retval;
    }

    List<AIHumanBehaviour> _stationaryGunTicketHolders;
    /// <summary>
    /// Builds a burst of aim points for an enemy on a stationary-gun firepoint whose gun exists.
    /// With shoot, a stationary-gun ticket is taken before the points are made and must be returned
    /// with ReleaseStationaryGunTicket. Targeting follows RetrieveShootingPoints, but spies and
    /// target validity are not filtered out, and no ally or boss adjustments apply.
    /// </summary>
    public Vector3[] RetrieveStationaryGunOnFP(AIHumanBehaviour aiBeh, bool shoot)
    {
        var fp = aiBeh.CurrentFP as AIHumanFirePoint_StationaryGun;
        if (fp == null)
        {
            return null;
        }

        if (aiBeh.Ally)
        {
            return null;
        }

        if (null == fp.StationaryGunParent)
        {
            return null;
        }

        if (!aiBeh.Params.StationaryGunShooting.DoShootingWithStationaryGun)
        {
            return null;
        }

        if (shoot && _stationaryGunTicketHolders.Count >= CurrentPeriod.StationaryGunTickets)
        {
            return null;
        }

        if (shoot)
        {
            _stationaryGunTicketHolders.Add(aiBeh);
        }

        var count = UnityEngine.Random.Range(aiBeh.Params.ShootingParameters.FirepointLoopParams.MinShotsPerSequence, aiBeh.Params.ShootingParameters.FirepointLoopParams.MaxShotsPerSequence + 1);

        //сдвиг усреднения нормального закона распределения поинтов
        var avgShift = 0f; //move gun to center from 2/3 in new points

        var shootingPoints = new List<Vector3>();

        var enemiesInRage = AllLivingHumans.FindAll((AIHumanBehaviour beh) =>
            beh.Ally != aiBeh.Ally
            );

        //проверка, что они стоят на фп, который доступен. чтобы не стрелять сквозь стену
        enemiesInRage.RemoveAll((beh) => (aiBeh.CurrentFP.ShootingAvailableFirepoints == null || (aiBeh.CurrentFP.ShootingAvailableFirepoints != null && aiBeh.CurrentFP.ShootingAvailableFirepoints.Find((fpp) => fpp.Firepoint == beh.CurrentFP) == null)));

        Vector3 aimingPoint;
        if (UnityEngine.Random.value < aiBeh.Params.ShootingParameters.FirepointLoopParams.ChoosePlayerAsTargetProbability || enemiesInRage.Count == 0)
        {
            avgShift = 0.5f;
            aimingPoint = PlayerRoot.AimingTargetLocation;
        }
        else
        {
            aimingPoint = enemiesInRage[UnityEngine.Random.Range(0, enemiesInRage.Count)].PointThatEnemyWillAim();
        }

        for (int i = 0; i < count; ++i)
        {
            if (i == 2 * count / 3)
            {
                shootingPoints.Add(aimingPoint);
            }
            else
            {
                var line = aiBeh.transform.position - aimingPoint;
                line.y = 0f;
                line.Normalize();

                var perpendicular = Vector3.Cross(line, Vector3.up);

                float sign = 1f;
                if (UnityEngine.Random.value > 0.5f)
                {
                    sign = -1f;
                }
                shootingPoints.Add(aimingPoint
                    + sign * avgShift * perpendicular
                    + 2f * avgShift * (0.5f - UnityEngine.Random.value) * Vector3.up);
            }
        }

        var retval = shootingPoints.ToArray();
        return retval;
    }

    public void ReleaseStationaryGunTicket(AIHumanBehaviour aiBeh)
    {
        _stationaryGunTicketHolders.Remove(aiBeh);
    }
}
