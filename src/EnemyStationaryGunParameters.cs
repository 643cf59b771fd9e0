/*
 * Holds tunable settings for a stationary enemy gun as plain public fields: one rotation speed and
 * two serializable groups, one for firing sequences and one for pause and reload timing. The class
 * has no methods of its own, so any behaviour driven by these values lives elsewhere.
 */
using UnityEngine;

public class EnemyStationaryGunParameters : MonoBehaviour 
{
    public float RotationSpeedParameter = 1.0f;

    [System.Serializable]
    public class FirepointLoopParameters
    {
        public int MinShotsPerSequence = 3;
        public int MaxShotsPerSequence = 10;
        public float ChoosePlayerAsTargetProbability = 0.3f;
    }

    /// <summary>
    /// Most settings here come in Min/Max pairs. Both reload pairs default to 10 and 10, which
    /// gives a fixed length rather than a spread.
    /// </summary>
    [System.Serializable]
    public class ShootingPauseParameters
    {
        public float PreShootPauseMinSeconds = 0.0f;
        public float PreShootPauseMaxSeconds = 1.0f;
        public float IntermediateShootPauseMinSeconds = 0.2f;
        public float IntermediateShootPauseMaxSeconds = 0.4f;
        public float IntermediateShootProbability = 0.2f;
        public float TimeOfShootWithoutReloadMinSeconds = 10;
        public float TimeOfShootWithoutReloadMaxSeconds = 10;
        public float TimeOfReloadMinSeconds = 10;
        public float TimeOfReloadMaxSeconds = 10;
    }

    public FirepointLoopParameters FirepointLoopParams;
    public ShootingPauseParameters ShootingPausesParameters;
}
