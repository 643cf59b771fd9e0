/*
 * Serializable air-strike power-up: duration from the base class plus strike damage, a comparer
 * matching on both, and Execute, which spawns a strike object carrying that damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PowerupAirStrike : PowerupBase
{
    public int StrikeDamage;

    public PowerupAirStrike()
        : base()
    {
        StrikeDamage = 0;
    }

    public PowerupAirStrike(int damage, int actionTime)
        : base(actionTime)
    {
        StrikeDamage = damage;
    }

    /// <summary>
    /// Equal only when duration and damage both match; the XOR hash makes swapped pairs like (1, 2)
    /// and (2, 1) collide.
    /// </summary>
    public class AirStrikeEquialityCompared : IEqualityComparer<PowerupAirStrike>
    {
        public bool Equals(PowerupAirStrike a, PowerupAirStrike b) { return a.ActionTime == b.ActionTime && 
                                                                            a.StrikeDamage == b.StrikeDamage; }

        public int GetHashCode(PowerupAirStrike airStrike)
        {
            return (airStrike.ActionTime ^ airStrike.StrikeDamage).GetHashCode();
        }
    }

    public void Execute()
    {
        AirStrike instance = new GameObject("AirStrike", new Type[] { typeof(AirStrike) }).GetComponent<AirStrike>();
        instance.Damage = StrikeDamage;
    }
}
