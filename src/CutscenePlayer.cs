using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class CutscenePlayer : UnityEngine.MonoBehaviour
{
    public delegate void CutsceneCompleteDelegate();

    static string CutsceneDescrFile = "Assets/Configs/XML/cutscenes_descr.xml";

    public string CutsceneID;

    private bool _forceCompleted;

    private float _cutsceneTime;
    private float _timeScaleBeforeCutscene;

    private XmlDocument _cutsceneDescriptionXmlDoc;

    private CutsceneCommandSequence _cutsceneCommands;
    private List<CutsceneInteractiveCommand> _cutsceneInteractiveCommands;

    private CutsceneCompleteDelegate _completeDelegate;

    int _messagesShowing;
    int _subtitlesShowing;

    /// <summary>
    /// Read from the "scipable" attribute; anything other than "true", case ignored, turns skipping
    /// off.
    /// </summary>
    bool _scipable;
    public bool Scipable
    {
        get
        {
            return _scipable;
        }
    }

    private string _visualEffectName = "standart";

    // Use this for initialization
    void Awake()
    {
        // The component starts disabled; a launcher enables it, and OnEnable resets time to 0.
        _timeScaleBeforeCutscene = TimeManager.TimeScale;
        enabled = false;
        _messagesShowing = 0;
        _subtitlesShowing = 0;
        _scipable = true;
    }

    /// <summary>
    /// Restores the time scale saved at enable and clears any messages or subtitles left showing,
    /// even after a skip.
    /// </summary>
    void OnDisable()
    {
        TimeManager.RunSlomoEffectImmediately(_timeScaleBeforeCutscene);

        if (_messagesShowing > 0)
        {
            _messagesShowing = 0;
            HUD_Controller.HideAllMessages();
        }
        if (_subtitlesShowing > 0)
        {
            _subtitlesShowing = 0;
            HUD_Controller.HideSubtitles();
        }
    }

    void Start()
    {
        _cutsceneDescriptionXmlDoc = Utils.LoadXMLConfig(CutsceneDescrFile);

        _timeScaleBeforeCutscene = TimeManager.TimeScale;

        ProcessCutsceneFile();

        _cutsceneDescriptionXmlDoc = null;

        GameMessenger.Send(GameMessenger.Messages.StartCutscenePlayer, this);
    }

    void OnEnable()
    {
        _cutsceneTime = 0.0f;
        _timeScaleBeforeCutscene = TimeManager.TimeScale;

        _forceCompleted = false;
    }

    void ProcessCutsceneFile()
    {
        XmlDocument xmlDocument = _cutsceneDescriptionXmlDoc;

        _cutsceneInteractiveCommands = new List<CutsceneInteractiveCommand>();

        XmlNodeList tunesNodelist = xmlDocument.SelectNodes("cutscenes/cutscene");
        foreach (XmlNode curCutscene in tunesNodelist)
        {
            if (curCutscene.Attributes["name"].Value == CutsceneID)
            {
                if (curCutscene.Attributes["visualeffect"] != null)
                {
                    _visualEffectName = curCutscene.Attributes["visualeffect"].Value;
                }
                if (curCutscene.Attributes["scipable"] != null)
                {
                    _scipable = curCutscene.Attributes["scipable"].Value.ToLower() == "true";
                }

                _cutsceneCommands = new CutsceneCommandSequence();
                _cutsceneCommands.Init(curCutscene, this);

                XmlNodeList interactiveNodelist = curCutscene.SelectNodes("interactive_command");
                foreach (XmlNode curInteractive in interactiveNodelist)
                {
                    CutsceneInteractiveCommand newInteractive = null;

                    if (curInteractive.Attributes["name"].Value == "MultipleTap")
                    {
                        newInteractive = gameObject.AddComponent<CutsceneMultiTapCommand>();
                        newInteractive.Init(curInteractive, this);
                    }
                    else
                    {
                        continue;
                    }

                    _cutsceneInteractiveCommands.Add(newInteractive);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Completion is checked before this frame's commands, so the last commands still run in
        // the frame the player disables itself.
        bool completed = false;

        if (Complete())
        {
            completed = true;
        }

        float tick = UnityEngine.Time.deltaTime;

        if (_scipable)
        {
            // A tap jumps 1000 seconds ahead, firing every remaining command at once.
            if (GameInput.GetButtonDown(GameInput.Buttons.TapAnywhere))
                tick = 1000.0f;
        }

        ProcessCommands(_cutsceneTime, _cutsceneTime + tick);

        _cutsceneTime += tick;

        if (completed)
        {
            enabled = false;

            if (_completeDelegate != null)
            {
                _completeDelegate();
                _completeDelegate = null;
            }

            GameMessenger.Send(GameMessenger.Messages.EndCutscenePlayer, this);
        }
    }

    UnityEngine.GameObject FindActor(UnityEngine.Transform rootTransform, string searchingObjectName)
    {
        if (rootTransform.gameObject.name == searchingObjectName)
        {
            return rootTransform.gameObject;
        }

        for (int i = 0; i < rootTransform.childCount; i++)
        {
            UnityEngine.GameObject result = FindActor(rootTransform.GetChild(i), searchingObjectName);
            if (result != null)
                return result;
        }

        return null;
    }

    void ProcessCommands(float previousTime, float nextTime)
    {
        _cutsceneCommands.ProcessCommands(nextTime);

        foreach (CutsceneInteractiveCommand curInteractive in _cutsceneInteractiveCommands)
        {
            if (curInteractive.StartTime >= previousTime && curInteractive.StartTime < nextTime)
            {
                curInteractive.enabled = true;
            }
        }
    }

    bool AllCommandsExecuted()
    {
        if (!_cutsceneCommands.CompleteAllOperations(_cutsceneTime))
        {
            return false;
        }

        foreach (CutsceneInteractiveCommand curInteractive in _cutsceneInteractiveCommands)
        {
            if (curInteractive.StartTime >= _cutsceneTime)
            {
                return false;
            }

            if (curInteractive.enabled)
            {
                return false;
            }
        }

        return true;
    }

    bool Complete()
    {
        return _forceCompleted || AllCommandsExecuted();
    }

    public void SetupCompleteCutsceneDelegate(CutsceneCompleteDelegate completeDelegate)
    {
        _completeDelegate = completeDelegate;
    }

    public void AddCommands(CutsceneCommandSequence newCommands)
    {
        _cutsceneCommands.AddCommands(newCommands, _cutsceneTime);
    }

    public void ForceComplete()
    {
        _forceCompleted = true;
    }

    public UnityEngine.GameObject GetActor(string actorName)
    {
        UnityEngine.GameObject result = null;

        if (actorName == "player")
        {
            result = PlayerRoot.Instance.gameObject;
        }
        else
        {
            // The search covers siblings first, then the whole scene root; the first name match in
            // depth order wins.
            result = FindActor(transform.parent, actorName);

            if (result == null)
            {
                result = FindActor(transform.root, actorName);
            }
        }

        return result;
    }

    public void ShowMessage(string message)
    {
        _messagesShowing++;
        // This exact text gets the letter-by-letter effect instead of a plain message.
        if (message != "MISSION COMPLETE")
            HUD_Controller.ShowMessage(HUD_Message.MessagePriority.VERY_HIGH, Zenmetor.Localization.Strings.GetString(message));
        else
            StartCoroutine(PresentationWinEffect(Zenmetor.Localization.Strings.GetString(message)));
    }

    private IEnumerator PresentationWinEffect(string text)
    {
        int length = text.Length;
        int count = 0;
        float startTime = UnityEngine.Time.time;

        float messageLength = _cutsceneCommands.GetLengthShowMessage();
        // Letter delay is the time to the first HideMessage spread over the text, capped at 0.2 s;
        // 2 s over 20 letters gives 0.1 s each.
        float timeForOneLetter = messageLength / length > 0.2f ? 0.2f : messageLength / length;

        while (count < length)
        {
            if (UnityEngine.Time.time >= startTime + count * timeForOneLetter)
            {
                // Remove(count + 1) keeps the first count+1 letters, so the text grows by one
                // letter per step.
                string newText = (count + 1) < length ? text.Remove(count + 1) : text;

                HUD_Controller.ShowMessage(HUD_Message.MessagePriority.VERY_HIGH, newText);

                count++;
            }

            yield return null;
        }
    }

    public void HideMessage(string message)
    {
        _messagesShowing--;
        HUD_Controller.HideMessage(HUD_Message.MessagePriority.VERY_HIGH);
    }

    public void ShowSubtitles(string message)
    {
        _subtitlesShowing++;
        HUD_Controller.ShowSubtitles(Zenmetor.Localization.Strings.GetString(message));
    }

    public void HideSubtitles(string message)
    {
        _subtitlesShowing--;
        HUD_Controller.HideSubtitles();
    }
}
