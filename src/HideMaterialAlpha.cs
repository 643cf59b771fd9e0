/*
 * Fades the _AlphaValue float of up to two materials loaded by path between HiddenAlpha and
 * VisibleAlpha. Hide or Show restarts the timer, and Update moves alpha linearly until the fade
 * finishes, then sets HalfWay to stop.
 */
using UnityEngine;

public class HideMaterialAlpha : MonoBehaviour {
    #region Control Variables

    /// <summary>
    /// Duration of a fade in seconds, not a rate.
    /// </summary>
    public float Speed = 1f;

    public float HiddenAlpha;
    public float VisibleAlpha;
    public string MaterialResource1;
    public string MaterialResource2;
    /// <summary>
    /// True once the current fade has finished; setting it from outside halts Update's changes.
    /// </summary>
    public bool HalfWay;

    private Material _material1;
    private Material _material2;

    private float _delta;

    /// <summary>
    /// Starts hidden with HalfWay false, so the first frames fade from visible to hidden without
    /// any call.
    /// </summary>
    private bool _isHidden = true;

    private void OnDestroy()
    {
        _material1 = null;
        _material2 = null;
    }

    #endregion
    #region Gameobeject control

    public void Hide()
    {
        _isHidden = true;
        HalfWay = false;
        _delta = 0f;
    }

    public void Show()
    {
        _isHidden = false;
        HalfWay = false;
        _delta = 0f;
    }

    #endregion
    #region Functions

    public void SetAlpha(float alpha_color)
    {
        if (_material1 != null)
        {
            _material1.SetFloat("_AlphaValue", alpha_color);
        }
        if (_material2 != null)
        {
            _material2.SetFloat("_AlphaValue", alpha_color);
        }
    }

    #endregion
    private void Awake()
    {
        // A material is loaded only when its path is not empty; SetAlpha skips any slot left null.
        if (MaterialResource1 != string.Empty)
        {
            _material1 = Utils.LoadAssetByPath(MaterialResource1) as Material;
        }
        if (MaterialResource2 != string.Empty)
        {
            _material2 = Utils.LoadAssetByPath(MaterialResource2) as Material;
        }
    }

    private void Update()
    {
        if (!HalfWay)
        {
            // Material1 may be unset; the read is overwritten anyway, and a null material is
            // skipped here.
            float alfa = _material1 != null ? _material1.GetFloat("_AlphaValue") : HiddenAlpha;
            _delta += Time.deltaTime;
            if (_isHidden)
            {
                // Linear fade. With Visible 1, Hidden 0 and Speed 2, at _delta 0.5 the alpha is
                // 1-0.5/2=0.75. Past Speed it clamps to the target.
                alfa = VisibleAlpha - ((VisibleAlpha - HiddenAlpha) * _delta) / Speed;
                if (_delta > Speed)
                {
                    HalfWay = true;
                    alfa = HiddenAlpha;
                }
            }
            else
            {
                alfa = HiddenAlpha + ((VisibleAlpha - HiddenAlpha) * _delta) / Speed;
                if (_delta > Speed)
                {
                    HalfWay = true;
                    alfa = VisibleAlpha;
                }
            }
            SetAlpha(alfa);
        }
    }
}
