/*
 * Runs the idle-in-cover behaviour of a human AI at its current firepoint. Enter snaps the body
 * onto the firepoint and crouches it. Tick counts down a decision timer and a 0.4 s protection
 * check. When the decision timer runs out, DoDecision picks the next state in a fixed order:
 * officer spawning, stationary gun, advance, grenade, charge, advance again, and finally a
 * shooting sequence. Losing good protection zeroes the decision timer, so a decision comes on that
 * same tick. Exit ends the crouch started in Enter.
 */
using Zenmetor.Localization;
using Syleren.AI.AIHuman;
using UnityEngine;
using System;

namespace Syleren.AIHuman
{
    class AIHumanState_FirepointLoop : AIHumanState_Base
    {
        /// <summary>
        /// Counts Tick calls; only its parity is used, so the head turns on every second tick.
        /// </summary>
        private int _tickCount;
        /// <summary>
        /// Таймер для принятия решения
        /// </summary>
        private float _decisionTimer;

        /// <summary>
        /// Таймер для медленных проверок защищённости
        /// </summary>
        private float _testProtectionTimer;


        public AIHumanState_FirepointLoop()
        {
        }

        public override void Enter()
        {
            // Snaps the body exactly onto the firepoint, whatever small offset the previous state
            // left.
            Beh.transform.position = Beh.CurrentFP.transform.position;
            Beh.Model.StartCoverSitIdle();

            // если сидим в точке с хорошим укрытием, то можно сидеть достаточно долго
            if (Beh.HasGoodProtection)
            {
                _decisionTimer = UnityEngine.Random.Range(Beh.Params.ShootingParameters.FirepointLoopParams.DecisionWaitIntervalMinSeconds,
                                                          Beh.Params.ShootingParameters.FirepointLoopParams.DecisionWaitIntervalMaxSeconds);
            }
            // иначе сидим совсем недолго - и становимся в полный рост
            else
            {
                // A fixed 0.2 s wait, well below the configured range, so a poorly covered human
                // decides almost at once.
                _decisionTimer = 0.2f;
            }

            // The first protection check comes 0.4 s after entering, the same period Tick resets
            // it to.
            _testProtectionTimer = 0.4f;

            Beh.Crouching(true);
        }

        public override void Tick()
        {
            _testProtectionTimer -= Time.deltaTime;

            if (_testProtectionTimer < 0)
            {
                if (!Beh.HasGoodProtection)
                {
                    // Zero rather than a fresh interval: the decrement just below drives it
                    // negative for any positive frame time, so DoDecision runs in this same tick.
                    _decisionTimer = 0;
                }

                _testProtectionTimer = 0.4f; // с какой частотой проверяем полноценность укрытия
            }



            _decisionTimer -= Time.deltaTime;

            if (_decisionTimer < 0)
            {
                // Rearmed before DoDecision, so if no state change happens the loop waits a new
                // random interval before deciding again.
                _decisionTimer = UnityEngine.Random.Range(Beh.Params.ShootingParameters.FirepointLoopParams.DecisionWaitIntervalMinSeconds,
                                                          Beh.Params.ShootingParameters.FirepointLoopParams.DecisionWaitIntervalMaxSeconds);

                DoDecision();
            }

            _tickCount++;
            // Turning every second tick halves the LookAt calls. Enemies track the player; allies
            // face one unit ahead along the firepoint's forward, with the smaller 0.05 factor.
            if ((_tickCount%2)==0)
            {
                if (!Beh.Ally)
                {
                    Beh.Model.LookAt(PlayerRoot.Position, 0.2f);
                }
                else
                {
                    Beh.Model.LookAt(Beh.CurrentFP.transform.position + Beh.CurrentFP.transform.forward, 0.05f);
                }             
            }

            Beh.UpdateSpeechTiming();
        }

        public override AIHuman_DeathPoseType CurrentDeathPose
        {
            get { return AIHuman_DeathPoseType.PoseCoverSit; }
        }

        public override AIHuman_ImpactPoseType CurrentImpactPose 
        { 
            get { return AIHuman_ImpactPoseType.PoseCover; }
        }

        /// <summary>
        /// Принятие решения каким-либо действием
        /// </summary>
        private void DoDecision()
        {
            // сначала смотрим офицер ли я
            AIHumanHivemind.OfficerSpawnInfo spawnOfficerInfo = Beh.Hivemind.RetrieveOfficersSpawnInfo(Beh);

            // Officer spawning comes before every other choice; the info is handed to the new
            // state, which reinitialises each spawner it lists.
            if (spawnOfficerInfo != null)
            {
                Beh.StateMachine.ChangeState(new AIHumanState_OfficerSpawning(spawnOfficerInfo));

                return;
            }

            // затем смотрим - может быть есть пулемётное гнездо за который мы сразу в первую очередь цепляемся
            Vector3[] stationaryGunShootingPointState = Beh.Hivemind.RetrieveStationaryGunOnFP(Beh, shoot: true);

            if (stationaryGunShootingPointState != null)
            {
                Beh.StateMachine.ChangeState(new AIHumanState_ShootStationaryGunSequence(stationaryGunShootingPointState));

                return;
            }

            // An enemy on a stationary-gun firepoint that got no gun to shoot tries to move off at
            // once, before the shooting-sequence count is checked. If no firepoint is found, it
            // falls through to the shooting fallback, since the block below excludes
            // stationary-gun points.
            if(!Beh.Ally && Beh.CurrentFP as AIHumanFirePoint_StationaryGun != null)
            {
                EAdvanceType advanceType;

                AIHumanFirePoint_Base fp = Beh.Hivemind.RetrieveAdvanceFirepoint(Beh, out advanceType, poorProtectionPriority: true);

                if (fp != null)
                {
                    Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(fp, advanceType));

                    return;
                }
            }

            // если мы уже достаточное количество раз посидели и посмотрели, то можно и попрыгать

            if (
                (!Beh.Ally) &&
                (Beh.ShootingSequencesCounter >= Beh.Params.ShootingParameters.FirepointLoopParams.MinShootingSequences) &&
                (Beh.CurrentFP as AIHumanFirePoint_StationaryGun == null)
               )
            {
                // сначала высчитываем - может есть что меткнуть
                if (UnityEngine.Random.value < Beh.Params.AdvanceActionParameters.DoGrenadeProbability)
                {
                    // A successful draw only commits if the hivemind returns a destination; a null
                    // result falls through to the next option rather than ending the decision.
                    AIHumanHivemind.GrenadeThrowInfo info = Beh.Hivemind.RetrieveGrenadeThrowDestination(Beh, prePosition: true);

                    if (info != null)
                    {
                        Beh.StateMachine.ChangeState(new AIHumanState_GrenadeThrow(info, false));

                        return;
                    }
                }

                // потом высчитываем - может есть что зарядить
                if (UnityEngine.Random.value < Beh.Params.AdvanceActionParameters.DoChargeProbability)
                {
                    AIHumanHivemind.ChargeInfo info = Beh.Hivemind.RetrieveChargeDestination(Beh, prePosition: true);

                    if (info != null)
                    {
                        Beh.StateMachine.ChangeState(new AIHumanState_Charge(info));

                        return;
                    }
                }

                // и потом - если ничего нету - просто куда-либо бежим
                if (UnityEngine.Random.value < Beh.Params.AdvanceActionParameters.DoAdvanceProbability)
                {
                    EAdvanceType advanceType;

                    AIHumanFirePoint_Base fp = Beh.Hivemind.RetrieveAdvanceFirepoint(Beh, out advanceType, poorProtectionPriority: true);

                    if (fp != null)
                    {
                        Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(fp, advanceType));

                        return;
                    }
                }
            }

            // ну и в конце концов - если не получилось ничего интересного - то выбираем случайную цель и 
            // переходим к стрельбе

            Vector3[] shootingPointState = Beh.Hivemind.RetrieveShootingPoints(Beh, !Beh.Ally);

            // The second argument is true for enemies and false for allies. With no shooting
            // points the human stays in cover, and the idle pose restarts unless a hit reaction is
            // playing.
            if (shootingPointState != null)
            {
                Beh.StateMachine.ChangeState(new AIHumanState_ShootSequence(shootingPointState));
            }
            else
            {
                if (!IsImpactInProgress)
                {
                    Beh.Model.StartCoverSitIdle();
                }
            }
        }

        public override void Exit()
        {
            // Ends the crouch started in Enter, whatever state follows.
            Beh.Crouching(false);
        }
    }
}
