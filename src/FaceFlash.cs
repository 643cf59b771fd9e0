/*
 * Drives a timed colour flash on the shader faces of every renderer under a weapon owner, using a
 * small state machine that Update advances each frame. FireStart collects the materials that
 * expose the flash colour and switches their flash keyword on. Update then counts down the current
 * phase, samples that phase's curve and writes the scaled colour to every collected material. A
 * START phase leads to either a looping MIDDLE phase or to END. FireEnd forces END from any active
 * state, and when END runs out the materials are reset and released.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaceFlash : MonoBehaviour {

    public float MaxFlashIntensity = 1f;
    public Color FlashColor = Color.yellow;
    public float TimeForStartFlash = 0.05f;
    public AnimationCurve StartCurve;
    public bool WithMiddleFlash;
    public float PeriodForMiddleFlash = 0.05f;
    public AnimationCurve MiddleCurve;
    public float TimeForEndFlash = 0.05f;
    public AnimationCurve EndCurve;

    /// <summary>
    /// Last sampled curve value. Each new curve's first key is moved to this value so a restarted
    /// or ending flash continues from the current brightness instead of jumping.
    /// </summary>
    private float _currentPower = 0f;
    /// <summary>
    /// Becomes null after ClearFlashedObjects. Every writer checks for null, so updates do nothing
    /// until SetFlashedObjects builds a new list.
    /// </summary>
    private List<Material> _objectsThatShowFlashFaces = new List<Material>();

    enum StateOfFlash
    {
        NULL, START, MIDDLE, END
    }
    
    private StateOfFlash _state = StateOfFlash.NULL;
    /// <summary>
    /// Seconds left in the current phase. Despite its name, it counts down in Update.
    /// </summary>
    private float _startTimeEffect;
    private AnimationCurve _currentCurve;

    /// <summary>
    /// Copies the editor settings only. Runtime state such as the phase, the power and the
    /// collected materials is left as it is.
    /// </summary>
    public void CopyFrom(FaceFlash orig)
    {
        MaxFlashIntensity = orig.MaxFlashIntensity;
        FlashColor = orig.FlashColor;
        TimeForStartFlash = orig.TimeForStartFlash;
        StartCurve = orig.StartCurve;
        WithMiddleFlash = orig.WithMiddleFlash;
        PeriodForMiddleFlash = orig.PeriodForMiddleFlash;
        MiddleCurve = orig.MiddleCurve;
        TimeForEndFlash = orig.TimeForEndFlash;
        EndCurve = orig.EndCurve;
    }

    public void FireStart(Transform weaponOwnerTransform)
    {
        // The curve is copied so that moving its first key does not change the StartCurve asset.
        _currentCurve = new AnimationCurve(StartCurve.keys);
        _currentCurve.MoveKey(0, new Keyframe(0, _currentPower, 0, 1));
        // The curve above has already captured the old power. Clearing here then resets the power
        // to 0 and releases the old materials before new ones are gathered.
        if (_state != StateOfFlash.NULL)
            ClearFlashedObjects();
        _startTimeEffect = TimeForStartFlash;
        _state = StateOfFlash.START;
        SetFlashedObjects(weaponOwnerTransform);
    }
    
    public void FireEnd()
    {
        // When no flash is running this does nothing, so calling FireEnd twice or without a
        // FireStart is harmless.
        if (_state != StateOfFlash.NULL)
        {
            _state = StateOfFlash.END;
            _startTimeEffect = TimeForEndFlash;
            _currentCurve = new AnimationCurve(EndCurve.keys);
            if (_objectsThatShowFlashFaces != null)
            {
                // The END curve starts at the current power, so ending mid-START fades from
                // wherever the flash had reached.
                Keyframe key = new Keyframe(0, _currentPower ,1, 0);
                _currentCurve.MoveKey(0, key);
            }
            else
            {
                _currentCurve.MoveKey(0, new Keyframe(0, 1, 1, 0));
            }

        }
    }

    public void SetFlashedObjects(Transform weaponOwnerTransform)
    {
        // The colour set here uses _currentPower. After a restart it is 0 from
        // ClearFlashedObjects, so faces start dark and the START curve brings them up.
        _objectsThatShowFlashFaces = new List<Material>();
        Color startColor = FlashColor * MaxFlashIntensity * _currentPower;
        if (weaponOwnerTransform != null)
        {
            foreach (Renderer renderer in weaponOwnerTransform.GetComponentsInChildren<Renderer>())
            {
                // Only materials whose shader declares _FacesFlashColor are tracked. Renderers
                // without that property are left untouched.
                if (renderer.material != null
                    && renderer.material.HasProperty("_FacesFlashColor"))
                {
                    _objectsThatShowFlashFaces.Add(renderer.material);
                    renderer.material.SetColor("_FacesFlashColor", startColor);
                    List<string> keywords = new List<string>(renderer.material.shaderKeywords);
                    // Enabling and disabling are done by swapping this pair of shader keywords.
                    // ClearFlashedObjects performs the reverse swap.
                    keywords.Add(@"FACES_FLASH_ENABLED");
                    keywords.Remove(@"FACES_FLASH_DISABLED");
                    renderer.material.shaderKeywords = keywords.ToArray();
                }
            }
        }
    }

    private void ClearFlashedObjects()
    {
        if (_objectsThatShowFlashFaces != null)
        {
            // Power is zeroed before the colour is computed, so every released material is left
            // with a black flash colour.
            _currentPower = 0f;
            Color startColor = FlashColor * MaxFlashIntensity * _currentPower;
            foreach (Material material in _objectsThatShowFlashFaces)
            {
                if (material != null)
                {
                    material.SetColor("_FacesFlashColor", startColor);
                    List<string> keywords = new List<string>(material.shaderKeywords);
                    keywords.Remove(@"FACES_FLASH_ENABLED");
                    keywords.Add(@"FACES_FLASH_DISABLED");
                    material.shaderKeywords = keywords.ToArray();
                }
            }
            _objectsThatShowFlashFaces.Clear();
            _objectsThatShowFlashFaces = null;
        }
    }

    private void SetFaceFlashColorToMaterials(float maxTime, float currentTime)
    {
        if (_objectsThatShowFlashFaces != null)
        {
            // Progress runs from 0 to 1 as the phase elapses. For example, with maxTime 0.05 and
            // 0.02 seconds left, (0.05 − 0.02) / 0.05 = 0.6 is sampled.
            _currentPower = _currentCurve.Evaluate((maxTime - currentTime) / maxTime);
            Color startColor = FlashColor * MaxFlashIntensity * _currentPower;
            foreach (Material material in _objectsThatShowFlashFaces)
            {
                material.SetColor("_FacesFlashColor", startColor);
            }
        }
    }

    void Update()
    {
        
        if (_state != StateOfFlash.NULL)
        {

            // The countdown happens before the switch, so a phase that ends this frame changes
            // state without writing a colour this frame.
            _startTimeEffect-= Time.deltaTime;
            switch (_state)
            {
                case StateOfFlash.START:
                    if (_startTimeEffect < 0)
                    {
                        if (WithMiddleFlash)
                        {
                            // MIDDLE has no exit of its own. It repeats every PeriodForMiddleFlash
                            // until FireEnd or FireStart is called.
                            _startTimeEffect = PeriodForMiddleFlash;
                            _state = StateOfFlash.MIDDLE;
                            _currentCurve = new AnimationCurve(MiddleCurve.keys);
                        }
                        else
                        {
                            _startTimeEffect = TimeForStartFlash;
                            _state = StateOfFlash.END;
                            _currentCurve = new AnimationCurve(EndCurve.keys);
                        }
                        
                    }
                    else
                    {
                        SetFaceFlashColorToMaterials(TimeForStartFlash, _startTimeEffect);
                    }
                    break;
                case StateOfFlash.MIDDLE:
                    if (_startTimeEffect < 0)
                    {
                        // Wrapping the timer makes the middle curve replay from its start on each
                        // period.
                        _startTimeEffect = PeriodForMiddleFlash;
                    }
                    SetFaceFlashColorToMaterials(PeriodForMiddleFlash, _startTimeEffect);
                    break;
                case StateOfFlash.END:
                    if (_startTimeEffect < 0)
                    {
                        // Only here does the flash finish on its own: the state returns to NULL
                        // and the materials are reset and released.
                        _startTimeEffect = 0;
                        _state = StateOfFlash.NULL;
                        ClearFlashedObjects();
                    }
                    else
                    {
                        SetFaceFlashColorToMaterials(TimeForEndFlash, _startTimeEffect);
                    }

                    break;

            }

        }
    }
}
