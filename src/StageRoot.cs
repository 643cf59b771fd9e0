using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root object of one stage of a level. Everything under it (vantage points, firepoints, spawners,
/// complete conditions) belongs to the stage; its settings come from the stage entry of the
/// loaded level description.
/// </summary>
public class StageRoot : MonoBehaviour
{
	public VantagePoint GeneralVantagePoint;
	public Transform StageJointStart;
	public string DebugName;

	StageCompleteFailedCondition[] _conditions;
	VantagePoint[] _vantagePoints;
	List<AIHumanFirePoint_Base> _firePoints;
	AIHumanHivemind _hivemind;
	AIConfiguration.SquadData? _squadData;

	void Awake()
	{
		_conditions = GetComponentsInChildren<StageCompleteFailedCondition>();
		_vantagePoints = GetComponentsInChildren<VantagePoint>();
		_firePoints = new List<AIHumanFirePoint_Base>(GetComponentsInChildren<AIHumanFirePoint_Base>());
		_hivemind = GetComponentInChildren<AIHumanHivemind>();
		if (GeneralVantagePoint == null && _vantagePoints.Length > 0)
			GeneralVantagePoint = _vantagePoints[0];
		if (string.IsNullOrEmpty(DebugName))
			DebugName = name;
	}

	// The spawners under the stage add their default conditions as they wake, after this root.
	// The fire points learn which fire points of the other side they see, and the stage's allies are readied.
	void Start()
	{
		_conditions = GetComponentsInChildren<StageCompleteFailedCondition>();
		foreach (AIHumanFirePoint_Base fp in _firePoints)
			fp.CalculateShootingFirePoint();
		AIAllySpawnSystem.PrefetchForStage(this);
	}

	public VantagePoint[] VantagePoints { get { return _vantagePoints; } }

	public List<AIHumanFirePoint_Base> FirePoints { get { return _firePoints; } }

	public AIHumanHivemind Hivemind { get { return _hivemind; } }

	/// <summary>
	/// This stage's entry of the level description; a stage past the end of the list uses the
	/// first entry.
	/// </summary>
	public LevelBuilderUtility.StageInfo Info
	{
		get
		{
			List<LevelBuilderUtility.StageInfo> stages = LevelRoot.LoadedLevelDescription.stages;
			int index = LevelRoot.GetStageIndex(this);
			return stages[index >= 0 && index < stages.Count ? index : 0];
		}
	}

	public AIConfiguration.SquadData SquadData
	{
		get
		{
			if (_squadData == null)
				_squadData = Singleton.AIConfiguration.GetRandomSquadDataForName(Info.Squad);
			return _squadData.Value;
		}
	}

	/// <summary>
	/// True when every condition under the stage is met; a stage without conditions never completes
	/// by itself.
	/// </summary>
	public bool CompleteCondition
	{
		get
		{
			if (_conditions.Length == 0)
				return false;
			foreach (StageCompleteFailedCondition c in _conditions)
				if (!c.CompleteCondition)
					return false;
			return true;
		}
	}

	public bool AnyCompleteCondition
	{
		get
		{
			foreach (StageCompleteFailedCondition c in _conditions)
				if (c.CompleteCondition)
					return true;
			return false;
		}
	}

	public bool CompleteFailed
	{
		get
		{
			foreach (StageCompleteFailedCondition c in _conditions)
				if (c.FailedCondition)
					return true;
			return false;
		}
	}

	public bool ContainsTank
	{
		get { return GetComponentInChildren<AITankSpawner>() != null; }
	}

	public bool ContainsSniper
	{
		get
		{
			AIConfiguration.SquadData squad = SquadData;
			if (squad.EnemySettings != null)
				foreach (AIConfiguration.SquadData.EnemySetting s in squad.EnemySettings)
					if (s.EnemyID.ToLower().Contains("sniper"))
						return true;
			return false;
		}
	}

	public bool OwnsObject(GameObject obj)
	{
		return obj != null && obj.transform.root == transform;
	}

	/// <summary>
	/// Firepoints of the given side that a walker from position reaches over the nav mesh.
	/// </summary>
	public List<AIHumanFirepointPath> CalculateReachableFirepoints(Vector3 position, bool ally)
	{
		List<AIHumanFirepointPath> result = new List<AIHumanFirepointPath>();
		foreach (AIHumanFirePoint_Base fp in _firePoints)
		{
			if (fp.Ally != ally)
				continue;
			NavMeshPath path = new NavMeshPath();
			if (!NavMesh.CalculatePath(position, fp.transform.position, -1, path) || path.status != NavMeshPathStatus.PathComplete)
				continue;
			float length = 0f;
			for (int i = 1; i < path.corners.Length; i++)
				length += Vector3.Distance(path.corners[i - 1], path.corners[i]);
			result.Add(new AIHumanFirepointPath
			{
				Firepoint = fp,
				Path = path,
				Distance = Vector3.Distance(position, fp.transform.position),
				PathLength = length
			});
		}
		return result;
	}

	/// <summary>
	/// Firepoints of the other side seen from position, at chest height, with no decoration in
	/// between.
	/// </summary>
	public List<AIHumanFirepointPath> CalculateShootingAvailableFirepoints(Vector3 position, bool ally)
	{
		List<AIHumanFirepointPath> result = new List<AIHumanFirepointPath>();
		int mask = 1 << LayerMask.NameToLayer("medium_decoration");
		Vector3 from = position + Vector3.up * 1.2f;
		foreach (AIHumanFirePoint_Base fp in _firePoints)
		{
			if (fp.Ally == ally)
				continue;
			Vector3 to = fp.transform.position + Vector3.up * 1.2f;
			float distance = Vector3.Distance(from, to);
			if (Physics.Raycast(from, to - from, distance, mask))
				continue;
			result.Add(new AIHumanFirepointPath { Firepoint = fp, Distance = distance, PathLength = distance });
		}
		return result;
	}
}
