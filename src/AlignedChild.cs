/*
 * Marks an object for horizontal layout by a parent and reports its width: the text's total width
 * if a text component exists, else the sprite's width, else zero.
 */
using UnityEngine;

public class AlignedChild : MonoBehaviour
{
    private SpriteRoot _spriteRoot;
    private SpriteText _spriteText;

    public bool ShouldBeLocalizedExternally = false;
    
    private void Awake()
    {
        _spriteRoot = GetComponent<SpriteRoot>();
        _spriteText = GetComponent<SpriteText>();
    }
    
    public float GetWidth()
    {
        if (_spriteText != null)
            return _spriteText.TotalWidth;
        else if (_spriteRoot != null)
            return _spriteRoot.width;
        else
            return 0;
    }
}
