/*
 * Drives thunder flashes from animation curves and exposes the result as a global lighting
 * multiplier. Init builds one timer entry per curve, first from ThunderSettings and then from the
 * standard thunder passed in, and instantiates an optional bolt prefab. Each Tick advances every
 * entry through a waiting phase and a playing phase, sums each entry's color-weighted curve value,
 * and writes 1 plus that sum per channel to _LightingMultiplying. Near each curve's peak it plays
 * the thunder crack sound once per flash and drives the bolt's height.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThunderManager : ScriptableObject
{
    /// <summary>
    /// Per-curve runtime state. TimeBefore counts down the current phase, and StateStart is true
    /// while the curve plays.
    /// </summary>
    public class ThunderValues
    {
        public WeatherSystem.ThunderCurve CurveSettings;

        public float TimeBefore;

        public float TimeLength;

        public bool StateStart;

        public bool ThunderSoundPlayed;

        public float ThunderPower = 2f;

        /// <summary>
        /// Time of the curve's highest positive key, or -1 when there is none. In that case no
        /// crack sound is played for this curve.
        /// </summary>
        public float MaxValueOnCurve = -1f;
    }

    public WeatherSystem.Thunder ThunderSettings;

    public bool EnabledThunderBolt;

    public float ThunderBoltDecreaseCoefficient;

    public Object ThunderBoltPrefab;

    public List<ThunderValues> ThunderManagments;

    private ThunderBolt _bolt;

    /// <summary>
    /// True while the bolt height was zero on the previous tick. It lets the bolt tell when a new
    /// flash begins.
    /// </summary>
    private bool _lastThunderZero = true;

    /// <summary>
    /// Init must run before Tick. Entries from ThunderSettings come first in the list and entries
    /// from standardThunder follow. Each starts waiting for a random delay, with TimeLength set to
    /// the time of the curve's last key.
    /// </summary>
    public void Init(WeatherSystem.Thunder standardThunder)
    {
        ThunderManagments = new List<ThunderValues>();
        if (ThunderSettings != null)
        {
            WeatherSystem.ThunderCurve[] curves = ThunderSettings.Curves;
            foreach (WeatherSystem.ThunderCurve thunderCurve in curves)
            {
                ThunderValues thunderValues = new ThunderValues();
                thunderValues.CurveSettings = thunderCurve;
                thunderValues.TimeBefore = Random.Range(thunderCurve.StartTimeMinValue, thunderCurve.StartTimeMaxValue);
                thunderValues.StateStart = false;
                thunderValues.TimeLength = thunderCurve.Curve.keys[thunderCurve.Curve.keys.Length - 1].time;
                thunderValues.ThunderPower = ThunderSettings.ThunderPower;
                thunderValues.MaxValueOnCurve = FindMaximumOnCurve(thunderCurve.Curve);
                thunderValues.ThunderSoundPlayed = false;
                ThunderManagments.Add(thunderValues);
            }
        }
        if (standardThunder != null)
        {
            WeatherSystem.ThunderCurve[] curves2 = standardThunder.Curves;
            foreach (WeatherSystem.ThunderCurve thunderCurve2 in curves2)
            {
                ThunderValues thunderValues2 = new ThunderValues();
                thunderValues2.CurveSettings = thunderCurve2;
                thunderValues2.TimeBefore = Random.Range(thunderCurve2.StartTimeMinValue, thunderCurve2.StartTimeMaxValue);
                thunderValues2.StateStart = false;
                thunderValues2.TimeLength = thunderCurve2.Curve.keys[thunderCurve2.Curve.keys.Length - 1].time;
                thunderValues2.ThunderPower = standardThunder.ThunderPower;
                thunderValues2.MaxValueOnCurve = FindMaximumOnCurve(thunderCurve2.Curve);
                thunderValues2.ThunderSoundPlayed = false;
                ThunderManagments.Add(thunderValues2);
            }
        }
        if (ThunderBoltPrefab != null)
        {
            GameObject gameObject = Object.Instantiate(ThunderBoltPrefab) as GameObject;
            if (gameObject != null)
            {
                _bolt = gameObject.GetComponent<ThunderBolt>();
            }
        }
    }

    /// <summary>
    /// The alpha component is always 2. For example, a curve value of 0.5, a red weight of 1 and a
    /// power of 2 make red 1 + 1 = 2, while with no entries all channels stay at 1.
    /// </summary>
    public void Tick(bool withThunderBolt)
    {
        if (ThunderManagments != null && ThunderManagments.Count > 0)
        {
            float red = 1f;
            float green = 1f;
            float blue = 1f;
            Vector3 thunder = FindCurrentThunderValue(withThunderBolt);
            red += thunder.x;
            green += thunder.y;
            blue += thunder.z;
            Shader.SetGlobalVector("_LightingMultiplying", new Vector4(red, green, blue, 2f));
        }
        else
        {
            Shader.SetGlobalVector("_LightingMultiplying", new Vector4(1f, 1f, 1f, 2f));
        }
    }

    /// <summary>
    /// Advances every entry by the frame time. When a countdown passes zero, the entry toggles: it
    /// starts playing for TimeLength, or it stops, re-arms its sound and waits a random period. On
    /// the toggle frame the sound check is skipped.
    /// </summary>
    private Vector3 FindCurrentThunderValue(bool withThunderBolt)
    {
        float red = 0f;
        float green = 0f;
        float blue = 0f;
        float boltHeight = 0f;
        foreach (ThunderValues managment in ThunderManagments)
        {
            managment.TimeBefore -= Time.deltaTime;
            if (managment.TimeBefore < 0f)
            {
                managment.StateStart = !managment.StateStart;
                if (managment.StateStart)
                {
                    managment.TimeBefore = managment.TimeLength;
                }
                else
                {
                    managment.ThunderSoundPlayed = false;
                    managment.TimeBefore = Random.Range(managment.CurveSettings.PeriodMinValue, managment.CurveSettings.PeriodMaxValue);
                }
            }
            else if (managment.StateStart && managment.MaxValueOnCurve > 0f && Mathf.Abs(managment.TimeLength - managment.TimeBefore - managment.MaxValueOnCurve) < 0.1f && !managment.ThunderSoundPlayed)
            {
                managment.ThunderSoundPlayed = true;
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_THUNDER_CRACK);
            }
            float curveValue = 0f;
            if (managment.StateStart)
            {
                curveValue = managment.CurveSettings.Curve.Evaluate(managment.TimeLength - managment.TimeBefore);
                // After an entry's sound has played, boltHeight is replaced, not added to, by its
                // scaled value. Earlier entries' contributions in this tick are dropped, and later
                // entries still add on top.
                if (managment.ThunderSoundPlayed)
                {
                    boltHeight = ThunderBoltDecreaseCoefficient * curveValue * managment.ThunderPower;
                }
                else
                {
                    boltHeight += curveValue * managment.ThunderPower;
                }
            }
            red += curveValue * managment.CurveSettings.ThunderColor.r * managment.ThunderPower;
            green += curveValue * managment.CurveSettings.ThunderColor.g * managment.ThunderPower;
            blue += curveValue * managment.CurveSettings.ThunderColor.b * managment.ThunderPower;
        }
        if (_bolt != null && EnabledThunderBolt)
        {
            // The second argument is true only on the first tick where the height rises above zero
            // after a zero tick.
            _bolt.SetThunderBoltHeight(boltHeight, _lastThunderZero && boltHeight > 0f, withThunderBolt);
            if (boltHeight > 0f)
            {
                _lastThunderZero = false;
            }
            else
            {
                _lastThunderZero = true;
            }
        }
        return new Vector3(red, green, blue);
    }

    /// <summary>
    /// Only keys with values above 0 can win, and ties keep the earliest key. For keys (0, 0),
    /// (0.3, 1) and (0.8, 0.6), the result is 0.3.
    /// </summary>
    private float FindMaximumOnCurve(AnimationCurve curve)
    {
        float result = -1f;
        if (curve != null && curve.keys.Length > 0)
        {
            float maxValue = 0f;
            Keyframe[] keys = curve.keys;
            foreach (Keyframe keyframe in keys)
            {
                if (keyframe.value > maxValue)
                {
                    maxValue = keyframe.value;
                    result = keyframe.time;
                }
            }
        }
        return result;
    }
}
