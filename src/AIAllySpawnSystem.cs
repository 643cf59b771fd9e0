/*
 * Keeps a single live component that spawns friendly AI at a stage's ally fire points and tracks
 * how many allies are alive and active. PrefetchForStage counts the stage's ally fire points, asks
 * the factory to prepare that many instances, and raises the alive and max counts to that number.
 * The spawn entry points then start a coroutine that places up to the alive count of allies near a
 * target point on the run trajectory. AIDied messages lower both counts and drop the unit from the
 * shared static AlliesHuman list, which each spawn run replaces with a new list. Every static
 * method except DebugString returns early while no instance is awake.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AIAllySpawnSystem : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static methods reach the counters through it.
	/// </summary>
	private static AIAllySpawnSystem _instance = null;

	/// <summary>
	/// Allies placed by the current spawn run; reset to zero when each SpawnImpl starts and lowered
	/// on each ally death.
	/// </summary>
	int _activeAlliesCount = 0;

	/// <summary>
	/// Upper bound on how many fire points SpawnImpl fills; only PrefetchForStage raises it, and
	/// each ally death lowers it, so losses carry over to later stages.
	/// </summary>
	int _aliveAlliesCount = 0;
	int _maxAlliesCount = 0;

	public static List<AIBehaviour> AlliesHuman = null;

	private void Awake()
	{
		_instance = this;
		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);
	}

	private void OnDestroy()
	{
		AlliesHuman = null;
		_instance = null;
	}

	private void OnAIDied(AIBehaviour destroyedAI)
	{
		// AIDied is broadcast for every AI, as AIParatroop.MarkDestroy shows, so only allies are
		// counted here.
		if( destroyedAI != null && destroyedAI.Ally )
		{
			_instance._aliveAlliesCount--;
			_instance._activeAlliesCount--;
			AlliesHuman.Remove(destroyedAI);
		}
	}

	public static void PrefetchForStage(StageRoot stage)
	{
		if (_instance == null)
			return;
		List<AIHumanFirePoint_Base> alliesFirepoints = stage.FirePoints.FindAll( (AIHumanFirePoint_Base fp) => { return fp.Ally; } );
		if ( alliesFirepoints.Count>0 )
		{
			AIFactory.PrefetchRequest( 
			new AISpawnRequest() 
			{
				EnemyID = "AllyStandard",
			} ,
			alliesFirepoints.Count );

			// The counts only rise: with 2 alive, a stage with 4 ally fire points sets alive and
			// max to 4, while a stage with 1 leaves alive at 2.
			if(alliesFirepoints.Count > _instance._aliveAlliesCount)
			{
				_instance._aliveAlliesCount = alliesFirepoints.Count;
				_instance._maxAlliesCount = alliesFirepoints.Count;
			}
		}
	}

	public static void SpawnForFireStage(StageRoot stage)
	{
		if (_instance == null)
			return;
		// Fire stages place allies 3 units back along the trajectory from the player's current
		// position, with no starting delay.
		_instance.StartCoroutine(
			_instance.SpawnImpl(stage,  
								PlayerRoot.Position,
								-3.0f, 
								0.5f, 
								0.0f,
								0.1f));
	}

	public static void SpawnForInitialStage(StageRoot initialStage)
	{
		if (_instance == null)
			return;
		if (initialStage.StageJointStart == null)
			return;
		// The initial stage places allies 8 units back from its start joint and waits 0.2 s before
		// the first spawn.
		_instance.StartCoroutine(
			_instance.SpawnImpl(initialStage,
								initialStage.StageJointStart.transform.position,
								-8.0f,
								0.5f,
								0.2f,
								0.1f));
	}

	private IEnumerator SpawnImpl(StageRoot stage,
								  Vector3 targetPosition, 
								  float deltaAlongTrajectory, 
								  float deltaAcrossTrajectory,
								  float delay,
								  float interval)
	{
		_activeAlliesCount = 0;

		// Delays of 0.01 s or less are skipped, but one fixed update is always awaited before
		// spawning.
		if (delay > 0.01f) { yield return new WaitForSeconds(delay); }
		yield return new WaitForFixedUpdate();
		AISpawnRequest request = new AISpawnRequest()
		{
			EnemyID = "AllyStandard"
		};
		List<AIHumanFirePoint_Base> allyFirepoints = stage.FirePoints.FindAll( (AIHumanFirePoint_Base fp) => { return fp.Ally; } );

		// вычисляем траекторию самостоятельно для асинхронного спавна
		ITrajectoryMover _mover = LevelRoot.RunDirection.GetTrajectoryMovier(Trajectory.TrajectoryType.Polyline);
		// Turns the target into a distance along the polyline, so the along-run offset can be
		// added as a plain number.
		float trajectoryTargetPosition = _mover.LengthAtPoint(targetPosition);
		float baseTrajectoryPosition = trajectoryTargetPosition + deltaAlongTrajectory;
		Vector3 tangent = Vector3.zero;
		Vector3 basePos = Vector3.zero;
		// A positive length lies on the trajectory; otherwise the base is extrapolated from the
		// target along the start tangent. Example: target at length 5 with delta -8 gives -3, so
		// basePos = target - 8 * tangent.
		if (baseTrajectoryPosition > 0.0f)
		{
			// впереди цели
			basePos = _mover.PointAtLength(trajectoryTargetPosition+deltaAlongTrajectory, out tangent);
		}
		else
		{
			// позади цели
			_mover.PointAtLength(0.0f, out tangent);
			basePos = targetPosition + deltaAlongTrajectory * tangent;
		}
		// Horizontal side direction across the run, used to spread allies sideways.
		Vector3 norm = Vector3.Cross(tangent, Vector3.up).normalized;

		AlliesHuman = new List<AIBehaviour>();

		int count = 0;
		foreach ( AIHumanFirePoint_Base fp in allyFirepoints )
		{
			count++;
			// Fire points past the alive count are skipped, so after losses fewer allies are
			// placed.
			if (count <= _aliveAlliesCount)
			{
				AIBehaviour newAlly = AIFactory.Spawn( request );

				if( newAlly )		// "!= null " note AIBehaviour has overrided == operator!
				{
					// Keeps only the fire point's sideways offset from basePos, scaled by
					// deltaAcrossTrajectory: a point 4 units to the side with factor 0.5 puts the
					// ally 2 units from basePos along norm.
					newAlly.transform.position =  basePos + Vector3.Dot(norm, (fp.transform.position - basePos)) * deltaAcrossTrajectory * norm;
					AIHumanBehaviour_Wrapper humanBeh = newAlly as AIHumanBehaviour_Wrapper;
					if (humanBeh != null)
					{
						humanBeh.OnSpawn(stage, null); 
					}
					_activeAlliesCount++;
					AlliesHuman.Add(newAlly);
					// The wait follows only a successful spawn, so failed spawns add no delay.
					if (interval > 0.01f) { yield return new WaitForSeconds(interval); }
					yield return new WaitForFixedUpdate();
				}
			}
		}
	}

	public static string DebugString()
	{
		if (_instance == null)
		{
			return "not initilized";
		}
		return "alive: " + _instance._aliveAlliesCount + " active: " + _instance._activeAlliesCount + " max: " + _instance._maxAlliesCount;
	}
}
