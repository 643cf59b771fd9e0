/*
 * Draws a row of maxValue slot objects centered on this object, spaced offset apart along x or y,
 * and puts one filled marker over the slot at index currentValue, hiding that slot. Awake creates
 * the marker and lays out the slots; changing the maximum, offset or orientation redoes the whole
 * layout, while changing the current value only moves the marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressRow : MonoBehaviour {
    public enum ORIENTATION {
        HORIZONTAL,
        VERTICAL
    };

    public GameObject empty;
    public GameObject filled;

    public int currentValue;
    public int maxValue = 1;

    public float offset = 10f;

    public ORIENTATION orientation;

    private GameObject _filledObject;
    private List<GameObject> _emptyObjects = new List<GameObject>();

    public int MaxValue {
        get { return maxValue; }
        set {
            maxValue = value;
            Init();
        }
    }

    public int CurrentValue {
        get { return currentValue; }
        set {
            currentValue = value;
            ReplaceFilledObject();
        }
    }

    public float Offset {
        get { return offset; }
        set {
            offset = value;
            Init();
        }
    }

    public ORIENTATION Orientation {
        get { return orientation; }
        set {
            orientation = value;
            Init();
        }
    }

    void Awake() {
        _filledObject = (GameObject)GameObject.Instantiate(filled);
        _filledObject.transform.parent = transform;

        Init();
    }

    /// <summary>
    /// Grows or shrinks the slot list to maxValue, keeping existing copies and destroying extras
    /// from the end.
    /// </summary>
    void Init() {
        while (_emptyObjects.Count < maxValue) {
            _emptyObjects.Add((GameObject)GameObject.Instantiate(empty));
        }

        while (_emptyObjects.Count > maxValue) {
            GameObject.Destroy(_emptyObjects[_emptyObjects.Count - 1]);
            _emptyObjects.RemoveAt(_emptyObjects.Count - 1);
        }

        // Centers the row: with maxValue 3 and offset 10 the slots land at -10, 0 and 10.
        float objPos = -offset * (maxValue - 1) / 2f;

        foreach (GameObject emptyObj in _emptyObjects) {
            emptyObj.transform.parent = transform;
            if (orientation == ORIENTATION.VERTICAL) {
                emptyObj.transform.localPosition = new Vector3(0f, objPos, 0f);
            } else {
                emptyObj.transform.localPosition = new Vector3(objPos, 0f, 0f);
            }

            objPos += offset;
        }

        ReplaceFilledObject();
    }

    void ReplaceFilledObject() {
        // Reactivating the whole hierarchy first restores the slot and marker hidden by the
        // previous call before one is hidden again.
        gameObject.SetActiveRecursively( true);
        // A currentValue at or past the slot count hides the marker, leaving every slot showing.
        if (currentValue < _emptyObjects.Count) {
            _filledObject.transform.localPosition = _emptyObjects[currentValue].transform.localPosition;
            _emptyObjects[currentValue].SetActiveRecursively( false);
        } else {
            _filledObject.SetActiveRecursively( false);
        }
    }
}
