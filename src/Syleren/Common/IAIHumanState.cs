using Syleren.AIHuman;

namespace Syleren.Common
{
	/// <summary>
	/// Base for human soldier states; the state machine calls Init before Enter so Beh is set.
	/// </summary>
	public abstract class IAIHumanState
	{
		public abstract void Enter();
		public abstract void Tick();
		public abstract void Exit();
		public abstract void OnHit( HitDescriptor hitDescr );
		public abstract void OnSurrenderRequest();
		public abstract void AntigravityFieldEnter( HitDescriptor hitDescriptor );
		public abstract AIHuman_DeathPoseType CurrentDeathPose { get; }
		public abstract AIHuman_ImpactPoseType CurrentImpactPose { get; }
		public abstract bool IsValidAITarget { get; }
		public abstract string DebugString();

		protected AIHumanBehaviour Beh
		{
			get { return _behaviour; }
		}

		private AIHumanBehaviour _behaviour;

		public void Init( AIHumanBehaviour beh )
		{
			_behaviour = beh;
		}
	};
}
