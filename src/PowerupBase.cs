/*
 * Serializable base record for timed power-ups, holding only the duration in seconds, with a
 * comparer that treats power-ups as equal when their durations match.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PowerupBase
{
    public int ActionTime;
    
    public PowerupBase()
    {
        ActionTime = 0;
    }

    public PowerupBase(int actionTime)
    {
        ActionTime = actionTime;
    }

    public class PowerupBaseEqualityCompared : IEqualityComparer<PowerupBase>
    {
        public bool Equals(PowerupBase a, PowerupBase b) { return a.ActionTime == b.ActionTime; }
        public int GetHashCode(PowerupBase powerupBase)
        {
            int hCode = powerupBase.ActionTime;
            return hCode.GetHashCode();
        }
    }
}
