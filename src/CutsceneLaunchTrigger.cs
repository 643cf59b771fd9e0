/*
 * Two launchers that enable a CutscenePlayer when a stage event arrives: one on StageComplete and
 * one on CurrentStageChanged. Each acts only if the current stage owns its GameObject, so events
 * for other stages leave the player idle.
 */
using System;

public class CutsceneLauncherAllEnemiesDead : UnityEngine.MonoBehaviour
{
    public CutscenePlayer Cutscene;

    // Use this for initialization
    void Start()
    {
        GameMessenger.Subscribe(GameMessenger.Messages.StageComplete, this);
        // When no player is assigned, the one on this same GameObject is used.
        if (Cutscene == null)
        {
            Cutscene = gameObject.GetComponent<CutscenePlayer>();
        }
    }

    void OnStageComplete()
    {
        if (LevelRoot.CurrentStage.OwnsObject(gameObject))
        {
            Cutscene.enabled = true;
        }
    }
}

public class CutsceneLauncherStartStage : UnityEngine.MonoBehaviour
{
    public CutscenePlayer Cutscene;

    // Use this for initialization
    void Start()
    {
        GameMessenger.Subscribe(GameMessenger.Messages.CurrentStageChanged, this);
        if (Cutscene == null)
        {
            Cutscene = gameObject.GetComponent<CutscenePlayer>();
        }
    }

    void OnCurrentStageChanged()
    {
        if (LevelRoot.CurrentStage.OwnsObject(gameObject))
        {
            Cutscene.enabled = true;
        }
    }
}
