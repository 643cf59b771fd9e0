/*
 * Runs the level-based air waves. Start settles the level id, taking it from the stage info when
 * present and destroying the object for "none", and LoadConfig reads that level's waves from XML
 * into Infos. Update counts down a random delay and calls Spawn when it runs out or when the alive
 * counter, kept by the AISpawned and AIDied handlers, is zero or below. Spawn places each plane of
 * the current wave in a formation, copies its group's stats and drop cargo onto it, then moves to
 * the linked or following wave.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

//===========================================================
// AI Air Plane Spawner

public class AIGroupAirPlaneSpawner : AISpawner
{
	#region IN EDITOR PARAMS

    /// <summary>
    /// Path handed to Utils.LoadXMLConfig in Start; the file must hold level elements under a
    /// levels root.
    /// </summary>
    public string ConfigName = "Assets/Configs/XML/ackack_descr.xml";
    /// <summary>
    /// Selects which level element LoadConfig reads; Start may replace it from the stage info, and
    /// the value "none" makes Start destroy the object.
    /// </summary>
    public string levelID = "level1";

    /// <summary>
    /// Seconds between waves: Spawn draws the next wait from this range and Update lowers it by
    /// Time.deltaTime.
    /// </summary>
    public float MinDelaySpawn = 20.0f;
    public float MaxDelaySpawn = 30.0f;

    /// <summary>
    /// Distance range along the yawed spawn direction, measured from the world origin, since Spawn
    /// does not add the spawner's own position.
    /// </summary>
    public float MinDistanceSpawn = 20.0f;
    public float MaxDistanceSpawn = 25.0f;

    /// <summary>
    /// Degrees about world up that turn the spawner's forward into the spawn direction; its sign
    /// also picks which way the planes face.
    /// </summary>
    public float YawSpawn = 30.0f;
    
    #endregion
    /// <summary>
    /// One entry per wave in file order; LoadConfig clears and refills it.
    /// </summary>
    public List<PlaneGroupsSpawnInfo> Infos;

    #region PROPERTIES

    private float _delaySpawn;
    /// <summary>
    /// Index of the next wave to spawn; a value equal to Infos.Count means every wave has been used
    /// and FinishedSpawn turns true.
    /// </summary>
    private int _currentIndexSpawn;
    private int _countAliveUnit;

    private int _waveCount;

	#endregion

	#region ENGINE FUNCTIONS

    //---------------------------------
    private void Awake()
    {
        // With the component off, Unity calls neither Start nor Update until it is enabled again,
        // so loading and spawning wait for that; the message subscriptions below are still made
        // now.
        enabled = false;
        GameMessenger.Subscribe(GameMessenger.Messages.AISpawned, this);
        GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);
    }

    //---------------------------------
    private void Start() 
    {
        // Only a root StageRoot can change the level: a null AckackDescrID keeps the inspector
        // levelID, and without a StageRoot the "none" check is skipped.
        StageRoot stage = transform.root.GetComponent<StageRoot>();
        if (stage != null)
        {
            //если есть информации о загрузке из файла - загружаем
            if (stage.Info.AckackDescrID != null)
                levelID = stage.Info.AckackDescrID;
            //если его нет, просто уничтожаем объект
            if (levelID == "none")
            {
                Destroy(gameObject);
                // Destroy takes effect at the end of the frame, so this return keeps the rest of
                // Start, including LoadConfig, from running.
                return;
            }
        }

        // Zero alive units and zero delay make the first Update after gameplay starts spawn the
        // first wave at once.
        _countAliveUnit = 0;

        _currentIndexSpawn = 0;
        _delaySpawn = 0.0f;
        _waveCount = 0;
        // Runs after the levelID override so the stage's level is the one read.
        LoadConfig(ConfigName);
    }
    
    //---------------------------------
    bool IsValidUnitID(string planeID)
    {
        // Exact, case-sensitive match against three ids; any other string, or null, gives false.
        if (planeID == "AirPlaneBomber") return true;
        if (planeID == "AirPlaneFighter") return true;
        if (planeID == "AirPlaneParatroop") return true;
        return false;
    }

    //---------------------------------
    private void Spawn()
    {
        // Once every wave is used the index equals Infos.Count, so each later call returns here
        // without resetting the delay or counting a wave.
        if (Infos == null || _currentIndexSpawn < 0 || _currentIndexSpawn >= Infos.Count)
            return;
        
        foreach (GroupSameAirPlanes group in Infos[_currentIndexSpawn].GroupInfos)
        {
            // The spawner's forward turned YawSpawn degrees about world up; with YawSpawn 30 the
            // group appears 30 degrees off forward.
            Vector3 Direction = Quaternion.AngleAxis(YawSpawn, Vector3.up) * transform.forward;

            Vector3 Position = Direction * UnityEngine.Random.Range(MinDistanceSpawn, MaxDistanceSpawn) +
                               Vector3.up * UnityEngine.Random.Range(group.MinHeightSpawn, group.MaxHeightSpawn);

            Quaternion Rotation = Quaternion.identity;

            // A negative YawSpawn turns the planes +90 degrees about world up, any other value
            // -90, so they face sideways to the spawner's forward.
            if (YawSpawn < 0.0f)
                Rotation = Quaternion.AngleAxis(90.0f, Vector3.up);
            else
                Rotation = Quaternion.AngleAxis(-90.0f, Vector3.up);

            // Both step vectors are forward turned about world up and scaled by PlaneInterval, so
            // both lie in the horizontal plane; with YawSpawn 30, Rotation is -90, so horizontal
            // points straight back and vertical is forward turned 60 degrees.
            Vector3 horizontal = Quaternion.AngleAxis(-90.0f, Vector3.up) * Rotation * transform.forward * group.PlaneInterval;
            Vector3 vertical = Quaternion.AngleAxis(150.0f, Vector3.up) * Rotation * transform.forward * group.PlaneInterval;

            int horizontalIndex = 0;
            int verticalIndex = 0;

            // With integer bounds Unity's Random.Range leaves out the maximum, so the +1 lets
            // CountMax itself come up: min 2, max 4 gives 2, 3 or 4 planes.
            int enemyCount = UnityEngine.Random.Range(group.CountMin, group.CountMax + 1);
            for (int i = 0; i < enemyCount; i++)
            {
                AISpawnRequest request = new AISpawnRequest();
                request.EnemyID = group.planeID;
                request.Initializer = group;
                AIBehaviour AIBase = AIFactory.Spawn(request);

                // When the factory returns null nothing below runs, the formation indices stay
                // put, and the next plane takes the same slot.
                if (AIBase != null)
                {
                    // Slot offset: horizontalIndex multiplies the vertical step vector and
                    // verticalIndex the horizontal one.
                    AIBase.transform.position = Position + horizontalIndex * vertical + verticalIndex * horizontal;
                    AIBase.transform.rotation = Rotation * transform.rotation;

                    // LineAngle and Line each advance one index; Wedge fills rows where row h
                    // holds h+1 planes, giving slots (h,v) = (0,0), (1,0), (1,1), (2,0), (2,1),
                    // (2,2), (3,0) and so on; any other shape keeps every plane in the lead slot.
                    switch (group.ShapeGroup)
                    {
                        case GroupShape.LineAngle:
                            horizontalIndex++;
                            break;

                        case GroupShape.Line:
                            verticalIndex++;
                            break;

                        case GroupShape.Wedge:
                            if (verticalIndex <= horizontalIndex)
                                verticalIndex++;

                            if (verticalIndex > horizontalIndex)
                            {
                                horizontalIndex++;
                                verticalIndex = 0;
                            }
                            break;
                    }

                    // Units that are not AIAirPlaneBase keep only the position and rotation set
                    // above.
                    AIAirPlaneBase airplane = AIBase as AIAirPlaneBase;
                    if (airplane != null)
                    {
                        airplane.MajorUnit = group.NeedCheckInStageCondition;

                        airplane.MaxHealth = group.Health;
                        airplane.MaxSpeed = group.Speed;

                        AIAirPlaneWeapon weapon = airplane.GetComponent<AIAirPlaneWeapon>();
                        if (weapon != null)
                        {
                            weapon.Damage = group.Damage;
                        }

                        // Drop cargo is appended to the plane's AIParatroopSpawner list, one entry
                        // per kind whose min or max is above zero.
                        AIParatroopSpawner spawner = airplane.GetComponent<AIParatroopSpawner>();
                        if (spawner != null)
                        {
                            if (group.MinParatroopersSpawn > 0 || group.MaxParatroopersSpawn > 0)
                            {
                                SpawnedBaseObj parWrapper = new SpawnedBaseObj();
                                
                                parWrapper.enemyID = "EnemyParatroop";
                                parWrapper.minSpawnCount = group.MinParatroopersSpawn;
                                parWrapper.maxSpawnCount = group.MaxParatroopersSpawn;
                                parWrapper.health = group.ParatroopHealth;

                                spawner.SpawnedObjs.Add(parWrapper);
                            }

                            if (group.MinBombsSpawn > 0 || group.MaxBombsSpawn > 0)
                            {
                                SpawnedBaseObj paraBombWrapper = new SpawnedBaseObj();

                                paraBombWrapper.enemyID = "EnemyParaBomb";
                                paraBombWrapper.minSpawnCount = group.MinBombsSpawn;
                                paraBombWrapper.maxSpawnCount = group.MaxBombsSpawn;
                                paraBombWrapper.health = group.BombHealth;

                                spawner.SpawnedObjs.Add(paraBombWrapper);
                            }

                            if (group.MinBonusSpawn > 0 || group.MaxBonusSpawn > 0)
                            {
                                // Bonus counts are split among the crates by weight; with no
                                // crates or a zero total weight no bonus entry is added.
                                float totalWeight = 0.0f;
                                foreach (BonusCrate weightCrate in group.CratesWithBonuses)
                                    totalWeight += weightCrate.Weight;

                                if (totalWeight > 0.0f)
                                {
                                    foreach (BonusCrate crate in group.CratesWithBonuses)
                                    {
                                        float part = crate.Weight / totalWeight;
                                        SpawnedBaseObj bonusWrapper = new SpawnedBaseObj();

                                        bonusWrapper.enemyID = "EnemyParaBomb";
                                        // Each share is cut down to a whole number, so the sum can
                                        // fall short of the group's range: MinBonusSpawn 3 and
                                        // MaxBonusSpawn 5 with two equal-weight crates give each
                                        // crate 1 to 2, so 2 to 4 in all.
                                        bonusWrapper.minSpawnCount = (int)(group.MinBonusSpawn * part);
                                        bonusWrapper.maxSpawnCount = (int)(group.MaxBonusSpawn * part);
                                        bonusWrapper.health = group.BonusHealth;
                                        bonusWrapper.bonus = crate;

                                        spawner.SpawnedObjs.Add(bonusWrapper);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //if I has "NextWaveIndex != -1" set next spawner index to next wave
        int need_index = -1;
        // A wave whose NextWaveIndex lies in 0..Count-1 jumps there, any other value moves on in
        // list order; with three waves and the last linked to index 0 the waves repeat and
        // FinishedSpawn never becomes true.
        if (_currentIndexSpawn >= 0 && _currentIndexSpawn < Infos.Count)
            need_index = Infos[_currentIndexSpawn].NextWaveIndex;

        if (need_index >= 0 && need_index < Infos.Count)
            _currentIndexSpawn = need_index;
        else
            _currentIndexSpawn++;

        _waveCount++;
        GameStatistic.SetValue("wave_count", _waveCount);
        GameMessenger.Send(GameMessenger.Messages.WaveCountChange, _waveCount);

        // The next wait is drawn only after a wave actually spawns.
        _delaySpawn = UnityEngine.Random.Range(MinDelaySpawn, MaxDelaySpawn);
    }

    //---------------------------------
    private void Update()
    {        
        // Nothing counts down before gameplay starts, so the first wave's zero delay is kept until
        // then.
        if (!GameplayRoot.IsGameplayStarted)
            return;

        _delaySpawn -= Time.deltaTime;

        // After the last wave the timer stays at or below zero, so Spawn is called every frame and
        // returns at its guard.
        if ((_delaySpawn <= 0.0f) || (_countAliveUnit <= 0))
            Spawn();

    }

    #endregion

    //-----------------------------------
    public bool FinishedSpawn()
    {
        // An empty Infos reports false, so a level with no waves never counts as finished.
        return (Infos.Count > 0) && (_currentIndexSpawn >= Infos.Count);
    }

    #region OBSERVER
    
    //---------------------------------
    void OnAISpawned(AIBehaviour spawned)
    {        
        // Neither handler checks which unit or spawner the message is about, so the count covers
        // whatever units these messages report.
        _countAliveUnit++;
    }

    //---------------------------------
    void OnAIDied(AIBehaviour destroyed)
    {
        _countAliveUnit--;
    }

    #endregion

    /// <summary>
    /// Returns leaving Infos untouched when the file does not load; otherwise Infos is rebuilt from
    /// the first level element whose id equals levelID, and stays empty when none matches.
    /// </summary>
    private void LoadConfig(string airPlaneCfg)
    {
        XmlDocument xmlDoc = Utils.LoadXMLConfig(airPlaneCfg);
        if (xmlDoc == null)
            return;

        Infos.Clear();
        XmlNodeList levels = xmlDoc.SelectNodes("levels/level");

        foreach (XmlNode level in levels)
        {

            // Every level element needs an id attribute: GetNamedItem returns null for a missing
            // one and reading Value from it throws.
            if (level.Attributes.GetNamedItem("id").Value != levelID)
                continue;

            XmlNodeList waves = level.SelectNodes("wave");
            foreach(XmlNode wave in waves)
            {
                PlaneGroupsSpawnInfo info = new PlaneGroupsSpawnInfo();

                XmlNodeList planes = wave.SelectNodes("plane");
                foreach (XmlNode planeNode in planes)
                {
                    GroupSameAirPlanes groupSameAirPlanes = new GroupSameAirPlanes();

                    XmlNode planeIdNode = planeNode.Attributes.GetNamedItem("id");
                    if (planeIdNode != null)
                        groupSameAirPlanes.planeID = planeIdNode.Value;

                    XmlNode healthNode = planeNode.Attributes.GetNamedItem("health");
                    if (healthNode != null)
                        groupSameAirPlanes.Health = float.Parse(healthNode.Value, CultureInfo.InvariantCulture);

                    XmlNode damageNode = planeNode.Attributes.GetNamedItem("damage");
                    if (damageNode != null)
                        groupSameAirPlanes.Damage = float.Parse(damageNode.Value, CultureInfo.InvariantCulture);

                    XmlNode speedNode = planeNode.Attributes.GetNamedItem("speed");
                    if (speedNode != null)
                        groupSameAirPlanes.Speed = float.Parse(speedNode.Value, CultureInfo.InvariantCulture);

                    XmlNode NeedTrage = planeNode.Attributes.GetNamedItem("need_check");
                    if(NeedTrage != null)
                        groupSameAirPlanes.NeedCheckInStageCondition = bool.Parse(NeedTrage.Value);


                    XmlNode minCountNode = planeNode.Attributes.GetNamedItem("min");
                    if (minCountNode != null)
                        groupSameAirPlanes.CountMin = int.Parse(minCountNode.Value);

                    XmlNode maxCountNode = planeNode.Attributes.GetNamedItem("max");
                    if (maxCountNode != null)
                        groupSameAirPlanes.CountMax = int.Parse(maxCountNode.Value);

                    XmlNode minHeigthNode = planeNode.Attributes.GetNamedItem("min_height");
                    if (minHeigthNode != null)
                        groupSameAirPlanes.MinHeightSpawn = int.Parse(minHeigthNode.Value);

                    XmlNode maxHeigthNode = planeNode.Attributes.GetNamedItem("max_height");
                    if (maxHeigthNode != null)
                        groupSameAirPlanes.MaxHeightSpawn = int.Parse(maxHeigthNode.Value);

                    XmlNode intervalNode = planeNode.Attributes.GetNamedItem("interval");
                    if (intervalNode != null)
                        groupSameAirPlanes.PlaneInterval = int.Parse(intervalNode.Value);

                    XmlNode parCountMin = planeNode.Attributes.GetNamedItem("paratroopers_min");
                    if (parCountMin != null)
                        groupSameAirPlanes.MinParatroopersSpawn = int.Parse(parCountMin.Value);

                    XmlNode parCountMax = planeNode.Attributes.GetNamedItem("paratroopers_max");
                    if (parCountMax != null)
                        groupSameAirPlanes.MaxParatroopersSpawn = int.Parse(parCountMax.Value);

                    XmlNode bombCountMin = planeNode.Attributes.GetNamedItem("bombs_min");
                    if (bombCountMin != null)
                        groupSameAirPlanes.MinBombsSpawn = int.Parse(bombCountMin.Value);

                    XmlNode bombCountMax = planeNode.Attributes.GetNamedItem("bombs_max");
                    if (bombCountMax != null)
                        groupSameAirPlanes.MaxBombsSpawn = int.Parse(bombCountMax.Value);

                    // A later para of the same type overwrites the counts and health, a trooper
                    // para also overwrites the paratroopers_min and paratroopers_max read above,
                    // and bonus crates collect across every bonus para.
                    XmlNodeList paraNodes = planeNode.SelectNodes("para");
                    foreach (XmlNode paraNode in paraNodes)
                    {
                        XmlNode paraTypeNode = paraNode.Attributes.GetNamedItem("type");
                        XmlNode paraMaxNode = paraNode.Attributes.GetNamedItem("max");
                        XmlNode paraMinNode = paraNode.Attributes.GetNamedItem("min");

                        // A para without a type, min or max attribute, or with another type, is
                        // skipped along with its children.
                        if (paraTypeNode != null && paraTypeNode.Value == "bonus" && paraMaxNode != null && paraMinNode != null)
                        {
                            groupSameAirPlanes.MinBonusSpawn = int.Parse(paraMinNode.Value);
                            groupSameAirPlanes.MaxBonusSpawn = int.Parse(paraMaxNode.Value);

                            XmlNode bonusHealthNode = paraNode.Attributes.GetNamedItem("health");
                            if (bonusHealthNode != null)
                                groupSameAirPlanes.BonusHealth = int.Parse(bonusHealthNode.Value);

                            XmlNodeList bonusNodes = paraNode.SelectNodes("bonus");
                            foreach (XmlNode bonusNode in bonusNodes)
                            {
                                BonusCrate crate = new BonusCrate();

                                XmlNode bonusTypeNode = bonusNode.Attributes.GetNamedItem("type");
                                if (bonusTypeNode != null)
                                {
                                    // An unknown type leaves crate.Type at its default value.
                                    switch (bonusTypeNode.Value)
                                    {
                                        case "bomb":
                                            crate.Type = BonusCrateType.BombCrate;
                                            break;

                                        case "time":
                                            crate.Type = BonusCrateType.TimeCrate;
                                            break;

                                        case "scoreMul":
                                            crate.Type = BonusCrateType.ScoreCrate;
                                            break;
                                    }
                                }

                                XmlNode weightNode = bonusNode.Attributes.GetNamedItem("weight");
                                if (weightNode != null)
                                    crate.Weight = float.Parse(weightNode.Value, CultureInfo.InvariantCulture);

                                XmlNode param1Node = bonusNode.Attributes.GetNamedItem("param1");
                                if (param1Node != null)
                                    crate.Param1 = float.Parse(param1Node.Value, CultureInfo.InvariantCulture);

                                XmlNode param2Node = bonusNode.Attributes.GetNamedItem("param2");
                                if (param2Node != null)
                                    crate.Param2 = float.Parse(param2Node.Value, CultureInfo.InvariantCulture);

                                groupSameAirPlanes.CratesWithBonuses.Add(crate);
                            }
                        }
                        else if (paraTypeNode != null && paraTypeNode.Value == "trooper" && paraMaxNode != null && paraMinNode != null)
                        {
                            groupSameAirPlanes.MinParatroopersSpawn = int.Parse(paraMinNode.Value);
                            groupSameAirPlanes.MaxParatroopersSpawn = int.Parse(paraMaxNode.Value);

                            XmlNode trooperHealthNode = paraNode.Attributes.GetNamedItem("health");
                            if (trooperHealthNode != null)
                                groupSameAirPlanes.ParatroopHealth = int.Parse(trooperHealthNode.Value);
                        }
                    }

                    info.GroupInfos.Add(groupSameAirPlanes);
                }

                XmlNode waveIndexNode = wave.Attributes.GetNamedItem("index");
                if (waveIndexNode != null)
                    info.WaveIndex = int.Parse(waveIndexNode.Value);

                XmlNode spawnCountNode = wave.Attributes.GetNamedItem("count_spawn");
                if (spawnCountNode != null)
                    info.SpawnCount = int.Parse(spawnCountNode.Value);

                XmlNode waveIdNode = wave.Attributes.GetNamedItem("id");
                if (waveIdNode != null)
                    info.WaveID = int.Parse(waveIdNode.Value);

                XmlNode nextWaveIdNode = wave.Attributes.GetNamedItem("next_wave_id");
                if (nextWaveIdNode != null)
                    info.NextWaveID = int.Parse(nextWaveIdNode.Value);

                Infos.Add(info);
            }

            // Turns each next_wave_id into a list index: waves with ids 10, 20, 30 where the third
            // has next_wave_id 20 give it NextWaveIndex 1; the last matching id wins, and with no
            // match NextWaveIndex keeps the value it was created with.
            foreach (PlaneGroupsSpawnInfo planeGroupSpawnInfo in Infos)
            {
                if (planeGroupSpawnInfo.NextWaveID != -1)
					for (int i =0; i < Infos.Count; i++)
					{
						if(Infos[i].WaveID == planeGroupSpawnInfo.NextWaveID)
							planeGroupSpawnInfo.NextWaveIndex = i;
					}
            }

            break;
		}
    }
}
