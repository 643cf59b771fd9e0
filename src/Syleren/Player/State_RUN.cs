/*
 * Moves the player forward along the run each tick, counts sideways steering for the tutorial, and
 * watches the next vantage point and the obstacles ahead. Coming within 5 units of the vantage
 * point hands over to State_RUN_TO_VP. A collision on this tick's move clips the move to forward
 * only. A dodgeable obstacle within ShowDodgeTipDistance shows the dodge button, and one within
 * PrepareAnimationDistance starts State_JUMP_PREPARE. Exit hides the high-priority message and
 * stops the footsteps that Enter started.
 */
using UnityEngine;

namespace Syleren.Player
{
	// ELEMENTARY STATES
	
	//----------------------------------
	// 
	class State_RUN : PlayerState_RunningCommon
	{
		// look at comments in Running.cs
		
		ObstacleTrigger _dodgingTrigger;
		
		//---------------------------------	
		public State_RUN()
		{
		}
		
		//---------------------------------
		static float TargetRunningVantagePointDistance = 5f;
		
		public override void Enter() {
			GameStatistic.SetValue("tut_arrive_to_vp_flag", 0);
			GameStatistic.SetValue("tut_bazooka_enabled_this_stage", 0);
			
			Beh._theModel.EnableFootSteps();
			Beh._haveCurrenValue  = false;
		}
		
		//---------------------------------
		public override void Tick() {
	
			if (CommonCheck_Death())
			{
				return;
			}
			
			StageRoot queStage = null;
			VantagePoint runVantagePoint = null;
			// Uses the current stage's general vantage point until the complete condition is met
			// or the stage has none, then switches to the next stage that has one.
			if (!GameplayRoot.CompleteCondition && LevelRoot.CurrentStage.GeneralVantagePoint != null)
			{
				runVantagePoint = LevelRoot.CurrentStage.GeneralVantagePoint;
				queStage = LevelRoot.CurrentStage;
			}
			else
			{	
				queStage = LevelRoot.NextStageWithVantagePoint;
				if (queStage != null)
				{
					runVantagePoint = queStage.GeneralVantagePoint;
				}
			}
			
			Vector3 direction, desiredPosition;
			float centralColliderCameraLocalX;
			
			direction = Beh.CalculateForwardMoveDirection();
			CalculateDesiredPosition_Running(direction, out desiredPosition, out centralColliderCameraLocalX);

		 	// Values of 1 or more count toward the left counter and -1 or less toward the right
		 	// counter; values in between count toward neither.
		 	if (centralColliderCameraLocalX >= 1f)
			{
			  	GameStatistic.AddValue("tut_run_move_left_counter", 1);
		    }
			
			else if (centralColliderCameraLocalX <= -1f)
			{
				GameStatistic.AddValue("tut_run_move_right_counter", 1);
			}
			
			bool needCheckObstacle = true;
			
			if (runVantagePoint != null)
			{
				float vantagePointDistance = Beh.RunDistance(runVantagePoint.transform.position);
				// A distance of zero or less does not trigger. Unlike the jump branch, this one
				// does not return, so the model, position and camera updates below still run this
				// tick.
				if (vantagePointDistance > 0f && vantagePointDistance < TargetRunningVantagePointDistance)
				{
					Beh.ChangeState<State_RUN_TO_VP>(Pose, runVantagePoint);
					AIAllySpawnSystem.SpawnForFireStage(queStage);
					needCheckObstacle = false;
				}	
			}
			
			if (needCheckObstacle)
			{
				
				ObstacleTrigger hitTrigger = Beh.DetectObstacleCollision(Beh.transform.position, desiredPosition);
				if (hitTrigger != null) /// check if the player has hit the obstacle
				{
					/// recalculate desired move position
					CalculateDesiredPosition_RunningForwardOnly(direction, out desiredPosition);
					
					GameMessenger.Send(GameMessenger.Messages.PlayerHitsObstacle, hitTrigger);
			
				} else {
					/// if the player not hit the obstacle - try to find obstacle possible to hit in Beh.Params.RunningParameters.ShowDodgeTipDistance meters only
					hitTrigger = Beh.DetectObstacleAtDistance(Beh.Params.RunningParameters.ShowDodgeTipDistance, direction);
					
					// PlayerNoReaction and both jump-over reactions count as nothing to dodge, so
					// they hide the message and the dodge button instead.
					if (hitTrigger != null && hitTrigger.GetObstacleReaction(true) != ObstacleTrigger.Reaction.PlayerNoReaction
						&& hitTrigger.GetObstacleReaction(true) != ObstacleTrigger.Reaction.JumpOver25cm
						&& hitTrigger.GetObstacleReaction(true) != ObstacleTrigger.Reaction.JumpOver50cm)
					{
						ObstacleTrigger jumpTrigger = Beh.DetectObstacleAtDistance(Beh.Params.RunningParameters.PrepareAnimationDistance, direction);
						
						if (jumpTrigger != null && jumpTrigger.GetObstacleReaction(true) != ObstacleTrigger.Reaction.PlayerNoReaction
							&& jumpTrigger.GetObstacleReaction(true) != ObstacleTrigger.Reaction.JumpOver25cm
							&& jumpTrigger.GetObstacleReaction(true) != ObstacleTrigger.Reaction.JumpOver50cm)
						{
							if (TutorialHelper.IsSecondMission)
							{
								// In the second mission, a time scale below 0.1 calls
								// RunSlomoEffectImmediately(0) instead of starting the jump, and
								// the check repeats on later ticks.
								if (TimeManager.TimeScale < 0.1f)
								{
									TimeManager.RunSlomoEffectImmediately(0);
								}
								else
								{
									HUD_Controller.HideMessage(HUD_Message.MessagePriority.HIGH);
									Beh.ChangeState<State_JUMP_PREPARE>(Pose, jumpTrigger);
									HUD_Controller.ShowDodgeButton(false);
								}
							}
							else 
							{
								HUD_Controller.HideMessage(HUD_Message.MessagePriority.HIGH);
								Beh.ChangeState<State_JUMP_PREPARE>(Pose, jumpTrigger);
								HUD_Controller.ShowDodgeButton(false);
							}
							// Returns before the position update, so the player is not moved on
							// the tick the jump starts.
							return;
						}
						else
						{
							// The voice line and dodge button fire once per new obstacle.
							// _dodgingTrigger is not cleared when obstacles leave range, so the
							// same obstacle seen again stays silent.
							if (hitTrigger != _dodgingTrigger) /// obstacle changed?
							{
								_dodgingTrigger = hitTrigger;
								Singleton.SoundManager.PlaySound(SoundManager.SOUND_COMMANDER_OBSTACLE);
								HUD_Controller.ShowDodgeButton(true);
							}
						}
						// Stamped on every tick that a dodgeable obstacle is in the tip range.
						Beh.DodgeRealTime = Time.realtimeSinceStartup;
					}
					else
					{
						HUD_Controller.HideMessage(HUD_Message.MessagePriority.HIGH);
						HUD_Controller.ShowDodgeButton(false);
					}
				}
			}
			
			Beh._theModel.UpdateRunAnimation(Beh.RunningSpeed);
			
			Beh.UpdateModelLookDirection((desiredPosition - Beh.transform.position), Beh.Params.RunningParameters.ModelRotationLag);
			Beh.transform.position = desiredPosition;
	
			
			Beh.RunningSmoothCameraPosition(centralColliderCameraLocalX, direction);
		}
		
		//---------------------------------
		public override void Exit() {

			HUD_Controller.HideMessage(HUD_Message.MessagePriority.HIGH);
			Beh._theModel.DisableFootSteps();
		}
		
		public override bool ReadyToChanngeCover
		{
			get
			{
				return false;
			}
		}
	}
}
