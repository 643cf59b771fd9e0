/*
 * Eases the alpha of a UIButton or a SpriteText on the same object toward a hidden or visible
 * value after Hide or Show is called. For buttons it also turns an attached BoxCollider off while
 * hiding and on while showing, so the element only takes input when shown. Nothing moves until one
 * of those two calls sets _inMoving.
 */
using UnityEngine;

public class MapsScreen_HAlpha : MonoBehaviour
{
    #region Control Variables

    /// <summary>
    /// Lerp factor per second; Speed*deltaTime is the fraction of the remaining gap closed each
    /// frame.
    /// </summary>
    public float Speed = 1f;

    public float HiddenAlpha;
    public float VisibleAlpha;
    /// <summary>
    /// Chooses whether the SpriteText or the UIButton colour is faded; only the chosen component
    /// must exist.
    /// </summary>
    public bool IsText;
    private bool _inMoving;

    private UIButton _image;
    private SpriteText _text;
    private BoxCollider _box;

    private bool _isHidden = true;
    #endregion
    #region Gameobeject control

    public void Hide()
    {
        _isHidden = true;
        _inMoving = true;
    }

    public void Show()
    {
        _isHidden = false;
        _inMoving = true;
    }

    #endregion

    private void Awake()
    {
        _text = transform.GetComponent<SpriteText>();
        _image = transform.GetComponent<UIButton>();
        _box = transform.GetComponent<BoxCollider>();
        if (_box != null)
        {
            // The collider starts disabled, so the element ignores input until Show runs.
            _box.enabled = false;
        }
    }

    private void Update()
    {
        if (_inMoving)
        {
            Color newColor = new Color();
            if (_isHidden)
            {
                if (!IsText)
                {
                    newColor = _image.color;
                    // Lerp on Vector3.one*a with .x acts as a scalar lerp whose factor is clamped
                    // to 0..1. With a 1, target 0, Speed 5 and a 0.02 s frame, the factor is 0.1
                    // and alpha becomes 0.9.
                    newColor.a = Vector3.Lerp(Vector3.one * newColor.a, Vector3.one * HiddenAlpha, Speed * Time.deltaTime).x;
                    // The eased approach never lands exactly, so within 0.05 of the target it
                    // snaps there and stops moving.
                    if (Mathf.Abs(newColor.a - HiddenAlpha) < 0.05)
                    {
                        newColor.a = HiddenAlpha;
                        _inMoving = false;
                    }
                    _image.SetColor(newColor);
                    if (_box != null)
                    {
                        _box.enabled = false;
                    }
                }
                else
                {
                    newColor = _text.color;
                    newColor.a = Vector3.Lerp(Vector3.one * newColor.a, Vector3.one * HiddenAlpha, Speed * Time.deltaTime).x;
                    if (Mathf.Abs(newColor.a - HiddenAlpha) < 0.05)
                    {
                        newColor.a = HiddenAlpha;
                        _inMoving = false;
                    }
                    _text.SetColor(newColor);
                }
            }
            else
            {
                if (!IsText)
                {
                    newColor = _image.color;
                    newColor.a = Vector3.Lerp(Vector3.one*newColor.a, Vector3.one*VisibleAlpha, Speed*Time.deltaTime).x;
                    if (Mathf.Abs(newColor.a - VisibleAlpha) < 0.05)
                    {
                        newColor.a = VisibleAlpha;
                        _inMoving = false;
                    }
                    _image.SetColor(newColor);
                    if (_box != null)
                    {
                        // The collider is enabled on the first showing frame, before the fade-in
                        // completes.
                        _box.enabled = true;
                    }
                }
                else
                {
                    newColor = _text.color;
                    newColor.a = Vector3.Lerp(Vector3.one * newColor.a, Vector3.one * VisibleAlpha, Speed * Time.deltaTime).x;
                    if (Mathf.Abs(newColor.a - VisibleAlpha) < 0.05)
                    {
                        newColor.a = VisibleAlpha;
                        _inMoving = false;
                    }
                    _text.SetColor(newColor);
                }
            }
        }

    }

}
