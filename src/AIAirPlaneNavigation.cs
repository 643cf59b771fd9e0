/*
 * Keeps one scene-wide navigation point at a target, queried by airplanes through static methods.
 * Awake publishes the instance and creates the lists, Start builds a fan of attack waypoints with
 * a pool of their free indices, and OnDestroy clears the instance so that most static calls then
 * return null, false or a zero vector. A plane takes a waypoint with LockWayPoint and returns it,
 * together with its speed entry, through LeaveBattle. Update gives each registered SpeedNavigation
 * a queue delay and a squared speed multiplier.
 */
using UnityEngine;
using System.Collections.Generic;

// Класс описывающий путевую точку атаки
// Каждая путевая точка распалагается на противоположной стороне от цели под определённым углом
public class AttackWay
{
    // Индекс в массиве путевых точек
    public int index;
    
    // Точка пути в мировых координатах
    public Vector3 wayPoint;
};

/// <summary>
/// Per-plane record: transform is measured against the target, while Update writes speedDelay and
/// speedBonus.
/// </summary>
public class SpeedNavigation 
{
    public Transform transform;
    public int speedDelay;
    public float speedBonus;
};

// Класс навигации самолётов к точке сброса разных типов
// Содержит массив путевых точек для атаки с противоположной цели стороны под разными углами
// Перед атакой забирает свободную путевую точку
public class AIAirPlaneNavigation : MonoBehaviour 
{
    public float DistanceFromTarget = 200f;
    public float DistancePostTarget = 50f;
    public float DistanceBeforeTarget = 50f;
    public float HeightFromTarget = 40f;
    public float HeightPostTarget = 70f;
    
    private static AIAirPlaneNavigation _instance = null;
	
    public float HeightTarget = 10f;
    public float BeforeHeightTarget;

    private List<AttackWay> _attackWays;
    private List<int> _freeWays;
    private int _countAirPlanes;
    
    public float AttackWayCount = 4f;
    public float MaxAttackAnlge = 30f;
    public float IntervalAttack = 20f;
    public int BaseBonusSpeed = 20;
    
    private List<SpeedNavigation> _speedNavigation;
       
    void Awake() 
    {
        _instance = this;
        _attackWays = new List<AttackWay>();
        _freeWays = new List<int>();
        _speedNavigation = new List<SpeedNavigation>();
    }

    void OnDestroy() 
    {
        _instance = null;
    }
    
    void Start () 
    {
        if( _instance == null )
            return ;
        
        _countAirPlanes = 0;
        // Converts degrees to radians; the fan runs from -MaxAttackAnlge to +MaxAttackAnlge in
        // AttackWayCount equal sectors.
        float radAttackAnlge = 0.017453292f * _instance.MaxAttackAnlge;
        float sectorRadius = 2f * radAttackAnlge / _instance.AttackWayCount;
        
        // The extra point covers both edges: with the defaults 4 and 30 degrees, i runs 0 to 4,
        // giving headings of -30, -15, 0, 15 and 30 degrees from the target's forward axis, each
        // DistanceFromTarget away and HeightFromTarget up.
        for(int i = 0; i < AttackWayCount + 1f; i++)
        {
            AttackWay aw = new AttackWay();
            Vector3 wayDir = Quaternion.AngleAxis(57.29578f * (-radAttackAnlge + i * sectorRadius), Vector3.up) * transform.forward;
            aw.wayPoint = transform.position + wayDir * DistanceFromTarget + Vector3.up * HeightFromTarget;
            aw.index = i;
            _attackWays.Add( aw );
            _freeWays.Add( i );
        }
    }
    
    /// <summary>
    /// Takes a random free index out of the pool, so the same waypoint is not handed out again
    /// until unlocked; returns null once the pool is empty.
    /// </summary>
    public static AttackWay LockWayPoint()
    {
        if( _instance == null )
            return null;
        
        if( _instance._freeWays == null || _instance._attackWays == null || _instance._freeWays.Count <= 0 )
            return null;
        
        int rndKey = UnityEngine.Random.Range(0, _instance._freeWays.Count);
        int nWayKey = _instance._freeWays[rndKey];
        _instance._freeWays.RemoveAt( rndKey );
        
        return _instance._attackWays[nWayKey];
    }
    
    public static void UnLockWayPoint(AttackWay way)
    {
        if( _instance == null )
            return ;

        if(_instance._attackWays == null || _instance._freeWays == null)
            return ;

        if( way == null || way.index < 0 || way.index >= _instance._attackWays.Count)
            return ;

        // The index is added only if it is not already free, so unlocking twice does not duplicate
        // it.
        int nInd = _instance._freeWays.FindIndex(item => item == way.index);
        if( nInd == -1 )
            _instance._freeWays.Add(way.index);
    }
    
    public static bool CanBeInBattle()
    {
        if( _instance == null )
            return false;

        if(_instance._attackWays == null)
            return false;

        // Allows as many planes as there are waypoints, five with the defaults.
        return _instance._countAirPlanes < _instance._attackWays.Count; 
    }
    
    public static void GoInBattle()
    {
        _instance._countAirPlanes++;
    }
    
    /// <summary>
    /// Reverses a plane's entry: drops its speed entry, frees its waypoint and lowers the battle
    /// count.
    /// </summary>
    public static void LeaveBattle(AttackWay way, SpeedNavigation _speedNavigation)
    {
        if( _instance == null )
            return;
        
        RemoveNavigation(_speedNavigation);
        UnLockWayPoint(way);
        
        _instance._countAirPlanes--;
    }
    
    public static Vector3 GetTargetPosition()
    {
        if( _instance == null )
            return new Vector3(0f, 0f, 0f);
    
        return _instance.transform.position;
    }
    
    public static Vector3 GetTargetPosition(Vector3 planePos)
    {
        if( _instance == null )
            return new Vector3(0f, 0f, 0f);
        
        // Squared lengths avoid a square root: with DistanceBeforeTarget 50, a plane 60 units away
        // gives 3600 >= 2500 and gets BeforeHeightTarget; at 40 units it gets HeightTarget.
        if((planePos - _instance.transform.position).sqrMagnitude >= 
           _instance.DistanceBeforeTarget * _instance.DistanceBeforeTarget)
            return _instance.transform.position + Vector3.up * _instance.BeforeHeightTarget;
        
        return _instance.transform.position + Vector3.up * _instance.HeightTarget;
    }
    
    public static Vector3 GetTargetForward()
    {
        if( _instance == null )
            return new Vector3(0f, 0f, 0f);
        
        return _instance.transform.forward;
    }
    
    public static Vector3 GetPostTargetPosition()
    {
        if( _instance == null )
            return new Vector3(0f, 0f, 0f);
        
        // The exit point lies behind the target, against its forward axis, raised by
        // HeightPostTarget.
        return _instance.transform.position - _instance.transform.forward * _instance.DistancePostTarget + Vector3.up * _instance.HeightPostTarget; 
    }
    
    public static void AddNavigation(SpeedNavigation speedNavigation)
    {
        if(_instance == null || _instance._speedNavigation == null || speedNavigation == null)
            return ;

        _instance._speedNavigation.Add(speedNavigation);
    }
    
    public static void RemoveNavigation(SpeedNavigation speedNavigation)
    {
        _instance._speedNavigation.Remove(speedNavigation);
    }
    
    void Update()
    {
        SpeedNavigation beforeSpeedNavigation = null;
        
        // Entries are handled in the order they were added, each against the previous valid entry;
        // entries without a transform are skipped without breaking the chain.
        foreach (var item in _instance._speedNavigation)
        {
            if(item == null || item.transform == null)
                continue;
            
            if(beforeSpeedNavigation != null)
            {
                float differenceDist = (transform.position - item.transform.position).magnitude -
                    (transform.position - beforeSpeedNavigation.transform.position).magnitude;
                                        
                // A plane less than IntervalAttack further from the target than the one before, or
                // nearer, moves one step later in the queue.
                if(differenceDist < IntervalAttack)
                {
                    item.speedDelay = beforeSpeedNavigation.speedDelay + 1;
                }
                else
                {
                    item.speedDelay = beforeSpeedNavigation.speedDelay;
                }
            }
            else
            {
                item.speedDelay = 0;
            }
            
            
            // Устанавливаем модификатор скорости очереди
            if(_instance.BaseBonusSpeed > 0)
            {
                // With BaseBonusSpeed 20 and speedDelay 2, (20 - 2) / 20 = 0.9, squared below to
                // 0.81; the first plane always gets 1.
                item.speedBonus = (float)(BaseBonusSpeed - item.speedDelay) / (float)BaseBonusSpeed; 
            }
            else
            {
                item.speedBonus = 1f;
            }
            
            item.speedBonus *= item.speedBonus;
            
            beforeSpeedNavigation = item;
        }
    }
}
