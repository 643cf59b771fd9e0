using UnityEngine;

namespace Gameplay
{
	/// <summary>
	/// Plays a particle system on real time, so it keeps moving while the game is paused
	/// (Time.timeScale 0), as under the result menus.
	/// </summary>
	public class ParticleSystemWithoutTimeScale : MonoBehaviour
	{
		public ParticleSystem particleSystem;

		private float _startTime;

		void Awake()
		{
			if (particleSystem == null)
				particleSystem = GetComponent<ParticleSystem>();
			_startTime = Time.realtimeSinceStartup;
		}

		void Update()
		{
			// Each frame the system is restarted and run forward by the real time passed since it
			// began. WinLoseMenu may destroy the system and leave this component behind.
			if (particleSystem != null)
				particleSystem.Simulate(Time.realtimeSinceStartup - _startTime);
		}
	}
}
