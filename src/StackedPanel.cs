/*
 * Wraps one PanelStack row: it instantiates the row prefab as its child and runs the row's UIPanel
 * through entry and dismissal. state goes to In when MoveIn starts, On when the entry transition
 * ends and Out when MoveOut starts. When the dismissal ends, the owner is notified and this
 * GameObject is destroyed.
 */
using UnityEngine;

public class StackedPanel : MonoBehaviour
{

    public enum State
    {
        None = 0, In = 1, On = 2, Out = 3
    }

    public State state = State.None;

    public delegate void DismissedDelegate(); 
    public DismissedDelegate dismissedDelegate;

    /// <summary>
    /// Must match transitions on the row's UIPanel, since their end events drive the state changes.
    /// </summary>
    static string FORWARD_TRANSITION_NAME = "Bring In Forward";
    static string BACKWARD_TRANSITION_NAME = "Dismiss Forward";

    private GameObject _instance;
    private UIPanel _uiPanel;

    public void Init(GameObject prototype, PanelStack.InitializerDelegate lineInitializer)
    {
        _instance = Instantiate(prototype) as GameObject;
        // The initializer fills the fresh instance before it is reparented and its UIPanel is
        // looked up.
        lineInitializer(_instance);
        Transform instanceTransform = _instance.transform;

        instanceTransform.parent = this.transform;
        instanceTransform.localPosition = Vector3.zero;

        _uiPanel = _instance.GetComponentInChildren<UIPanel>();
    }

    public void MoveIn()
    {
        state = State.In;
        _uiPanel.GetTransition(FORWARD_TRANSITION_NAME).AddTransitionEndDelegate(OnMovedIn);
        _uiPanel.BringIn();
    }

    private void OnMovedIn(EZTransition transition)
    {
        state = State.On;
        _uiPanel.GetTransition(FORWARD_TRANSITION_NAME).RemoveTransitionEndDelegate(OnMovedIn);
    }

    public void MoveOut()
    {
        if (state == State.On)
        {
            state = State.Out;
            _uiPanel.GetTransition(BACKWARD_TRANSITION_NAME).AddTransitionEndDelegate(OnMovedOut);
            _uiPanel.Dismiss();
        }
     }

    private void OnMovedOut(EZTransition transition)
    {
        // The handler and delegate are cleared so each fires once. Destroy removes this object,
        // and the child row with it, at the end of the frame.
        _uiPanel.GetTransition(BACKWARD_TRANSITION_NAME).RemoveTransitionEndDelegate(OnMovedOut);
 
        if (dismissedDelegate != null)
        {
            dismissedDelegate();
            dismissedDelegate = null;
        }

        Destroy(this.gameObject);
    }
}
