/*
 * Holds a cutscene's timed commands and fires them as playback time advances. Init builds the list
 * from an XML node. ProcessCommands fires every command whose start time falls between the
 * previous and the current time. AddCommands appends another sequence shifted to a new start,
 * which lets interactive results join a running cutscene. Commands that name an actor are sent to
 * that actor through SendMessageUpwards; the rest are handled here by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class CutsceneCommandSequence
{
    /// <summary>
    /// One timed command. A parameterType of "actor" means the parameter holds an actor id, which
    /// is resolved into a GameObject.
    /// </summary>
    struct CutsceneCommand
    {
        public float startTime;
        public string actorId;
        public string commandName;
        public string parameter;
        public string parameterType;
    }

    private List<CutsceneCommand> _cutsceneCommands;

    /// <summary>
    /// End of the last processed time window; the next ProcessCommands call starts from this value.
    /// </summary>
    private float _previousTime;

    private CutscenePlayer _cutsceneOwner;

    /// <summary>
    /// True when every command starts strictly before cutsceneTime; an empty list gives true.
    /// Example: start times 0, 2 and 5 give false at time 5 and true at 5.1, which matches the
    /// half-open window in ProcessCommands.
    /// </summary>
    public bool CompleteAllOperations(float cutsceneTime)
    {
        foreach (CutsceneCommand curCommand in _cutsceneCommands)
        {
            if (curCommand.startTime >= cutsceneTime)
                return false;
        }

        return true;
    }

    public void AddCommands(CutsceneCommandSequence newCommands, float startTime)
    {
        // Each struct is copied and shifted, so a command at 1.5 added with startTime 10 fires at
        // 11.5. The list is not re-sorted, which matters only for GetLengthShowMessage.
        foreach (CutsceneCommand newCommand in newCommands._cutsceneCommands)
        {
            CutsceneCommand newCurCommand = newCommand;
            newCurCommand.startTime += startTime;
            _cutsceneCommands.Add(newCurCommand);
        }
    }

    public void Init(XmlNode descriptor, CutscenePlayer cutsceneOwner)
    {
        _cutsceneOwner = cutsceneOwner;

        _cutsceneCommands = new List<CutsceneCommand>();

        float timePlayWeapon = -1;

        XmlNodeList commandsXMLNodes = descriptor.SelectNodes("command");
        foreach (XmlNode curCommand in commandsXMLNodes)
        {
            CutsceneCommand newCommand = new CutsceneCommand();

            // The actor and name attributes are required; if one is missing, reading its Value
            // throws.
            newCommand.actorId = curCommand.Attributes["actor"].Value;
            newCommand.commandName = curCommand.Attributes["name"].Value;

            if (curCommand.Attributes.GetNamedItem("parameter") != null)
            {
                newCommand.parameter = curCommand.Attributes["parameter"].Value;
            }

            // Measures the length of the player's win clip, picked by weapon name with its case
            // unchanged. A four-character name containing "smg", other than "smg7", gives smgWin,
            // and "AllyBazooka" gives bazookaWin.
            if (newCommand.commandName == "PlayPlayerWinAnimation")
            {
                UnityEngine.GameObject playerActor = _cutsceneOwner.GetActor(newCommand.actorId);

                string winAnimation = "win";

                if (SylerenQualityRenderSettings.HiEndPlayer)
                {
                    string weaponName = PlayerWeaponRoot.CurrentWeaponBehaviour.name.Substring(0, PlayerWeaponRoot.CurrentWeaponBehaviour.name.IndexOf("(Clone)"));

                    if (weaponName.Length == 4 && weaponName.Contains("smg") && weaponName != "smg7")
                    {
                        winAnimation = "smgWin";
                    }
                    else
                        if (weaponName == "AllyBazooka")
                    {
                        winAnimation = "bazookaWin";
                    }
                }

                timePlayWeapon = playerActor.GetComponentInChildren<UnityEngine.Animation>()[winAnimation].length;
            }

            // After a PlayPlayerWinAnimation that comes earlier in document order, CutsceneFlowEnd
            // and HideMessage start when the win clip ends and ignore their starttime. For
            // example, a 2.4 s clip moves them to 2.4. Otherwise they use starttime.
            if (newCommand.commandName == "CutsceneFlowEnd" || newCommand.commandName == "HideMessage")
            {
                if (timePlayWeapon >= 0)
                {
                    newCommand.startTime = timePlayWeapon;
                }
                else
                {
                    newCommand.startTime = float.Parse(curCommand.Attributes["starttime"].Value, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                newCommand.startTime = float.Parse(curCommand.Attributes["starttime"].Value, CultureInfo.InvariantCulture);
            }

            if (curCommand.Attributes.GetNamedItem("parameter_type") != null)
            {
                newCommand.parameterType = curCommand.Attributes["parameter_type"].Value;
            }

            _cutsceneCommands.Add(newCommand);
        }

        // Playback restarts from 0, so the first window begins at the start of the sequence.
        _previousTime = 0.0f;
    }

    public void ProcessCommands(float currentCutsceneTime)
    {
        // The window is [previous, current). With previous 1.0 and current 1.5, commands at 1.0
        // and 1.2 fire, while one at 1.5 waits for the next call, so no command fires twice. If
        // time moves backwards, the window is empty.
        float startTime = _previousTime;
        float endTime = currentCutsceneTime;

        foreach (CutsceneCommand curCommand in _cutsceneCommands)
        {
            if (curCommand.startTime >= startTime && curCommand.startTime < endTime)
            {
                // Commands with an empty actor attribute are dispatched here by name, and names
                // not listed below do nothing.
                if (curCommand.actorId == string.Empty)
                {
                    if (curCommand.commandName == "CutsceneFlowStart")
                    {
                        GameplayRoot.StartCutsceneFlow();
                    }

                    if (curCommand.commandName == "CutsceneFlowEnd")
                    {
                        GameplayRoot.EndCutsceneFlow();
                    }

                    if (curCommand.commandName == "RunningFlowStart")
                    {
                        GameplayRoot.SetFlow_Cutscene(FlowTypes.RunningFlow);
                    }

                    if (curCommand.commandName == "ShootingFlowStart")
                    {
                        GameplayRoot.SetFlow_Cutscene(FlowTypes.ShootingFlow);
                    }

                    if (curCommand.commandName == "ShootingWhileRunningFlowStart")
                    {
                        GameplayRoot.SetFlow_Cutscene(FlowTypes.ShootingWhileRunningFlow);
                    }

                    if (curCommand.commandName == "ShowMessage")
                    {
                        _cutsceneOwner.ShowMessage(curCommand.parameter);
                    }

                    if (curCommand.commandName == "HideMessage")
                    {
                        _cutsceneOwner.HideMessage(curCommand.parameter);
                    }

                    if (curCommand.commandName == "ShowSubtitles")
                    {
                        _cutsceneOwner.ShowSubtitles(curCommand.parameter);
                    }

                    if (curCommand.commandName == "HideSubtitles")
                    {
                        _cutsceneOwner.HideSubtitles(curCommand.parameter);
                    }

                    if (curCommand.commandName == "ForceComplete")
                    {
                        _cutsceneOwner.ForceComplete();
                    }

                    if (curCommand.commandName == "ResetCamera")
                    {
                        PlayerRoot.CameraReset();
                    }

                    if (curCommand.commandName == "Slomo")
                    {
                        // The parameter is read as the slow-motion value in invariant culture, and
                        // the same value is broadcast with SlomoRun.
                        TimeManager.RunSlomoEffectImmediately(float.Parse(curCommand.parameter, CultureInfo.InvariantCulture));
                        GameMessenger.Send(GameMessenger.Messages.SlomoRun, float.Parse(curCommand.parameter, CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    UnityEngine.GameObject actor = _cutsceneOwner.GetActor(curCommand.actorId);

                    // When parameter_type is "actor", the handler receives the resolved
                    // GameObject; otherwise it gets the raw string.
                    if (curCommand.parameterType != "actor")
                        actor.SendMessageUpwards("Cutscene" + curCommand.commandName, curCommand.parameter);
                    else
                        actor.SendMessageUpwards("Cutscene" + curCommand.commandName, _cutsceneOwner.GetActor(curCommand.parameter));
                }
            }
        }

        _previousTime = currentCutsceneTime;
    }

    /// <summary>
    /// Returns the start time of the first HideMessage in list order, or 0 when there is none.
    /// </summary>
    public float GetLengthShowMessage()
    {
        float result = 0.0f;

        foreach (CutsceneCommand curCommand in _cutsceneCommands)
        {
            if (curCommand.commandName == "HideMessage")
            {
                result = curCommand.startTime;
                break;
            }
        }

        return result;
    }
}
