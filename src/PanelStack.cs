/*
 * Shows a stack of panel rows that arrive from a queue and leave oldest first. QueueLine stores an
 * initializer. Each Update turns the next one into a StackedPanel built from rowPrefab, appends it
 * to _lines and starts its entry. Once the queue is empty, Update dismisses the oldest row. Rows
 * sit verticalStep apart, and Scroll shifts them all to make room before a row is added or after
 * one leaves. StackedPanel reports a finished dismissal through its delegate, which removes the
 * front row.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelStack : MonoBehaviour
{
    public GameObject rowPrefab;
    public float verticalStep;

    public enum LinesAddition
    {
        /// <summary>
        /// Parallel starts the next queued row while the newest is still coming in; Sequential
        /// waits for it.
        /// </summary>
        Parallel, Sequential
    }
    public LinesAddition linesAddition;

    public enum AddLinesAt
    {
        Top, Bottom
    }
    public AddLinesAt addLinesAt;

    public enum ScrollWhen
    {
        BeforeAddingLine, AfterDismissingLine
    }
    public ScrollWhen scrollWhen;

    public delegate void InitializerDelegate(GameObject panel);
    private List<InitializerDelegate> _queue = new List<InitializerDelegate>();

    //  Front line is the last, hinder line shows out first.
    private List<StackedPanel> _lines = new List<StackedPanel>();

    public void QueueLine(InitializerDelegate lineInitializer)
    {
        _queue.Add(lineInitializer);
    }

    void Awake()
    {
    }

    private bool IsLineComing()
    {
        return (_lines.Count > 0) && (_lines[_lines.Count - 1].state == StackedPanel.State.In);
    }

    private bool IsLineQueued()
    {
        return (_queue.Count > 0);
    }

    private InitializerDelegate PopQueued()
    {
        InitializerDelegate result = null;
        if (_queue.Count > 0)
        {
            result = _queue[0];
            _queue.RemoveAt(0);
        }
        return result;
    }

    private Vector3 CalcNewLinePlace(StackedPanel textLine)
    {
        Vector3 desPosition = Vector3.zero;
        // The first row goes at the origin, and each later row goes one step past the newest.
        if (_lines.Count > 0)
        {
            switch (addLinesAt)
            {
                case AddLinesAt.Bottom:
                    desPosition += _lines[_lines.Count - 1].transform.localPosition + new Vector3(0, -verticalStep, 0); 
                    break;
                case AddLinesAt.Top:
                    desPosition += _lines[_lines.Count - 1].transform.localPosition + new Vector3(0, verticalStep, 0);
                    break;
            }

        }
        return desPosition;
    }

    private void StartLineComing(InitializerDelegate lineInitializer)
    {
        GameObject textLine = new GameObject("__textLine");
        StackedPanel stackedPanel = textLine.AddComponent<StackedPanel>();
        stackedPanel.Init(rowPrefab, lineInitializer);

        // Runs before the place is computed. With Bottom and step 20, a row at 0 moves to 20 and
        // the new row lands at 0.
        if (scrollWhen == PanelStack.ScrollWhen.BeforeAddingLine)
            Scroll(verticalStep);

        Transform textLineTransform = textLine.transform;
        textLineTransform.parent = this.transform;
        textLineTransform.localPosition = CalcNewLinePlace(stackedPanel);
        _lines.Add(stackedPanel);
        stackedPanel.MoveIn();
    }

    private bool IsLineDismissing()
    {
        return (_lines.Count > 0) && (_lines[0].state == StackedPanel.State.Out);
    }

    private bool IsShowingLines()
    {
        return (_lines.Count > 0);
    }

    private void StartDismissingLine()
    {
        if (_lines.Count > 0)
        {
            // MoveOut does nothing unless the oldest row has finished coming in.
            _lines[0].MoveOut();
            _lines[0].dismissedDelegate += new StackedPanel.DismissedDelegate(OnLineDismissed);
        }
    }

    private void Scroll(float dy)
    {
        Vector3 move = Vector3.zero;
        // Rows move away from the side new rows are added on.
        switch (addLinesAt)
        {
            case AddLinesAt.Top: 
                move = new Vector3(0, -dy, 0);
                break;
            case AddLinesAt.Bottom:
                move = new Vector3(0, dy, 0);
                break;
        }
        Transform parent = this.transform;
        foreach (StackedPanel line in _lines)
        {
            line.transform.Translate(move, parent);
        }
    }

    private void OnLineDismissed()
    {
        // The dismissed row is the front one, since only _lines[0] is ever dismissed.
        _lines.RemoveAt(0);

        if (scrollWhen == PanelStack.ScrollWhen.AfterDismissingLine)
            Scroll(verticalStep);
   }

    void Update()
    {
        // While rows are queued, one is added whenever allowed; when the queue is empty, the
        // oldest row is dismissed, one at a time.
        if (IsLineComing())
        {
            if (linesAddition == LinesAddition.Parallel)
            {
                if (IsLineQueued())
                {
                    StartLineComing(PopQueued());
                }
            }
        }
        else if (!IsLineDismissing())
        {
            if (IsLineQueued())
            {
                StartLineComing(PopQueued());
            }
            else
            {
                if (IsShowingLines())
                {
                    StartDismissingLine();
                }
            }
        }
    }
}
