/*
 * Interactive step that succeeds when enough taps arrive in time. OnTap counts Tap messages, and
 * Update, while enabled, adds up frame time and calls Finish with the outcome.
 */
using System;
using System.Xml;
using System.Globalization;

public class CutsceneMultiTapCommand : CutsceneInteractiveCommand
{
    int _tapsCount;
    float _tapsTime;

    int _taps;
    float _time;

    void Start()
    {
        GameMessenger.Subscribe(GameMessenger.Messages.Tap, this);

        _time = 0;
    }

    void OnTap()
    {
        _taps++;
    }

    public override void Init(XmlNode descriptor, CutscenePlayer ownerPlayer)
    {
        base.Init(descriptor, ownerPlayer);

        _tapsCount = int.Parse(descriptor.Attributes["taps_count"].Value);
        _tapsTime = float.Parse(descriptor.Attributes["taps_time"].Value, CultureInfo.InvariantCulture);
    }

    protected override void Finish(bool success)
    {
        base.Finish(success);
    }

    void Update()
    {
        _time += UnityEngine.Time.deltaTime;
        // Success is checked first, so reaching the count wins over a timeout in the same frame.
        // Example: with taps_count 5 and taps_time 2, a fifth tap at 1.8 s succeeds, while three
        // taps at 2.1 s fail.
        if (_taps >= _tapsCount)
        {
            Finish(true);
        }
        else
            if (_time > _tapsTime)
        {
            Finish(false);
        }
    }
}
