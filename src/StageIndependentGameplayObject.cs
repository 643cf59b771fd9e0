/*
 * Keeps every other script on this object and its children disabled until gameplay has started,
 * then enables them all and disables itself, so the hand-over happens once. Each instance also
 * adds one to the "major_enemy_total" statistic at Start.
 */
using UnityEngine;

public class StageIndependentGameplayObject : MonoBehaviour
{
    
    void Awake()
    {
        MonoBehaviour[] monoBehaviours;
        monoBehaviours = GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour monoBehaviour in monoBehaviours)
        {
            if (monoBehaviour != this)
            {
                monoBehaviour.enabled = false;
            }
        }
    }
    void Start()
    {
        GameStatistic.AddValue("major_enemy_total",1);
    }
	void Update()
    {
        if (GameplayRoot.IsGameplayStarted)
        {
            MonoBehaviour[] monoBehaviours;
            monoBehaviours = GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour monoBehaviour in monoBehaviours)
            {
                if (monoBehaviour != this)
                {
                    monoBehaviour.enabled = true;
                }
                else
                {
                    // Disabling itself stops this Update, so the scripts are enabled only once.
                    monoBehaviour.enabled = false;
                }
            }
        }
	}
}
