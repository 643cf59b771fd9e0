/*
 * Runs a tutorial overlay built from a child message text and a child arrow. ShowArrow attaches
 * the arrow to a target with a rotation and a base distance, and Update then re-anchors it every
 * frame and swings it along its own right axis. Blink starts a self-restarting coroutine that
 * flashes the message, and StopBlink ends it with the message shown. Awake resolves the arrow and
 * the text that every other member uses.
 */
using System.Collections;
using Zenmetor.Localization;
using UnityEngine;

public class TutorialMapView : MonoBehaviour
{
    private SpriteText _spriteText = null;

    private Transform _arrow = null;
    private float _basePoisition = 0f;
    private Transform _baseTransform = null;

    private float _time = 0f;
    private float _lastTime = 0f;
    private bool _enable = false;
    /// <summary>
    /// Phase speeds in radians per real second: _speedTo applies in the first half of each cycle
    /// and _speedFrom in the second.
    /// </summary>
    private float _speedTo = 10f;
    private float _speedFrom = 5f;
    private float _delta = 10f;
    private bool _to = true;
    private void Awake()
    {
        _arrow = Utils.FindTransform(transform, "tutorialArrow");
        _spriteText = GetComponentInChildren<SpriteText>();
        _spriteText.GetComponent<MapsScreen_HideableElement>().Show();
        ShowArrow(false, null, 0f, 0f);
    }

    private void Update()
    {
        if (_enable && _baseTransform != null)
        {
            float speed = _to ? _speedTo : _speedFrom;
            // Real time is used, so the swing keeps going when Time.timeScale is zero.
            float time = Time.realtimeSinceStartup - _lastTime;
            _time += speed * time;
            _arrow.position = new Vector3(_baseTransform.position.x, _baseTransform.position.y, _baseTransform.position.z - 25f);
            // (1 + sin(π/2 + _time)) / 2 runs from 0 to 1, so the pushback moves between
            // _basePoisition and _basePoisition + _delta. At _time = 0 it is base + 10, and at
            // _time = π it is just the base.
            _arrow.position -= _arrow.right * (_basePoisition + _delta * ((1 + Mathf.Sin(Mathf.PI / 2 + _time)) / 2));
            float tmptime = Mathf.Repeat(Mathf.PI / 2 + _time, Mathf.PI * 2);
            // The phase is wrapped to [0, 2π). Below π it picks the fast speed, which takes effect
            // on the next frame.
            _to = (tmptime - Mathf.PI < 0) ? true : false;
            _lastTime = Time.realtimeSinceStartup;
        }
    }

    public void SetMessageText(string message)
    {
		_spriteText.Text = message;
    }
    
    public void Blink()
    {
        // The string form is needed because StopCoroutine by name only stops coroutines that were
        // started by name.
        StopCoroutine("BlinkCoroutine");
        StartCoroutine("BlinkCoroutine");
    }
    
    public void StopBlink()
    {
        MapsScreen_HideableElement he = _spriteText.transform.GetComponent<MapsScreen_HideableElement>();
        if (!he.Visible)
        {
            he.Show();
        }
        StopCoroutine("BlinkCoroutine");
    }

    public void ShowArrow(bool enable, Transform transf, float angle, float offset)
    {
        PackedSprite ps = _arrow.GetComponent<PackedSprite>();
        _enable = enable && transf != null;
        _arrow.gameObject.SetActive(_enable);
        if (_enable)
        {
            _arrow.position = transf.position;
            _arrow.localRotation = Quaternion.AngleAxis(90f + angle, Vector3.forward);
            _basePoisition = offset + ps.width / 2;
            _baseTransform = transf;
        }
    }

    private IEnumerator BlinkCoroutine()
    {
        MapsScreen_HideableElement he = _spriteText.transform.GetComponent<MapsScreen_HideableElement>();

        if (he)
        {
            if (he.Visible)
            {               
                for (int i = 0; i < 3; i++)
                {
                    if (he.Visible)
                    {
                        he.Hide();
                    }
                    yield return new WaitForSeconds(0.1f);
                    if (!he.Visible)
                    {
                        he.Show();
                    }
                    yield return new WaitForSeconds(0.2f);
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (!he.Visible)
                    {
                        he.Show();
                    }
                    yield return new WaitForSeconds(0.2f);
                    if (he.Visible)
                    {
                        he.Hide();
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        // Restarting itself makes the flashing repeat until Blink or StopBlink stops it.
        StopCoroutine("BlinkCoroutine");
        StartCoroutine("BlinkCoroutine");
    }
}
