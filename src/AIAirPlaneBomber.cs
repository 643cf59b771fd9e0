/*
 * Bomber variant that flies straight for a time derived from LengthFlight and is then removed
 * without counting as a kill. While falling it also pitches its nose down at a random rate until
 * about 1.2 radians of pitch have built up.
 */
using UnityEngine;

public class AIAirPlaneBomber : AIAirPlaneBase
{

    public float SpeedPitchFallMin = 0.5f;
    public float SpeedPitchFallMax = 0.8f;
    float _speedPitchFall = 0.5f;
    float _pitchAngle;
    public float LengthFlight = 400;
    float timeLife = 20;

    protected override void EngineSoundPlay() { Singleton.SoundManager.PlaySound(audioWrapper,SoundManager.SOUND_BOMBER_PLANE_ENGINE, 1.0f); }
    protected override void HitSoundPlay() { Singleton.SoundManager.PlaySound(SoundManager.SOUND_BOMBER_PLANE_HIT, transform.position); }

    protected override void Init()
    {
        _speedPitchFall = UnityEngine.Random.Range(SpeedPitchFallMin, SpeedPitchFallMax);
        if (_speed > 0.0f)
        {
            // Flight time in seconds, for example 400 / 30 ≈ 13.3. With zero speed the default of
            // 20 stays.
            timeLife = LengthFlight / _speed;
        }
    }

    protected override void UpdateFly(float dt)
    {
        base.UpdateFly(dt);

        timeLife -= dt;
        if (timeLife < 0.0f)
        {
            _needDestroy = true;
        }
    }

    protected override void UpdateFall()
    {
        base.UpdateFall();
        Vector3 vlok = Vector3.Cross(Vector3.up, transform.forward);
        float angle = _speedPitchFall * Time.deltaTime;
        _pitchAngle += angle;
        // The step that pushes the total past 1.2 is counted but not applied, so the pitch stops
        // just below that limit.
        if (_pitchAngle < 1.2f)
        {
            transform.RotateAround(vlok, angle);
        }
    }
}
