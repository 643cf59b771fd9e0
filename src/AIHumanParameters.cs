/*
 * Holds designer-tuned settings for a human AI as plain public fields, grouped into nested
 * serializable classes so the Unity inspector can show and save each group on this component. It
 * has no logic of its own; other code reads these values, and the shooting settings sit in a
 * separate class held by reference.
 */
using UnityEngine;
using System;

public class AIHumanParameters : MonoBehaviour
{
	
	
	/// <summary>
	/// Starts null, and because its type carries no Serializable attribute the inspector will not
	/// create or save it, so code has to assign it.
	/// </summary>
	public AIHumanShootingParameters ShootingParameters =	null;
	
	[Serializable]
	public class GrenadeThrowingParameters
	{
		public float DelayBeforeThrow = 2.0f;
		public float DelayAfterThrow  = 1.5f;
	}
	
	[Serializable]
	public class StationaryGunShootingParameters
	{
		public bool DoShootingWithStationaryGun=false;
	}
	
	[Serializable]
	public class OfficerSpawningParameters
	{
		public bool DoSpawning = false;
		public int  MaxEnemiesAliveToStartSpawn = 2;	
		public int  SpawnRepeats =1;	
	}

	[Serializable]
	public class SurrendererParameters
	{
		public bool DoSurrendering=false;
		public int  MaxAliveSurrenderingEnemiesToStartSurrenderer = 2;	
	}
	
	[Serializable]
	public class ChargeSequenceParameters
	{
		public float WalkSpeed = 1.0f;
		
		public float WalkIntervalMin  = 2.0f;
		public float WalkIntervalMax  = 4.0f;
		
		public float StandIntervalMin = 0.7f;
		public float StandIntervalMax = 2.0f;
		
		public float DistanceToPlayer = 3.0f;
		public float DelayBeforeFinalBlow = 5.0f;

		/// <summary>
		/// Defaults to int.MaxValue, the largest int, rather than a tuned count.
		/// </summary>
		public int   ShootingSequencesPerReload = int.MaxValue;

		public float MinIdlePeriodWalk=0.5f; 
		public float MaxIdlePeriodWalk=1.5f; 
		
		public float MinIdlePeriodStand=0.7f;
		public float MaxIdlePeriodStand=1.2f;
	}
	
	public OfficerSpawningParameters     OfficerSpawning;
	
	public StationaryGunShootingParameters StationaryGunShooting;
	
	public SurrendererParameters SurrendererParams;
	

	
	[Serializable]
	public class AdvanceActionParameter
	{
		/// <summary>
		/// These defaults add up to 2.0, so the three values are not kept to a total of 1.
		/// </summary>
		public float DoAdvanceProbability 	  = 0.5f;
		public float DoChargeProbability 	  = 0.5f;
		public float DoGrenadeProbability 	  = 1.0f;
	}

	[Serializable]
	public class AdvanceToFPParameters
	{
		public float BeginningPhaseLengthMeters = 2.0f;
		public float EndingPhaseLengthMeters    = 1.5f;
		public float SpeedRunning               = 4.0f;
		public float SpeedCrouch                = 1.5f;
		public float SpeedStrafeLeftRight       = 2.5f;
	    public float ShootingProbability        = 0.5f;
	    public float ReloadProbabilty           = 0.5f;		
		
	}
	
	[Serializable]
	public class SelectingFPParameters
	{
		/// <summary>
		/// The default probabilities 0.3, 0.5 and 0.2 add up to 1.0, while the default distance
		/// bands end at 1 and 3 and then start again at 5, leaving 3 to 5 in no band.
		/// </summary>
		public float ShortMaxDistance = 1.0f;
		public float ShortProbability = 0.3f;
		public float NearMaxDistance  = 3.0f;
		public float NearProbability  = 0.5f;
		public float CrossMinDistance = 5.0f;
		public float CrossMaxDistance = 10.0f;
		public float CrossProbability = 0.2f;
		
		public float RetreatIfLessFriendsThan = 3;
	}
	
	
	public GrenadeThrowingParameters  GrenadeThrowParameters;
	public AdvanceActionParameter     AdvanceActionParameters;
	public AdvanceToFPParameters      AdvancementParameters;
	public SelectingFPParameters      SelectFirePointParameters;
	public ChargeSequenceParameters   ChargeParameters;
}
