/*
 * Lets controller buttons move a UISlider. SetElementControl tints the knob red and
 * ClearElementControl tints it white. TickElementControl moves the slider one step for each action
 * whose button state holds and whose GoToIndex equals both its ParentIndex and the increase or
 * decrease index. SimulateSlide changes the value between a press event and a drag event sent to
 * the knob.
 */
using System;

public class SliderControlledElement : BaseControlledElement
{
    private UISlider _slider;
    private UIScrollKnob _knob;

    public float Speed = 0.2f;

    private string _increaseIndex = string.Empty;
    private string _decreaseIndex = string.Empty;

    public SliderControlledElement(UISlider slider)
    {
        _slider = slider;

        // The knob is fetched once here; a null slider leaves both fields null, and SimulateSlide
        // then does nothing.
        if (_slider != null && _knob == null)
        {
            _knob = _slider.GetKnob();
        }

        Actions = new System.Collections.Generic.List<ControlledActions>();
    }

    public void SetIncreaseActions(string nameIndex)
    {
        _increaseIndex = nameIndex;
    }

    public void SetDecreaseActions(string nameIndex)
    {
        _decreaseIndex = nameIndex;
    }

    public override UnityEngine.Transform CurrentTransform
    {
        get
        {
            return _slider.transform;
        }
    }

    public override bool IsAlive
    {
        get
        {
            // The element counts as alive only while it has a slider, whereas IsActive always
            // returns true.
            return _slider != null;
        }
    }

    public override bool IsActive
    {
        get
        {
            return true;
        }
    }

    public override void SetElementControlAndDoAction()
    {
    }

    public override void SetElementControl()
    {
        if (_knob != null)
        {
            _knob.renderer.material.SetColor("_Color", UnityEngine.Color.red);
        }
    }

    public override void ClearElementControl()
    {
        if (_knob != null)
        {
            _knob.renderer.material.SetColor("_Color", UnityEngine.Color.white);
        }
    }

    public void SimulateSlide(bool increase)
    {
        if (_slider != null)
        {
            POINTER_INFO curPOINTER_INFO = new POINTER_INFO();

            curPOINTER_INFO.evt = POINTER_INFO.INPUT_EVENT.PRESS;
            curPOINTER_INFO.targetObj = _knob;
            if (_knob != null)
            {
                _knob.OnInput(ref curPOINTER_INFO);
            }

            // Each step is fixedDeltaTime times Speed; with 0.02 and 0.2, every tick moves the
            // value by 0.004, and the sign follows increase.
            _slider.Value += UnityEngine.Time.fixedDeltaTime * Speed * (increase ? 1f : -1f);

            curPOINTER_INFO.evt = POINTER_INFO.INPUT_EVENT.DRAG;
            if (_knob != null)
            {
                _knob.OnInput(ref curPOINTER_INFO);
            }
        }
    }

    public override void TickElementControl()
    {
        foreach (ControlledActions curAction in Actions)
        {
            if (Singleton.ControllerManager.GetButtonActionState(curAction.Type, curAction.State))
            {
                // Increase is tested first, so if both indexes equal the same GoToIndex, the
                // slider only increases.
                if (curAction.GoToIndex == _increaseIndex && curAction.GoToIndex == curAction.ParentIndex)
                {
                    SimulateSlide(true);
                }
                else
                    if (curAction.GoToIndex == _decreaseIndex && curAction.GoToIndex == curAction.ParentIndex)
                {
                    SimulateSlide(false);
                }
            }
        }
    }
}
