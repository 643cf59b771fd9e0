/*
 * Keeps the wave count for endless mode. Awake loads every wave of the endless XML into Infos, and
 * the SetTypeGamePlay and NeedSpawnNewWave handlers only raise a flag. Once gameplay has started,
 * Update consumes the flag by advancing to the next wave, following a resolved link or stepping
 * forward and then staying on the last wave, and counting it. After a HUD has been seen, it turns
 * the object to a random yaw around its starting rotation and broadcasts the count.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

//===========================================================
// AI Air Plane Spawner

public class AIGroupAirPlaneSpawnerSurvival : AISpawner
{
    #region IN EDITOR PARAMS

    public string ConfigName = "Assets/Configs/XML/endless_ackack.xml";

    public List<PlaneGroupsSpawnInfo> Infos;
    #endregion

    /// <summary>
    /// Captured in Awake so each random yaw in Update is applied to the starting rotation and turns
    /// never add up.
    /// </summary>
    private Quaternion _baseRotation;
    private int _waveCount = 0;

    /// <summary>
    /// -1 means no wave picked yet, so the first GetNextWave call lands on index 0.
    /// </summary>
    private int _spawnWaveIndex = -1;


    private AIGroupAirPlaneSpawner _spawn;
    /// <summary>
    /// Latched: once HUDRoot.Exist has been true it is not checked again.
    /// </summary>
    private bool _hudExist;
    /// <summary>
    /// Set when a wave is picked and cleared once the turn and WaveCountChange message go out, so
    /// both wait until a HUD exists.
    /// </summary>
    private bool _needSendMessagWave;
    private bool _needSpawnNewWave;

    #region ENGINE FUNCTIONS

    //---------------------------------
    private void Awake()
    {
        GameMessenger.Subscribe(GameMessenger.Messages.SetTypeGamePlay, this);
        GameMessenger.Subscribe(GameMessenger.Messages.NeedSpawnNewWave, this);
        _spawn = GetComponent<AIGroupAirPlaneSpawner>();
        _baseRotation = transform.rotation;
        LoadConfig(ConfigName);
    }

    //---------------------------------
    private void Start()
    {
        // Start runs after Awake's subscriptions, so a request that arrives between them is
        // cleared here.
        _needSpawnNewWave = false;
    }

    //---------------------------------
    private void Update()
    {
        if (!GameplayRoot.IsGameplayStarted)
            return;

        // A bool flag, so several requests before one Update yield a single wave, and requests
        // made before gameplay starts wait here.
        if (_needSpawnNewWave)
        {
            _needSpawnNewWave = false;
            SetSpawnProperty();
        }

        if (!_hudExist)
            _hudExist = HUDRoot.Exist;

        if (_hudExist && _needSendMessagWave)
        {
            _needSendMessagWave = false;

            // Yaw is drawn between -45 and 45 degrees about world up, relative to the rotation
            // saved in Awake.
            float randomYaw = UnityEngine.Random.Range(-45.0f, 45.0f);
            Quaternion randomQ = Quaternion.AngleAxis(randomYaw, Vector3.up);
            transform.rotation = _baseRotation * randomQ;

            GameMessenger.Send(GameMessenger.Messages.WaveCountChange, _waveCount);
        }

    }

    #endregion

    private PlaneGroupsSpawnInfo GetNextWave()
    {
        if (Infos.Count == 0)
            return null;

        int need_index = -1;

        // Follows a valid NextWaveIndex, else steps forward and clamps to the last wave; with
        // three unlinked waves the calls return indices 0, 1, 2, 2, 2.
        if (_spawnWaveIndex >= 0 && _spawnWaveIndex < Infos.Count)
            need_index = Infos[_spawnWaveIndex].NextWaveIndex;

        if (need_index >= 0 && need_index < Infos.Count)
            _spawnWaveIndex = need_index;
        else
        {
            _spawnWaveIndex++;
            _spawnWaveIndex = Mathf.Clamp(_spawnWaveIndex, 0, Infos.Count - 1);
        }
            

        return Infos[_spawnWaveIndex];
    }

    private void SetSpawnProperty()
    {
        // Only whether a wave exists matters here: with an empty Infos neither the count nor the
        // message flag changes.
        PlaneGroupsSpawnInfo info = GetNextWave();
        if (info == null)
            return;

        _waveCount++;
        _needSendMessagWave = true;
    }

    #region OBSERVER

    void OnNeedSpawnNewWave()
    {
        _needSpawnNewWave = true;
    }

    void OnSetTypeGamePlay()
    {
        // The default EGamePlayType value is ignored; any other type asks for a wave.
        if (GameplayRoot.GameplayType == default(EGamePlayType))
            return;

        _needSpawnNewWave = true;
    }

    #endregion

    #region XML LOADER

    private void LoadConfig(string airPlaneCfg)
    {
        XmlDocument xmlDoc = Utils.LoadXMLConfig(airPlaneCfg);
        if (xmlDoc == null)
            return;

        // Every wave under the endless root is read, with no level filter; the loop variable holds
        // a wave element.
        XmlNodeList levels = xmlDoc.SelectNodes("endless/wave");

        Infos.Clear();

        foreach (XmlNode level in levels)
        {
            PlaneGroupsSpawnInfo info = new PlaneGroupsSpawnInfo();

            XmlNodeList planes = level.SelectNodes("plane");
            foreach (XmlNode planeNode in planes)
            {
                GroupSameAirPlanes groupSameAirPlanes = new GroupSameAirPlanes();

                XmlNode planeIdNode = planeNode.Attributes.GetNamedItem("id");
                if (planeIdNode != null)
                    groupSameAirPlanes.planeID = planeIdNode.Value;

                XmlNode healthNode = planeNode.Attributes.GetNamedItem("health");
                // float.Parse here uses the current culture, so the decimal separator the file
                // needs depends on the system settings.
                if (healthNode != null)
                    groupSameAirPlanes.Health = float.Parse(healthNode.Value);

                XmlNode damageNode = planeNode.Attributes.GetNamedItem("damage");
                if (damageNode != null)
                    groupSameAirPlanes.Damage = float.Parse(damageNode.Value);

                XmlNode speedNode = planeNode.Attributes.GetNamedItem("speed");
                if (speedNode != null)
                    groupSameAirPlanes.Speed = float.Parse(speedNode.Value);

                XmlNode NeedTrage = planeNode.Attributes.GetNamedItem("need_check");
                if (NeedTrage != null)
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

                // Only plane attributes are read; para children are not parsed here, so no bonus
                // crates or para-element counts come from this file.
                info.GroupInfos.Add(groupSameAirPlanes);
            }

            XmlNode waveIndexNode = level.Attributes.GetNamedItem("index");
            if (waveIndexNode != null)
                info.WaveIndex = int.Parse(waveIndexNode.Value);

            XmlNode spawnCountNode = level.Attributes.GetNamedItem("count_spawn");
            if (spawnCountNode != null)
                info.SpawnCount = int.Parse(spawnCountNode.Value);

            XmlNode waveIdNode = level.Attributes.GetNamedItem("id");
            if (waveIdNode != null)
                info.WaveID = int.Parse(waveIdNode.Value);

            XmlNode nextWaveIdNode = level.Attributes.GetNamedItem("next_wave_id");
            if (nextWaveIdNode != null)
                info.NextWaveID = int.Parse(nextWaveIdNode.Value);

            Infos.Add(info);
        }

        // Resolves next_wave_id to a list index as the level spawner does: the last wave whose id
        // matches wins, and unmatched links leave NextWaveIndex as created.
        foreach (PlaneGroupsSpawnInfo planeGroupSpawnInfo in Infos)
        {
            if (planeGroupSpawnInfo.NextWaveID != -1)
                for (int i = 0; i < Infos.Count; i++)
                {
                    if (Infos[i].WaveID == planeGroupSpawnInfo.NextWaveID)
                        planeGroupSpawnInfo.NextWaveIndex = i;
                }
        }

    }
    #endregion
}
