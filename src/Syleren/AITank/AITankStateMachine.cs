/*
 * Small state machine for AI tanks. Each state gets the tank's AITankBehaviour through Init and is
 * driven through Enter, Tick, Exit and OnHit. The machine finds the behaviour in its children at
 * Awake, ticks the current state every Update and forwards hits to it. Nothing runs until the
 * first ChangeState.
 */
using UnityEngine;

namespace Syleren.AITank
{
	internal abstract class IAITankState
	{
		public abstract void Enter();
		public abstract void Tick();
		public abstract void Exit();
		public abstract void OnHit( HitDescriptor hitDescr );
		public abstract string DebugString();
	
		protected AITankBehaviour Beh
		{
			get { return _behaviour; }
		}
		
		private AITankBehaviour _behaviour; 
		
		public void Init( AITankBehaviour beh )
		{
			_behaviour = beh;
		}
	};
	
	public class AITankStateMachine : MonoBehaviour
	{
		private IAITankState _state;
		private AITankBehaviour _behaviour;
	
		private void Awake()
		{
			_behaviour = GetComponentInChildren<AITankBehaviour>();
		}
		
		/// <summary>
		/// The new state is stored before Enter runs, so a state whose Enter at once asks for
		/// another state is exited properly by the nested call; every change also stops all
		/// coroutines on this component.
		/// </summary>
		internal void ChangeState( IAITankState new_state )
		{
			StopAllCoroutines();
			
			if( _state != null )
				_state.Exit();
			_state = new_state;
			_state.Init( _behaviour );
			_state.Enter();
		}
		
		private void Update(  )
		{
			if( _state != null )
				_state.Tick();
		}
		
		private void OnHit( HitDescriptor hitDescr )
		{
			if( _state != null )
				_state.OnHit( hitDescr );
		}
		
		public string DebugLabel()
		{
			if( _state == null )
				return "StateNull";
			
			string _stateName = _state.ToString();		
			// Strips everything up to and including "State_": "Syleren.AITank.AITankState_Idle"
			// becomes "Idle", and appending DebugString gives "Idle.".
			_stateName = _stateName.Remove(0,_stateName.LastIndexOf("State")+6);
			return _stateName + _state.DebugString();
		}
	};
}	
