/*
 * Plays an officer's spawning animation, reactivates each spawner listed in the hivemind's spawn
 * info and plays the spawn sound. The state then returns to the firepoint loop once the
 * animation's callback has fired.
 */
using Syleren.AI.AIHuman;
using UnityEngine;

namespace Syleren.AIHuman
{
    class AIHumanState_OfficerSpawning : AIHumanState_Base
    {
        AIHumanHivemind.OfficerSpawnInfo _info;
        private bool _animEnded;

        public AIHumanState_OfficerSpawning(AIHumanHivemind.OfficerSpawnInfo osi)
        {
            _info = osi;
        }

        public override void Enter()
        {
            _animEnded = false;

            // The pose is drawn from the current firepoint's supported poses. Random.Range's int
            // upper bound is exclusive, so the index is always valid, but the list must not be
            // empty.
            Beh.Model.DoOfficerSpawning(
                             () =>
                             {
                                 _animEnded = true;
                             },
                             Beh.CurrentFP.ShootPosesSupported[UnityEngine.Random.Range(0, Beh.CurrentFP.ShootPosesSupported.Count)]);
                             
            foreach (AIHumanSpawner spawner in _info.AvailableSpawners)
            {
                spawner.ReinitilizeSpawning();
            }

            Singleton.SoundManager.PlaySound(SoundManager.SOUND_OFFICER_SPAWN_ENEMIES, Beh.transform.position);

        }

        public override void Tick()
        {
            if (_animEnded)
            {
                Beh.StateMachine.ChangeState(new AIHumanState_FirepointLoop());
            }
        }
    }
}
