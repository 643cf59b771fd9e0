using UnityEngine;
using Syleren.Common;

namespace Syleren.AIHuman
{
	/// <summary>
	/// Runs one soldier state at a time; the states start their coroutines on this component, so
	/// disabling it (freeze) stops the ticks but not the hits.
	/// </summary>
	public class AIHumanStateMachine : MonoBehaviour
	{
		private IAIHumanState _state;
		private AIHumanBehaviour _behaviour;

		private void Awake()
		{
			_behaviour = GetComponentInChildren<AIHumanBehaviour>();
		}

		/// <summary>
		/// Stops this component's coroutines, exits the old state, then binds and enters the new
		/// one, in that order.
		/// </summary>
		internal void ChangeState( IAIHumanState new_state )
		{
			StopAllCoroutines();

			if( _state != null )
				_state.Exit();
			_state = new_state;
			_state.Init( _behaviour );
			_state.Enter();
		}

		/// <summary>
		/// Soldiers in a state that can't be aimed at (surrendering, dead) are skipped as targets.
		/// </summary>
		public bool IsValidAITarget
		{
			get { return _state != null && _state.IsValidAITarget; }
		}

		private void Update()
		{
			if( _state != null )
				_state.Tick();
		}

		/// <summary>
		/// The three handlers below are reached by name through Unity messaging.
		/// </summary>
		private void OnHit( HitDescriptor hitDescr )
		{
			if( _state != null )
				_state.OnHit( hitDescr );
		}

		private void AntigravityFieldEnter( HitDescriptor hitDescriptor )
		{
			if( _state != null )
				_state.AntigravityFieldEnter( hitDescriptor );
		}

		private void OnSurrenderRequest()
		{
			if( _state != null )
				_state.OnSurrenderRequest();
		}
	};
}
