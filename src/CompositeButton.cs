/*
 * Drives a button built from two child groups, one shown while untapped and one while tapped, each
 * made of edge and center sprites and a caption. Awake finds the UIButton, the collider and the
 * named child sprites. Start hooks pointer input so presses and drags switch to the tapped group
 * and releases switch back. Blink makes the button alternate between the groups every quarter
 * second from Update until it is clicked or Blink(false) is called. SetCaptionText writes the same
 * text to both captions, and OnDestroy destroys the child sprite objects that Awake found.
 */
using UnityEngine;

// CompositeButton also ideally should inherit from tk2dButton but because of some bugs we chose not to use it!
public class CompositeButton : MonoBehaviour 
{
#region Original Variables
    public               float      EdgeWidth;
    public               float      Width;
    public               float      Height;
    public               string     CaptionText = string.Empty;
    public               bool       ShouldLocalizeCaption = true;
    public               float      CaptionSize = 10;
    public               Color      CaptionUntappedColor = Color.black;
    public               Color      CaptionTappedColor = Color.black;
    public               string     CaptionFontTexturePath = string.Empty;
    public               TextAsset  CaptionFont;
    public               Material   CaptionFontMaterial;
    public               string     UntappedEdgeTexturePath = string.Empty;
    public               string     UntappedCenterTexturePath = string.Empty;
    public               string     TappedEdgeTexturePath = string.Empty;
    public               string     TappedCenterTexturePath = string.Empty;
    public               Vector2    EdgeBleedCompensation = Vector2.zero;
    public               Vector2    CenterBleedCompensation = Vector2.zero;
    public               bool       ShowGizmoFrame = true;
    private              bool       _wasInitialized;
#endregion
#region Runtime Variables
    private              UIButton   _button;
    private              BoxCollider _boxCollider;
    private              GameObject _untapped;
    private              GameObject _tapped;
    private              PackedSprite _untappedLeftEdge;
    private              PackedSprite _untappedRightEdge;
    private              PackedSprite _untappedCenter;
    private              SpriteText _untappedCaption;
    private              PackedSprite _tappedLeftEdge;
    private              PackedSprite _tappedRightEdge;
    private              PackedSprite _tappedCenter;
    private              SpriteText _tappedCaption;
    private              bool       _blinking;
    private              bool       _blinkOn;
    private              float      _blinkTimer;

    private const float  BLINK_PERIOD = 0.25f;

#endregion

    /// <summary>
    /// True when the caption text is neither null nor empty.
    /// </summary>
    private bool UsingCaption
    {
        get { return !string.IsNullOrEmpty(CaptionText); }
    }

#region Init
	// Use this for initialization
    void Awake()
    {
        _button     = gameObject.GetComponent<UIButton>();
        _boxCollider = gameObject.GetComponent<BoxCollider>();
        // The child groups are found by the fixed names __untapped and __tapped, and each group's
        // sprites by names prefixed with that state.
        var untapped    = Utils.FindTransform(transform, "__untapped");
        var tapped      = Utils.FindTransform(transform, "__tapped");
        var untappedOk  = false;
        var tappedOk    = false;

        if (untapped != null)
        {
            _untapped               = untapped.gameObject;
            _untappedLeftEdge       = Utils.FindComponent<PackedSprite>(_untapped, "__untappedLeft", true);
            _untappedRightEdge      = Utils.FindComponent<PackedSprite>(_untapped, "__untappedRight", true);
            _untappedCenter         = Utils.FindComponent<PackedSprite>(_untapped, "__untappedCenter", true);

            _untappedCaption        = Utils.FindComponent<SpriteText>(_untapped, "__untappedCaption", true);
            // A state counts as complete with both edge sprites or with a center sprite.
            untappedOk              = ((_untappedLeftEdge != null) && (_untappedRightEdge != null)) || (_untappedCenter != null);
        }

        if (tapped != null)
        {
            _tapped                 = tapped.gameObject;
            _tappedLeftEdge         = Utils.FindComponent<PackedSprite>(_tapped, "__tappedLeft", true);
            _tappedRightEdge        = Utils.FindComponent<PackedSprite>(_tapped, "__tappedRight", true);
            _tappedCenter           = Utils.FindComponent<PackedSprite>(_tapped, "__tappedCenter", true);

            _tappedCaption          = Utils.FindComponent<SpriteText>(_tapped, "__tappedCaption", true);
            tappedOk                = ((_tappedLeftEdge != null) && (_tappedRightEdge != null)) || (_tappedCenter != null);
        }

        if ((_button == null) || (_boxCollider == null) || (_untapped == null) || (_tapped == null)
        ||  !untappedOk                                 || tappedOk)
        {
            return;
        }
    }

    void Start()
    {
        // Replace shaders right after instantiation so that shaders in editor are not broken.
        if (!GameplayRoot.Exists())
        {
            Shader tintShader = Shader.Find("ckz2/UI-Animated-Per Vertex Hightlight");

            if (tintShader != null)
            {
                // Only the sprites under the untapped group get the tint shader.
                PackedSprite[] pcomps = _untapped.GetComponentsInChildren<PackedSprite>();

                foreach (var pcomp in pcomps)
                {
                    pcomp.renderer.material.shader = tintShader;
                }
            }
        }

        // Using a delegate instead of overriding the SendMessage because the button component
        // doesn't have a valid reference during OnInit()
        EZInputDelegate press = (ref POINTER_INFO ptr) =>
        {
            // PRESS and MOVE show the tapped look, and a DRAG does so only when it no longer
            // counts as a tap. Release, tap and pointer-off events return to the untapped look.
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.PRESS:
                case POINTER_INFO.INPUT_EVENT.MOVE:
                    ShowTappedState(true);
                    break;
                case POINTER_INFO.INPUT_EVENT.DRAG:
                    if (!ptr.isTap)
                    {
                        ShowTappedState(true);
                    }
                    break;
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                    ShowTappedState(false);
                    break;
            }
        };

        // Add our delegates
        _button.AddInputDelegate(press);

        // presumably, if a button is clicked it won't be blinking
        GUIUtils.HookButton(_button, () => _blinking = false, false);
        
        // Start in untapped state
        ShowTappedState(false);
    }
    #endregion

    #region Caption Management
    /// <summary>
    /// Writes the literal text to both captions after destroying any LocalizationComponent on them.
    /// Destroy takes effect at the end of the frame, not at once.
    /// </summary>
    public void SetCaptionText(string newText)
    {
        if (_tappedCaption != null)
        {
            var locComp = _tappedCaption.GetComponent<LocalizationComponent>();

            if (locComp != null)
            {
                Destroy(locComp);
            }

            _tappedCaption.Text     = newText;
        }

        if (_untappedCaption != null)
        {
            var locComp = _untappedCaption.GetComponent<LocalizationComponent>();

            if (locComp != null)
            {
                Destroy(locComp);
            }

            _untappedCaption.Text   = newText;
        }
    }
    #endregion

    #region State Management
    /// <summary>
    /// While the button object is active, exactly one group is shown. When the object is inactive,
    /// both groups are switched off.
    /// </summary>
    private void ShowTappedState(bool tapped)
    {
        if ((_tapped != null) && (_untapped != null))
        {
            _tapped.SetActive(gameObject.activeSelf && tapped);
            _untapped.SetActive(gameObject.activeSelf && !tapped);
        }
    }
#endregion

#region Blink Methods
    /// <summary>
    /// Starting sets the timer to 0 so the first Update toggles at once. Stopping restores the
    /// untapped look immediately.
    /// </summary>
    public void Blink(bool active)
    {
        _blinking = active;

        if (_blinking)
        {
            _blinkTimer = 0;
        }
        else
        {
            ShowTappedState(false);
        }
    }
#endregion

#region Internals
	// Update is called once per frame
	void Update ()
    {
        if (_blinking)
        {
            UpdateBlinking();
        }
	}

    void UpdateBlinking()
    {
        // The timer counts down from BLINK_PERIOD, and each expiry flips the shown state, so a
        // full tapped and untapped cycle takes 0.5 s. _blinkOn keeps its last value between blink
        // runs.
        _blinkTimer -= Time.deltaTime;

        if (_blinkTimer <= 0)
        {
            _blinkTimer = BLINK_PERIOD;
            _blinkOn    = !_blinkOn;
            
            ShowTappedState(_blinkOn);
        }
    }
    #endregion

    #region Cleanup

    void OnDestroy()
    {
        // Released allocated and initialized variables
        // Only clean up after the original stuff. Clones that were spawned with the initialize function
        // clean themselves up since the editor needs sprites sometimes even after the class gets destroyed.
        if (_untappedLeftEdge != null)
        {
            Destroy(_untappedLeftEdge.gameObject);
            _untappedLeftEdge   = null;
        }

        if (_untappedRightEdge != null)
        {
            Destroy(_untappedRightEdge.gameObject);
            _untappedRightEdge  = null;
        }

        if (_untappedCenter != null)
        {
            Destroy(_untappedCenter.gameObject);
            _untappedCenter     = null;
        }

        if (_tappedLeftEdge != null)
        {
            Destroy(_tappedLeftEdge.gameObject);
            _tappedLeftEdge     = null;
        }

        if (_tappedRightEdge != null)
        {
            Destroy(_tappedRightEdge.gameObject);
            _tappedRightEdge    = null;
        }

        if (_tappedCenter != null)
        {
            Destroy(_tappedCenter.gameObject);
            _tappedCenter       = null;
        }
    }

    #endregion
}
