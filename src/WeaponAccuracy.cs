/*
 * Serializable spread tuning in degrees: bounds plus per-shot, per-move and per-idle-frame
 * changes.
 */
using System;

[Serializable]
public class WeaponAccuracy
{
    public float SpreadAngleMax = 3;
    public float SpreadAngleMin = 1;
    public float SpreadAngleDeltaShot = 0.1f;
    public float SpreadAngleDeltaMove = 0.1f;
    public float SpreadAngleDeltaIdle = -0.05f;
}
