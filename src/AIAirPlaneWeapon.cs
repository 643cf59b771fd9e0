/*
 * Fires an enemy airplane's guns at the player in timed bursts. Each frame CheckCanAttack tests
 * whether the player lies ahead inside a cone and nearer than FirstShootDistance; entering that
 * cone starts a burst of FireSeconds and fixes the aim point. Update calls Shoot every ShootDelay
 * seconds while the burst lasts, and Shoot applies damage with a sphere test and spawns flashes,
 * particles, sound and bullet trails for each shooter position of the child AIAirPlaneBase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIAirPlaneWeapon : MonoBehaviour 
{
    public GameObject MuzzleFlashModel;
    
    protected List<MuzzleFlash> _muzzleFlash;
    public ParticleSystem ShootParticle;
    
    // Размер вспышки модельки выстрела
    public float MuzzleFlashScale = 1.0f;
    
    // Звук
    public string ShootSound = string.Empty;

    // Время движения цели
    public float FireSeconds = 1f;

    // Дистанция на которой начнётся стрельба вдоль оси цели
    public float FirstShootDistance = 50f;

    // Ширина области поражения
    public float BulletRadius = 1f;
    
    public float ShootDelay = 0.1f;
    
    public float Damage = 5f;
    
    // На каком расстоянии деструктивного объекта открывать огонь
    public float WaypointDistance = 15f;

    // Задержка между проверкой возможности атаки
    public float TimeCheckAttack = 0.5f;
    
    // Точность
    public float Accuracy = 0.5f;
    
    // Насколько далеко стреляем от цели
    public float RangeTarget = 0.7f;
    
    private float _timeCheckAttack;
    
    private float _shootDelay;
    
    private Vector3 _aimTarget;
    
    private float _firingSeconds;
    
    private bool _canAttack;
    
    private IWeaponParameters _currentWeaponParameters;
    
    /// <summary>
    /// Created lazily as AIWeaponParametersTemp on first use; only its bullet trail name is read.
    /// </summary>
    private IWeaponParameters CurrentWeaponParameters
    {
        get
        {
            if (_currentWeaponParameters == null)
            {
                _currentWeaponParameters = new AIWeaponParametersTemp();
            }
            
            return _currentWeaponParameters;
        }
    }
    
    void Start () 
    {
        _firingSeconds = 0f;
        _shootDelay = 0;
        _canAttack = false;
        _delayTimeCheck = 0f;
        
        if(MuzzleFlashModel != null)
        {
            var root = GetComponentInChildren<AIAirPlaneBase>();
            _muzzleFlash = new List<MuzzleFlash>();
            // One flash per shooter position, placed at its origin, so flash i matches shooter i
            // in Shoot.
            for (int i = 0; i < root.GetShooterPositionCount(); i++)
            {
                GameObject mfIns = Instantiate(MuzzleFlashModel) as GameObject;

                mfIns.transform.parent = root.GetShooterTransform(i);
                mfIns.transform.localPosition = Vector3.zero;
                mfIns.transform.localScale = Vector3.one * MuzzleFlashScale;
                
                _muzzleFlash.Add(mfIns.AddComponent<MuzzleFlash>());
            }
        }
    }
    
    private float _delayTimeCheck = 0f;
    
    private void CheckCanAttack()
    {
        _delayTimeCheck -= Time.deltaTime;
        if (_delayTimeCheck < 0)
        {
            _delayTimeCheck = TimeCheckAttack;
        }
        
        var direction = PlayerRoot.Position - transform.position;
        // Projects the vector to the player onto the forward axis; divided by the vector's length
        // this is the cosine of the angle, so 0.8 allows about 37 degrees off the nose. A player
        // 40 ahead and 10 sideways gives 40 / 41.2, about 0.97, which is inside.
        var distance = Vector3.Dot(direction, transform.forward);
        
        if (distance < FirstShootDistance && distance / direction.magnitude > 0.8f)
        {
            // Only entering the cone starts a burst and captures the aim point; staying inside
            // does not restart it, and leaving does not stop the running burst.
            if (!_canAttack)
            {
                _firingSeconds = FireSeconds;
                _aimTarget = PlayerRoot.Position;
            }
            
            _canAttack = true;
        }
        else {
            _canAttack = false;
        }
    }
    
    void Update () 
    {
        CheckCanAttack();
        
        if (_firingSeconds > 0)
        {
            // _shootDelay starts at 0, so a burst fires on its first frame, then at most one
            // volley per frame every ShootDelay seconds.
            _shootDelay -= Time.deltaTime;
            _firingSeconds = Mathf.Clamp(_firingSeconds - Time.deltaTime, 0, FireSeconds);
            if (_shootDelay < 0)
            {
                Shoot();
                _shootDelay = ShootDelay;
            }
        }
    }
    
    private void Shoot()
    {
        AIAirPlaneBase maneur = GetComponentInChildren<AIAirPlaneBase>();
        
        for (int i = 0; i < maneur.GetShooterPositionCount(); i++)
        {
            Vector3 startPosition = maneur.GetShooterPosition(i);

            // _aimTarget plus offset equals the plane position, so endPosition becomes the point
            // at aim height directly above or below the plane.
            Vector3 offset = maneur.transform.position - _aimTarget;
            Vector3 endPosition = _aimTarget + offset;
            
            Vector3 shootDir = maneur.GetShooterPosition(i) - maneur.transform.position;
            
            // Spread scales with the length of the offset, so it grows with distance from the
            // target.
            float normOffset = offset.magnitude; 

            endPosition.y = _aimTarget.y;
       
            // The hit point sweeps during a burst: the fraction starts at 1, under the plane, and
            // slides to the captured aim point as _firingSeconds falls to 0; with FireSeconds 1,
            // after 0.5 s it is halfway.
            Vector3 targetPos = Vector3.Lerp(_aimTarget, endPosition, _firingSeconds / FireSeconds);
            
            // This visual point is pushed along the shooter's offset and scattered in x and z; it
            // places only the particle, impact sound and trail, while damage uses targetPos.
            Vector3 endShootPos = targetPos + RangeTarget * shootDir;

            endShootPos.x += (UnityEngine.Random.Range(-1f, 1f) * Accuracy) * normOffset;
            endShootPos.z += (UnityEngine.Random.Range(-1f, 1f) * Accuracy) * normOffset;

            endShootPos.y = targetPos.y;
	
            var ray = new Ray(startPosition, targetPos - startPosition);
            var maxDistance = Mathf.Infinity;
            var distance = 0f;
            
            // Only player-layer colliders within BulletRadius of the swept point are hit, and the
            // message goes upward from the first one, with no receiver required.
            var mask = 1 << Const.PlayerLayer;
            var colliders = Physics.OverlapSphere(targetPos, BulletRadius, mask);
            
            if (colliders.Length > 0)
            {
                var hit = new HitDescriptor();
                hit.colliders = colliders;
                hit.damage = Damage;
                hit.projectileOwner = WeaponOwner.EnemyAirPlane;
                colliders[0].transform.SendMessageUpwards("OnHit", hit, SendMessageOptions.DontRequireReceiver);
                
                if (distance < maxDistance)
                {
                    maxDistance = distance;
                }
            }
            
            // Вспыщка оружия
            if (_muzzleFlash != null && i < _muzzleFlash.Count)
            {
                _muzzleFlash[i].transform.right = ray.direction;
                _muzzleFlash[i].Play();
            }
            
            if(ShootParticle != null)
            {
                ParticleSystem particle = (ParticleSystem)Instantiate(ShootParticle, endShootPos, Quaternion.Euler(new Vector3(-90, 0, 0)));
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_AIRPLANE_SHOOT, endShootPos);
                Destroy(particle.gameObject, particle.duration);
            }
            
            Vector3 startPoint = startPosition;
            Vector3 endPoint = endShootPos;
            
            BulletTrailFactory.BulletTrailRequest request;
            request.StartPoint = startPoint;
            request.MiddlePoint = startPoint;
            request.EndPoint = endPoint;
            request.Name = CurrentWeaponParameters.BulletTrailName;
            BulletTrailFactory.Create(request);
        }

        // Играем звук выстрела (если есть)
        if(ShootSound != string.Empty)
            Singleton.SoundManager.PlaySound(ShootSound, transform.position);
    }
}
