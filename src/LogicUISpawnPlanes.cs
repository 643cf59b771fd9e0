/*
 * Serializable data for plane spawn waves: each PlaneGroupsSpawnInfo lists groups of identical
 * airplanes, and each group carries min and max ranges for plane count, spawn height and dropped
 * paratroopers, bombs and bonus crates, along with health, speed, damage, formation shape and
 * spacing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
// Описание спавна партии самолётов
public class PlaneGroupsSpawnInfo 
{
    // Индекс внутри массива партий спавна групп самолётов
    public int WaveIndex;
    
    public List<GroupSameAirPlanes> GroupInfos = new List<GroupSameAirPlanes>();

    public int SpawnCount = 1;

    /// <summary>
    /// -1 is the unset default here and in the two next-wave fields below.
    /// </summary>
    public int WaveID = -1;
    
    public int NextWaveID = -1;
    
    public int NextWaveIndex = -1;
}

[System.Serializable]
// Класс для спавна группы однотипных самолётов внутри партии
public class GroupSameAirPlanes:AirPlaneInitializer
{
    public string planeID;

    public int MinParatroopersSpawn;
    public int MaxParatroopersSpawn;
    public int MinBombsSpawn;
    public int MaxBombsSpawn;
    public int MinBonusSpawn;
    public int MaxBonusSpawn;
    public float Damage;
    public GroupShape ShapeGroup = GroupShape.Wedge;
    public float PlaneInterval = 30;
    public int CountMin = 1;
    public int CountMax = 2;
    public bool NeedCheckInStageCondition = true;
    public float MinHeightSpawn = 40f;
    public float MaxHeightSpawn = 50f; 
    public float ParatroopHealth = 1; 
    public float BombHealth = 1; 
    public float BonusHealth = 1; 
    public List<BonusCrate> CratesWithBonuses = new List<BonusCrate>();

    public float Health = 1000;
    public float Speed = 10;

    /// <summary>
    /// Returns NeedCheckInStageCondition unchanged.
    /// </summary>
    public bool NeedCheckCondition()
    {
        return NeedCheckInStageCondition;
    }
}
