/*
 * Drives Unity's global time scale from one persistent component, with pause and gradual
 * slow-motion ramps. Static calls reach it through Instance, which finds or creates it on first
 * use. RunSlomoEffect and Reset store targets, and LateUpdate advances the ramp in real time each
 * frame before writing Time.timeScale and Time.fixedDeltaTime.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour {
	public bool ForcedPause;
	private const string TIME_MANAGER_OBJECT_NAME = "TimeManagerObject";
	private const float MIN_TIME_SCALE = 0f;
	
	static bool _exists = false;
	
	static TimeManager _instance;
	
	float _targetTimeScale;
	float _targetDeltaTimeScale;
	float _targetTimeLeft;
	bool _isPaused=false;

	static TimeManager Instance {
		get {
			if (!_exists) {
				// try to find TimeManager instance first
				if (FindObjectOfType(typeof(TimeManager)) != null) {
					_instance = (TimeManager)FindObjectOfType(typeof(TimeManager));
					_exists = true;
					return _instance;
				}

				GameObject go = new GameObject(TIME_MANAGER_OBJECT_NAME);
				// set _exists to true to prevent premature call of GameObject.Find()
				// if the method of an instance is called in Awake()
				_exists = true;
				_instance = go.AddComponent<TimeManager>();
				DontDestroyOnLoad(go);
			}
					
			return _instance;
		}
	}
	
	// shortcuts you can use for conveniency
	
	public static void Pause(){
		Instance._isPaused = true;
	}

	public static void Resume(){
		Instance._isPaused = false;
	}
	
	public static bool IsPaused(){
		return Instance._isPaused;
	}
		
	public static float TimeScale {
		get { return Instance._timeScale; }
		private set { Instance._timeScale = value; }
	}
	
	float _timeScale = 1;
	float _gameplayTimeScale = 1;
	/// <summary>
	/// -1 means the base physics step has not been captured yet, and the PhysicsFixedTimeStep
	/// getter caches Time.fixedDeltaTime on its first read.
	/// </summary>
	float _physicsFixedTimeStep = -1;
	
	public static float PhysicsFixedTimeStep {
		get { 
			if (Instance._physicsFixedTimeStep >= 0)
				return Instance._physicsFixedTimeStep;
			else
				return (Instance._physicsFixedTimeStep = Time.fixedDeltaTime);
		}
		private set { Instance._physicsFixedTimeStep = value; }
	}
	
	public static float DeltaTimeScaled {
		get {
			float scaledDeltaTime = 0;
			// Dividing by the current scale recovers real elapsed time, so deltaTime 0.01 at scale
			// 0.5 gives 0.02; a zero scale returns 0 instead of dividing by zero.
			if (!Mathf.Approximately(Time.timeScale, MIN_TIME_SCALE))
				scaledDeltaTime = Time.deltaTime/Time.timeScale;
			return scaledDeltaTime;
		}
	}
	
	public static void Reset () {
		Instance._timeScale = 1;
		Instance._gameplayTimeScale = Instance._timeScale;
		if (Instance._physicsFixedTimeStep >= 0)
			Time.fixedDeltaTime = Instance._physicsFixedTimeStep;
		Instance._physicsFixedTimeStep = -1;
		Instance._targetTimeLeft = 0;
		Instance._targetTimeScale = MIN_TIME_SCALE;
		Instance._targetDeltaTimeScale = MIN_TIME_SCALE;
	}
	
	public static void RunSlomoEffectImmediately (float targetTimeScale) {
		RunSlomoEffect(targetTimeScale, 0.0f);
	}
	
	public static void RunSlomoEffect (float targetTimeScale, float transitionTime) {
		Instance._targetTimeLeft = transitionTime;
		Instance._targetTimeScale = targetTimeScale;
		
		// The rate is per real second, so going from 1 to 0.2 over 2 seconds gives -0.4.
		if (transitionTime > 0)
			Instance._targetDeltaTimeScale = (targetTimeScale - TimeScale)/transitionTime;
		else
			TimeScale = targetTimeScale;
		
		//  some gameplay code may depend on the time scale
		Instance._gameplayTimeScale = TimeScale;
	}
	
	void LateUpdate () {
		if (_isPaused)
		{
			TimeScale = MIN_TIME_SCALE;
		}
		else
		{
			if (_targetTimeLeft > 0)
			{
				float deltaTimeScaled = DeltaTimeScaled;
				_targetTimeLeft -= deltaTimeScaled;

				float deltaTimeScaleChange = _targetDeltaTimeScale * deltaTimeScaled;
				_gameplayTimeScale += deltaTimeScaleChange;

				// Once the time runs out, the scale snaps to the exact target, so the last
				// overshooting step does not leave it past the target.
				if (_targetTimeLeft < 0) {
					_targetTimeLeft = 0;
					_gameplayTimeScale = _targetTimeScale;
				}
			}

			TimeScale = _gameplayTimeScale;
		}
				
		if (!Mathf.Approximately(Time.timeScale, TimeScale))
		{
			Time.timeScale = TimeScale;

			// The physics step is scaled from its captured base so physics stays fine-grained in
			// slow motion; a zero scale leaves the step unchanged.
			if (TimeScale > MIN_TIME_SCALE)
				Time.fixedDeltaTime = PhysicsFixedTimeStep*TimeScale;
		}

		// This runs after the sync, so ForcedPause freezes Unity time without changing TimeScale.
		if (ForcedPause)
		{
			Time.timeScale = MIN_TIME_SCALE;
		}
	}
}
