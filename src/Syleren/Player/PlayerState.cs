/*
 * Base for player states: Init stores the pose, an optional parameter and the owning state
 * machine. The machine then calls Enter, Tick each frame, OnHit, and Exit before replacing the
 * state.
 */
namespace Syleren.Player
{
    using UnityEngine;

    internal abstract class PlayerState
    {
        private EPose _pose;
        private object _param;
        private PlayerBehaviour_StateMachine _behaviour;

        protected PlayerState() { }
        
        /// <summary>
        /// Must be called before Enter, since subclasses read Pose, Param and Beh.
        /// </summary>
        public void Init(EPose pose, object param, PlayerBehaviour_StateMachine behaviour)
        {
            _pose = pose;
            _behaviour = behaviour;
            _param = param;
        }

        public abstract void Enter();
        public abstract void Tick();
        public abstract void Exit ();
        public abstract void OnHit(HitDescriptor hitDescriptor);
        public abstract bool IsPlayerAvoidingFight { get; }

        public abstract bool ReadyToChanngeCover { get; }

        public EPose Pose { get { return _pose; } }
        protected object Param { get { return _param; } }
        protected PlayerBehaviour_StateMachine Beh { get { return _behaviour; } }
    }
}
