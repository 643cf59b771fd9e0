/*
 * Base component for a cutscene step that waits for player input. Init leaves the component
 * disabled, reads its start time and builds a success and a fail command sequence from the
 * interactive_result_command children named SuccessInteractive and FailInteractive. A subclass
 * calls Finish with the outcome, which hands the matching sequence to the owning CutscenePlayer
 * and disables the component again.
 */
using System.Globalization;
using System.Xml;

public class CutsceneInteractiveCommand : UnityEngine.MonoBehaviour
{
    private CutscenePlayer _ownerPlayer;

    private CutsceneCommandSequence _successCommands;
    private CutsceneCommandSequence _failCommands;
    private float _startTime;

    public float StartTime
    {
        get
        {
            return _startTime;
        }
    }

    protected virtual void Finish(bool success)
    {
        if (success)
        {
            _ownerPlayer.AddCommands(_successCommands);
        }
        else
        {
            _ownerPlayer.AddCommands(_failCommands);
        }

        // Disabling the component stops the subclass Update from running on later frames, so the
        // outcome is not delivered again.
        enabled = false;
    }

    public virtual void Init(XmlNode descriptor, CutscenePlayer ownerPlayer)
    {
        // Starts disabled so that a subclass Update does not run until something enables the
        // component.
        enabled = false;

        _ownerPlayer = ownerPlayer;

        _successCommands = new CutsceneCommandSequence();
        _failCommands = new CutsceneCommandSequence();

        XmlNodeList resultCommandsXMLNodes = descriptor.SelectNodes("interactive_result_command");
        foreach (XmlNode curResult in resultCommandsXMLNodes)
        {
            if (curResult.Attributes["name"].Value == "SuccessInteractive")
            {
                _successCommands.Init(curResult, ownerPlayer);
            }

            if (curResult.Attributes["name"].Value == "FailInteractive")
            {
                _failCommands.Init(curResult, ownerPlayer);
            }
        }

        _startTime = float.Parse(descriptor.Attributes["starttime"].Value, CultureInfo.InvariantCulture);
    }
}
