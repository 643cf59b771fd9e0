/*
 * Drives a CompositeFrame on the same GameObject as a horizontal fill bar. SetValue resizes the
 * frame to a fraction of a maximum width and shifts it so its left edge stays put. After the
 * frame's own layout, UpdateSizesAndPositions refits the side and center pieces for short fills.
 */
using UnityEngine;

public class CompositeProgressBar : MonoBehaviour
{

    CompositeFrame _frame;

    void Awake()
    {
        // Requires a CompositeFrame on this GameObject; width, SetValue and
        // UpdateSizesAndPositions all read _frame.
        _frame = GetComponent<CompositeFrame>();
    }

    void Update()
    {

    }

    public float width
    {
        get
        {
            return _frame.width;
        }
    }

    public void SetValue(float v, float maxWidth)
    {
        var pos = transform.localPosition;
        // With maxWidth 200 and v 0.25, the frame is 50 wide at x = -75, so its left edge stays at
        // -100.
        pos.x = -1 * maxWidth / 2 + v * maxWidth / 2;
        transform.localPosition = pos;

        _frame.SetWidth(maxWidth * v);
        UpdateSizesAndPositions();
    }

    public void UpdateSizesAndPositions()
    {

        var leftTop_height = _frame.leftTop.height;
        var leftBottom_height = _frame.leftBottom.height;

        var rightTop_height = _frame.rightTop.height;
        var rightBottom_height = _frame.rightBottom.height;

        var top_height = _frame.top.height;
        var bottom_height = _frame.bottom.height;

        // Each cap is held to half the bar width and the center is never negative. Once the bar is
        // narrower than both caps, the caps split it and the center gets zero width.
        _frame.left.SetSize(Mathf.Min(width / 2, _frame.left.width), _frame.height - leftTop_height - leftBottom_height);
        _frame.left.SetPosition(-width / 2 + _frame.left.width / 2, (leftBottom_height - leftTop_height) / 2, 0);
        var left_width = _frame.left.width;

        _frame.right.SetSize(Mathf.Min(width / 2, _frame.right.width), _frame.height - rightTop_height - rightBottom_height);
        _frame.right.SetPosition(width / 2 - _frame.right.width / 2, (rightBottom_height - rightTop_height) / 2, 0);
        var right_width = _frame.right.width;

        _frame.center.SetSize(Mathf.Max(0, width - left_width - right_width), _frame.height - top_height - bottom_height);
        _frame.center.SetPosition((left_width - right_width) / 2, (bottom_height - top_height) / 2, 0);
    }
}
