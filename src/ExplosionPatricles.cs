/*
 * Plays a one-shot explosion. In Awake it instantiates each explosion and smoke prefab as an
 * inactive child scaled by Scale. In Start it activates each child after its own delay, plays the
 * explosion sound and schedules the whole object for destruction once the longest template
 * particle lifetime has passed. An optional child named DistortionSphere is kept only when the
 * camera is far enough away and post effects are on, and Update then fades its "_Fadeout" material
 * value in and back out. With IsDebug set the object is not destroyed, and Update rebuilds and
 * replays the explosion every few seconds.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Взрыв с визуальными эффектами
/// </summary>
public class ExplosionPatricles : MonoBehaviour
{
    /// <summary>
    /// Prefab templates. Awake builds createdExplosionEmitters with the same length, so index i of
    /// one matches index i of the other.
    /// </summary>
    public ExplosionPart[] ExplosionEmitters;
	public ExplosionPart[] SmokeEmitters;
    /// <summary>
    /// Multiplier for particle sizes, velocities and forces in CreateExplosionObject. Awake resets
    /// values at or below zero to 1.
    /// </summary>
    public float Scale = 1.0f;
    public Vector3 DistortionSphereInitialSize = new Vector3(8.0f, 8.0f, 8.0f);
    public Vector3 DistortionSphereMaxSize = new Vector3(10.0f, 10.0f, 10.0f);
    public float DistortionSphereGrowSpeed = 1f;
    public float DistortionSphereFadeoutSpeed = 0.5f;
    public float DistortionSphereFadeinSpeed = 0.5f;
    public bool IsDebug;

    private float currentTime;
    /// <summary>
    /// Largest maxEnergy among the template emitters, used to time the self-destroy. It is only
    /// ever raised, never reset.
    /// </summary>
    private float maxTime;
    /// <summary>
    /// Seconds between debug replays in Update.
    /// </summary>
    private float delayTime = 4.0f;
    private float _distortionAlpha = 1f;
    /// <summary>
    /// 1 while fading in, -1 while fading out, 0 once the fade is finished.
    /// </summary>
    private float _distortionAlphaDirection = 1f;
    private GameObject _distortionSphere = null;

    private ExplosionPart[] createdExplosionEmitters;
    private ExplosionPart[] createdSmokeEmitters;

    private void Awake()
    {
        transform.position = transform.position + 0.001f * Vector3.up;

        // Holders for the live instances. The templates are only copied, never activated.
        createdExplosionEmitters = new ExplosionPart[ExplosionEmitters.Length];
        createdSmokeEmitters = new ExplosionPart[SmokeEmitters.Length];

        for (int i = 0; i < createdExplosionEmitters.Length; i++)
        {
            createdExplosionEmitters[i] = new ExplosionPart();
        }
        for (int i = 0; i < createdSmokeEmitters.Length; i++)
        {
            createdSmokeEmitters[i] = new ExplosionPart();
        }

        // Checked before CreateExplosion because every scaled value is multiplied by Scale.
        if (Scale <= 0.0f)
        {
            Scale = 1.0f;
        }

        // Objects are created inactive here, so Start only has to activate them.
        CreateExplosion();
    }

    private void Start()
    {
        ShowExplosion();

        Transform distortionSphere = Utils.FindTransform(transform, "DistortionSphere");
        if (distortionSphere != null)
        {
            _distortionSphere = distortionSphere.gameObject;
            _distortionSphere.transform.localScale = DistortionSphereInitialSize;
            _distortionAlpha = 0f;
            _distortionAlphaDirection = 1f;

            // The sphere is removed when the camera ray origin is within twice the max size's z
            // (within 20 units for the default 10) or when post effects are off. Otherwise it
            // stays hidden until Update starts the fade-in.
            if (Vector3.Distance(_distortionSphere.transform.position, CameraRoot.ScreenCenterRay.origin) < DistortionSphereMaxSize.z * 2.0f ||
                SylerenQualityRenderSettings.PostEffectsSet == SylerenQualityRenderSettings.EPostEffectsSet.Off)
            {
                _distortionSphere.renderer.enabled = false;
                Destroy(_distortionSphere);
                _distortionSphere = null;
            }
            else
            {
                _distortionSphere.renderer.enabled = false;
            }
        }

        Singleton.SoundManager.PlaySound(SoundManager.SOUND_GRENADE_EXPLOSION, transform.position);
    }

    private void Update()
    {
        // currentTime starts at 0, so the first debug replay happens once Time.time passes
        // delayTime, and then every delayTime seconds.
        if (IsDebug && Time.time - currentTime > delayTime)
        {
            currentTime = Time.time;
            if (IsDebug)
            {
                CreateExplosion();
            }
            ShowExplosion();
        }

        if ( _distortionSphere != null )
        {
            // With t fixed at 1 the lerp yields DistortionSphereMaxSize, so the sphere takes that
            // size from the first frame.
            _distortionSphere.transform.localScale = Vector3.Lerp(DistortionSphereInitialSize, DistortionSphereMaxSize, 1f);

            if ( _distortionAlphaDirection > 0f )
            {
                _distortionSphere.renderer.enabled = true;
                // Alpha climbs from 0 at FadeinSpeed per second. At 0.5 it passes 1 after about
                // two seconds, and the direction then flips without clamping, so the fade-out
                // starts slightly above 1.
                _distortionAlpha += Time.deltaTime * DistortionSphereFadeinSpeed;
                if ( _distortionAlpha > 1f )
                {
                    _distortionAlphaDirection = -1f;
                }
            }
            else
            if ( _distortionAlphaDirection < 0f )
            {
                _distortionAlpha -= Time.deltaTime * DistortionSphereFadeoutSpeed;
                // Clamped to exactly 0 so the equality check below can hide the renderer.
                if ( _distortionAlpha <= 0f )
                {
                    _distortionAlpha = 0f;
                    _distortionAlphaDirection = 0f;
                }
            }

            // Written to the shared material, so every renderer using that material sees the same
            // value.
            _distortionSphere.renderer.sharedMaterial.SetFloat("_Fadeout", _distortionAlpha);

            if ( _distortionAlpha == 0f )
            {
                _distortionSphere.renderer.enabled = false;
            }
        }
    }

    private void CreateExplosion()
    {
        // Delay and particle lifetime are read from the templates, not from the new instances.
        for (int i = 0; i < ExplosionEmitters.Length; i++)
        {
            createdExplosionEmitters[i].ExplosionObject = CreateExplosionObject(ExplosionEmitters[i]);
            createdExplosionEmitters[i].ExplosionObject.SetActive(false);
            createdExplosionEmitters[i].Delay = ExplosionEmitters[i].Delay;
            if (ExplosionEmitters[i].ExplosionObject.particleEmitter)
            {
                maxTime = Mathf.Max(maxTime, ExplosionEmitters[i].ExplosionObject.particleEmitter.maxEnergy);
            }
        }

        for (int i = 0; i < SmokeEmitters.Length; i++)
        {
            createdSmokeEmitters[i].ExplosionObject = CreateExplosionObject(SmokeEmitters[i]);
            createdSmokeEmitters[i].ExplosionObject.SetActive(false);
            createdSmokeEmitters[i].Delay = SmokeEmitters[i].Delay;
			if (SmokeEmitters[i].ExplosionObject.particleEmitter)
			{
				maxTime = Mathf.Max(maxTime, SmokeEmitters[i].ExplosionObject.particleEmitter.maxEnergy);
			}
        }
    }

    private GameObject CreateExplosionObject(ExplosionPart explosionPart)
    {
        // Placed YOffset units above this object and parented to it, so destroying this object
        // also removes every instance.
        GameObject go = (GameObject)Instantiate(explosionPart.ExplosionObject,
		transform.position + Vector3.up * explosionPart.YOffset,
		Quaternion.identity);
        go.transform.parent = gameObject.transform;

        // With Scale 2, a template emitting sizes 0.5 to 1 yields 1 to 2, and velocities and
        // forces double as well. The prefab must carry an emitter, a ParticleRenderer and a
        // ParticleAnimator, or the cast or member accesses throw.
        go.particleEmitter.maxSize *= Scale;
        go.particleEmitter.minSize *= Scale;
        go.particleEmitter.worldVelocity *= Scale;
        go.particleEmitter.localVelocity *= Scale;
        go.particleEmitter.rndVelocity *= Scale;

        ParticleRenderer particleRender = (ParticleRenderer)go.renderer;
        particleRender.maxParticleSize *= Scale;

        ParticleAnimator particleAnimator = go.particleEmitter.transform.GetComponent<ParticleAnimator>();
        particleAnimator.rndForce *= Scale;
        particleAnimator.force *= Scale;

        return go;
    }

    /// <summary>
    /// Each part gets its own coroutine, so parts appear independently, each after its own Delay.
    /// </summary>
    private void ShowExplosion()
    {
        for (int i = 0; i < createdExplosionEmitters.Length; i++)
        {
            StartCoroutine(ShowDelayed(createdExplosionEmitters[i]));
        }

        for (int i = 0; i < createdSmokeEmitters.Length; i++)
        {
            StartCoroutine(ShowDelayed(createdSmokeEmitters[i]));
        }

        if (!IsDebug)
        {
            // The extra half second lets the longest-lived particle finish before this object and
            // its children are destroyed.
            Destroy(gameObject, maxTime + 0.5f);
        }
    }

    /// <summary>
    /// Waits the part's Delay in seconds, then activates its instance so its emitter starts.
    /// </summary>
    private IEnumerator ShowDelayed(ExplosionPart explosionPart)
    {
        yield return new WaitForSeconds(explosionPart.Delay);
        explosionPart.ExplosionObject.SetActive(true);
    }

    [System.Serializable]
    public class ExplosionPart
    {
        /// <summary>
        /// Объект с системами частиц для взрыва
        /// </summary>
        public GameObject ExplosionObject;

        public float Delay;
        public float YOffset;
    }
}
