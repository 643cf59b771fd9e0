/*
 * Serializable damage-boost power-up: the duration from the base class plus an integer multiplier,
 * with a comparer that needs both values to match.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PowerupExtraDamage : PowerupBase
{
    public int MultiplierDamage;

    public PowerupExtraDamage()
        : base()
    {
        MultiplierDamage = 0;
    }

    public PowerupExtraDamage(int multiplierDamage, int actionTime)
        : base(actionTime)
    {
        MultiplierDamage = multiplierDamage;
    }

    public class ExtraDamageEquialityCompared : IEqualityComparer<PowerupExtraDamage>
    {
        public bool Equals(PowerupExtraDamage a, PowerupExtraDamage b)
        {
            return a.ActionTime == b.ActionTime && a.MultiplierDamage == b.MultiplierDamage;
        }

        public int GetHashCode(PowerupExtraDamage extraDamage)
        {
            // XOR makes swapped values collide, such as duration 3 with multiplier 5 and duration
            // 5 with multiplier 3; Equals still tells them apart.
            return (extraDamage.ActionTime ^ extraDamage.MultiplierDamage).GetHashCode();
        }
    }
}
