/*
 * Declares small mutable data holders that pair related values: an enemy type with a score
 * multiplier, a hit type with a message, a weapon count with a multiplier, combo and survival HUD
 * values, sub-wave values, and multiplier-level HUD values. Each has public fields and two
 * constructors. One constructor sets the same defaults as the field initializers, and the other
 * assigns every field from its arguments; none of the classes has other behaviour.
 */
using UnityEngine;

public class EnemiesMultiplierInfo
{
    public string enemyType = string.Empty;
    public float scoreMultiplier = 1;

    public EnemiesMultiplierInfo()
    {
        enemyType = string.Empty;
        scoreMultiplier = 1;
    }

    public EnemiesMultiplierInfo
        (string newType,float newScoreMultiplier)
    {
        enemyType = newType;
        scoreMultiplier = newScoreMultiplier;
    }
}

public class WeaponProcsMessages
{
    public WeaponHitType hitType = WeaponHitType.NONE;
    public string message = string.Empty;

    public WeaponProcsMessages()
    {
        hitType = WeaponHitType.NONE;
        message = string.Empty;
    }

    public WeaponProcsMessages
        (WeaponHitType newType,string newMessage)
    {
        hitType = newType;
        message = newMessage;
    }
}

public class WeaponsCapInfo
{
    public int weaponCount = 0;
    public float multiplier = 0;

    public WeaponsCapInfo()
    {
        weaponCount = 0;
        multiplier = 0;
    }

    public WeaponsCapInfo
        (int newWeaponCount, float newMultiplier)
    {
        weaponCount = newWeaponCount;
        multiplier = newMultiplier;
    }
}

public class ComboInfo
{
    public float score = 0;
    public float level = 0;
    public string label = string.Empty;

    public ComboInfo()
    {
        score = 0;
        level = 0;
        label = string.Empty;
    }

    /// <summary>
    /// Arguments come in the order level, label, score, which differs from the field order, so
    /// positional calls must follow this order.
    /// </summary>
    public ComboInfo
        (float newLevel,string newLabel,float newScore)
    {
        score = newScore;
        level = newLevel;
        label = newLabel;
    }
}

public class SurvivalHudInfo
{
    public float score = 0;
    public float time = 0;

    public SurvivalHudInfo()
    {
        score = 0;
        time = 0;
    }
    public SurvivalHudInfo
        (float newScore, float newTime)
    {
        score = newScore;
        time = newTime;
    }
}

public class SubWaveInfo
{
    public float waveLevel = 0;
    public float coef = 0;

    public SubWaveInfo()
    {
        coef = 0;
        waveLevel = 0;
    }
    /// <summary>
    /// Arguments come in the order wave level, then coefficient.
    /// </summary>
    public SubWaveInfo
        (float newWaveLevel, float newCoef)
    {
        coef = newCoef;
        waveLevel = newWaveLevel;
    }
}

public class MulLevelHudInfo
{
    public bool newData;
    public float mulLevel;
    public float time;
    public string movingText = string.Empty;
    public float slowSpeed;

    /// <summary>
    /// mulLevel starts at 1 here rather than the field default of 0, and newData starts true.
    /// </summary>
    public MulLevelHudInfo()
    {
        mulLevel = 1;
        time = 0;
        movingText = string.Empty;
        newData = true;
        slowSpeed = 0;
    }
    /// <summary>
    /// Both constructors set newData to true, so every new instance is marked as fresh data.
    /// </summary>
    public MulLevelHudInfo
       (float newMulLevel, float newTime, string newMovingText,float nSlowSpeed)
    {
        mulLevel = newMulLevel;
        time = newTime;
        movingText = newMovingText;
        newData = true;
        slowSpeed = nSlowSpeed;
    }
}
