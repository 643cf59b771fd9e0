/*
 * Shrinks a SpriteText so that its text fits within maxWidth and maxHeight, and never enlarges it.
 * TextScale records the starting character size once in Init. TextAutoScale runs Scale on its
 * first Update, or on enable after reloading the localized string.
 */
using Zenmetor.Localization;

public class TextScale : UnityEngine.MonoBehaviour
{
    protected SpriteText _spriteText;
    protected bool _isInit;
    protected bool _scaled;

    public float maxWidth = 1000.0f;
    public float maxHeight = 1000.0f;
    public bool showGizmoFrame = true;

    float _startSize = 100;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        // The guard lets both Awake and Scale call Init, and the start size is captured only the
        // first time.
        if (!_isInit)
        {
            _spriteText = GetComponent<SpriteText>();

            _startSize = _spriteText.characterSize;

            _isInit = true;
        }
    }

    public void Scale()
    {
        Init();

        _scaled = true;

        // Measuring from the recorded start size stops repeated calls from shrinking the text
        // further each time.
        _spriteText.SetCharacterSize(_startSize);
        float scale = 1.0f;

        // scale to fit width
        if (_spriteText.TotalWidth != 0.0f)
            scale = UnityEngine.Mathf.Min(scale, maxWidth / _spriteText.TotalWidth);

        // get new height
        int lines = _spriteText.GetDisplayLineCount();
        // Height is the distance between the unclipped top-left and bottom-right corners; a zero
        // width or height is skipped to avoid dividing by zero.
        float height = _spriteText.UnclippedTopLeft.y - _spriteText.UnclippedBottomRight.y;
        // scale to fit size
        if (height != 0.0f)
        {
            // Both limits are measured at the start size, and the smaller ratio wins. Width 1500
            // against 1000 gives 0.667, height 600 against 1000 keeps 0.667, so a size of 100
            // becomes about 66.7.
            scale = UnityEngine.Mathf.Min(scale, maxHeight / height);
        }

        if (scale < 1.0f)
        {
            _spriteText.SetCharacterSize(_spriteText.characterSize * scale);
        }
    }
}

public class TextAutoScale : TextScale
{
    void Update()
    {
        if (!_scaled)
        {
            Scale();
        }
    }

    void OnEnable()
    {
        // Needs Init to have set _spriteText. The string is fetched by the LocalizationComponent
        // id and then rescaled; without that component nothing changes.
        if (_isInit && !_scaled)
        {
            LocalizationComponent comp = transform.GetComponent<LocalizationComponent>();

            if (comp != null)
            {
                _spriteText.Text = Strings.GetString(comp.Id);

                Scale();
            }
        }
    }
}
