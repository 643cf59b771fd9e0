/*
 * Tracks a clip's capacity and remaining bullets as floats; setting ClipSize or calling Reload
 * refills it, and both DecBullet overloads floor the count at 0, so 3 bullets minus 5 leaves 0.
 */
using UnityEngine;

public class WeaponClip
{
    private float _clipSize;
    private float _bulletsInClip;

    public float ClipSize
    {
        get {return _clipSize; }
        set { _clipSize = value; _bulletsInClip = _clipSize;}
    }

    public float BulletsInClip { get { return _bulletsInClip; }}

    public void DecBullet()
    {
        _bulletsInClip--;
        if (_bulletsInClip < 0 )
        {
            _bulletsInClip = 0;
        }
    }

    public void DecBullet(float bullet )
    {
        _bulletsInClip -= bullet;
        if (_bulletsInClip < 0)
        {
            _bulletsInClip = 0;
        }
    }

    public bool IsClipEmpty { get { return BulletsInClip <= 0; } }
    /// <summary>
    /// Uses an exact float comparison with ClipSize.
    /// </summary>
    public bool IsClipFull { get { return BulletsInClip == ClipSize; } }

    public void Reload()
    {
        _bulletsInClip =_clipSize;
    }
}
