using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads costly work over frames: each frame runs queued actions in order until one reports
/// that it did its work (true); an action with nothing left to do (false) lets the next run at once.
/// The queue belongs to the queue's object, so work still queued when it is destroyed goes with it.
/// </summary>
public class DelayedExecutionQueue : MonoBehaviour
{
	public delegate bool QueuedAction();

	private readonly Queue<QueuedAction> _actions = new Queue<QueuedAction>();
	private static DelayedExecutionQueue _instance;

	public static void Queue(QueuedAction action)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("DelayedExecutionQueue");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<DelayedExecutionQueue>();
		}
		_instance._actions.Enqueue(action);
	}

	private void Update()
	{
		while (_actions.Count > 0 && !_actions.Dequeue()())
		{
		}
	}
}
