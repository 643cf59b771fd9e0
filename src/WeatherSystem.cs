/*
 * Runs a dynamic weather cycle as a ScriptableObject. Init resets it to the first weather and
 * loads the rain-spray particle system. Tick, called each frame, counts down a random duration per
 * state and steps through the first weather, a cross-fade to the second, the second weather and a
 * cross-fade back, while the public Blend is 0 in the first weather, 1 in the second and ramps
 * linearly between them. Tick also starts and stops the ambient rain sound, resets thunder
 * intervals on entering either steady weather, ticks the thunder manager and spawns spray
 * particles while Blend is above a threshold. None of this happens unless UseDynamicWeather is
 * set.
 */
using UnityEngine;

public class WeatherSystem : ScriptableObject
{
    [System.Serializable]
    public class ThunderCurve
    {
        /// <summary>
        /// Bounds for the random TimeBefore given to each thunder interval when Tick enters a
        /// steady weather.
        /// </summary>
        public float StartTimeMinValue = 0f;
        public float StartTimeMaxValue = 0f;

        public AnimationCurve Curve;
        public Color ThunderColor;

        public float PeriodMinValue;
        public float PeriodMaxValue;
    }

    public bool UseDynamicWeather = false;

    public float MinTimeForFirstWeather = 30;
    public float MaxTimeForFirstWeather = 40;

    public float MinCrossTimeFirstToSecond = 10;
    public float MaxCrossTimeFirstToSecond = 15;

    public float MinTimeForSecondWeather = 40;
    public float MaxTimeForSecondWeather = 50;

    public float MinCrossTimeSecondToFirst = 10;
    public float MaxCrossTimeSecondToFirst = 15;

    /// <summary>
    /// 0 means fully the first weather, 1 fully the second.
    /// </summary>
    private float _blend = 0;
    public float Blend { get { return _blend; } }
    private WeatherState _currentWeatherState;

    /// <summary>
    /// Seconds left in the current state. _timeLength holds that state's full duration, kept for
    /// the blend ratio.
    /// </summary>
    private float _timeCounter;
    private float _timeLength;

    [System.Serializable]
    public class Thunder
    {
        public ThunderCurve[] Curves;
        public float ThunderPower = 2.0f;
    }

    public Thunder ThunderSettings;
    public ThunderManager ThunderManager;

    [System.Serializable]
    public class RandomRainSpray
    {
        public bool Enable;
        public float EnableBlendRatio;
        public float MinDistanceFromCamera;
        public float MaxDistanceFromCamera;
        public float MinDelayBetweenSpray;
        public float MaxDelayBetweenSpray;
        public float HeightForRay;
        public float ConeRatio;
        public string PrefabName;
    }

    public RandomRainSpray RainSpray;

    /// <summary>
    /// Seconds left before the next spray attempt. It starts at 0, so the first eligible call
    /// attempts a spray at once.
    /// </summary>
    private float _delay;

    /// <summary>
    /// Loaded in Init. Spraying is skipped while it is null.
    /// </summary>
    private ParticleSystem _system;

    private enum WeatherState
    {
        Weather1,
        Cross1to2,
        Weather2,
        Cross2to1,
    }

    public void Init()
    {
        if (ThunderManager == null)
        {
            ThunderManager = new ThunderManager();
        }

        _blend = 0f;
        _currentWeatherState = WeatherState.Weather1;

        // Without dynamic weather the counter is never set, and Tick does nothing.
        if (UseDynamicWeather)
        {
            _timeLength = UnityEngine.Random.Range(MinTimeForFirstWeather, MaxTimeForFirstWeather);
            _timeCounter = _timeLength;
        }

        ThunderManager.Init(ThunderSettings);

        // The prefab is loaded only when both the settings and the quality allow spray, so
        // enabling either one later does not create it.
        if ( RainSpray.Enable && SylerenQualityRenderSettings.UseRainWithSpray)
        {
            GameObject resultObject = Utils.LoadAndInstantiateAssetByPath(RainSpray.PrefabName);
            if ( resultObject != null )
            {
                _system = resultObject.GetComponent<ParticleSystem>();
            }
        }
    }

    public void Tick()
    {
        if (UseDynamicWeather)
        {
            _timeCounter -= Time.deltaTime;
            // True only on frames spent in the steady second weather, not on the frame that leaves
            // it.
            bool isWeather2 = false;

            UnityEngine.Shader.SetGlobalVector("_LightingMultiplying", new Vector4(1.0f, 1.0f, 1.0f, 2.0f));
            switch (_currentWeatherState)
            {
                case WeatherState.Weather1:
                    // On the frame a state expires, Blend keeps its previous value, and the new
                    // state's formula applies from the next frame.
                    if (_timeCounter < 0)
                    {
                        _currentWeatherState = WeatherState.Cross1to2;
                        _timeLength = UnityEngine.Random.Range(MinCrossTimeFirstToSecond, MaxCrossTimeFirstToSecond);
                        _timeCounter = _timeLength;
                        // The rain sound is passed the cross-fade duration, the same length as the
                        // blend ramp.
                        Singleton.SoundManager.PlayAmbientRain(SoundManager.SOUND_AMBIENT_RAIN, _timeLength);
                    }
                    else
                    {
                        _blend = 0.0f;
                    }
                    break;

                case WeatherState.Cross1to2:
                    if (_timeCounter < 0)
                    {
                        _currentWeatherState = WeatherState.Weather2;
                        _timeLength = UnityEngine.Random.Range(MinTimeForSecondWeather, MaxTimeForSecondWeather);
                        _timeCounter = _timeLength;
                        _blend = 1.0f;

                        // ReInit
                        foreach (ThunderManager.ThunderValues interval in ThunderManager.ThunderManagments)
                        {
                            // Each thunder interval gets a fresh random start delay and is marked
                            // not started, so thunder begins anew in the new weather.
                            interval.TimeBefore = UnityEngine.Random.Range(interval.CurveSettings.StartTimeMinValue, interval.CurveSettings.StartTimeMaxValue);
                            interval.StateStart = false;
                        }
                    }
                    else
                    {
                        // Blend rises linearly: with a 10-second cross-fade and 4 seconds left,
                        // (10 - 4) / 10 = 0.6.
                        _blend = (_timeLength - _timeCounter) / _timeLength;
                    }
                    break;

                case WeatherState.Weather2:
                    if (_timeCounter < 0)
                    {
                        _currentWeatherState = WeatherState.Cross2to1;
                        _timeLength = UnityEngine.Random.Range(MinCrossTimeSecondToFirst, MaxCrossTimeSecondToFirst);
                        _timeCounter = _timeLength;
                        Singleton.SoundManager.StopAmbientRainSound(_timeLength);
                    }
                    else
                    {
                        _blend = 1.0f;
                        isWeather2 = true;
                    }
                    break;

                case WeatherState.Cross2to1:
                    if (_timeCounter < 0)
                    {
                        _currentWeatherState = WeatherState.Weather1;
                        _timeLength = UnityEngine.Random.Range(MinTimeForFirstWeather, MaxTimeForFirstWeather);
                        _timeCounter = _timeLength;
                        _blend = 0f;

                        // ReInit
                        foreach (ThunderManager.ThunderValues interval in ThunderManager.ThunderManagments)
                        {
                            interval.TimeBefore = UnityEngine.Random.Range(interval.CurveSettings.StartTimeMinValue, interval.CurveSettings.StartTimeMaxValue);
                            interval.StateStart = false;
                        }
                    }
                    else
                    {
                        // Mirror of the rising ramp: with 10 seconds total and 4 left, Blend is 1
                        // - 0.6 = 0.4.
                        _blend = 1.0f - (_timeLength - _timeCounter) / _timeLength;
                    }
                    break;
            }

            // Called every frame while Blend is above the threshold. SpawnRainSpray throttles
            // itself with its own delay.
            if ( _blend > RainSpray.EnableBlendRatio )
            {
                SpawnRainSpray();
            }

            // Thunder advances only when both rain flags are on. isWeather2 tells the manager
            // whether the steady second weather is active.
            if ( SylerenQualityRenderSettings.UseRain && ColorCorrectionManager.UseRain)
            {
                if (ThunderManager != null)
                {
                    ThunderManager.Tick(isWeather2);
                }
            }
        }
    }

    private void SpawnRainSpray()
    {
        if ( !SylerenQualityRenderSettings.UseRainWithSpray )
        {
            return;
        }

        if ( !CameraRoot.Exists )
        {
            return;
        }

        if (!RainSpray.Enable)
        {
            return;
        }

        if (_system == null)
        {
            return;
        }

        // Counts down with TimeManager's scaled delta. The delay is re-rolled below even when the
        // raycast misses.
        _delay -= TimeManager.DeltaTimeScaled;
        if ( _delay > 0.0f )
        {
            return;
        }

        _delay = Random.Range( RainSpray.MinDelayBetweenSpray , RainSpray.MaxDelayBetweenSpray);
        float distanceFromCamera = Random.Range(RainSpray.MinDistanceFromCamera, RainSpray.MaxDistanceFromCamera);
        Vector3 pixelLeft = CameraRoot.ScreenPointRay(0, 0).direction;
        Vector3 pixelRight = CameraRoot.ScreenPointRay(CameraRoot.UnityCamera.pixelWidth, 0).direction;
        // Same cone pick as in ThunderBolt: the direction lies between the rays through screen
        // points (0,0) and (pixelWidth,0), within the middle ConeRatio share of that span.
        float distanceRatio = (1.0f - Mathf.Clamp01(RainSpray.ConeRatio)) / 2.0f + Mathf.Clamp01(RainSpray.ConeRatio) * Random.Range(0.0f, 1.0f);
        Vector3 resultDir = pixelLeft + (pixelRight - pixelLeft) * distanceRatio;
        Vector3 targetPosition = CameraRoot.UnityCamera.transform.position + resultDir * distanceFromCamera;
        // The ray starts HeightForRay above the chosen point and is cast down for exactly that
        // length, so it only hits surfaces between that height and the point itself. With 20, it
        // covers the 20 units above the point.
        targetPosition.y += RainSpray.HeightForRay;
        Ray ray = new Ray(targetPosition, Vector3.down);

        RaycastHit hit;
        if ( Physics.Raycast(ray.origin, ray.direction, out hit, RainSpray.HeightForRay) )
        {
            // The single shared system is moved to the hit point and emits one particle.
            _system.transform.position = hit.point;
            _system.Emit(1);
        }
    }
}
