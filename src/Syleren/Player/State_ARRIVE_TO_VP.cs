/*
 * On entering, occupies the nearest vantage point, in cover only if the pose is COVER, resets the
 * tutorial move counters, and immediately moves on to running or idle. Exit announces the arrival,
 * and hits are ignored meanwhile.
 */
using UnityEngine;

namespace Syleren.Player
{
	internal class State_ARRIVE_TO_VP : PlayerState
	{
		public override void Enter()
		{
			var vp = LevelRoot.GetNearestVantagePoint(this.Beh.transform.position);

			Beh.OccupyVantagePoint(vp, Pose == EPose.COVER);
			
			// Calling Tick here makes the transition happen on entry rather than a frame later.
			Tick();
			GameStatistic.AddValue("tut_arrive_to_vp_flag", 1);
			GameStatistic.SetValue("tut_move_left_counter", 0);
			GameStatistic.SetValue("tut_move_right_counter", 0);

		}
		public override void Tick()
		{
			if(GameplayRoot.NeedToRun)
			{
				Beh.ChangeState<State_RUN_START>(Pose);
			}
			else
			{
				// Any cover type other than CoverNone idles in COVER pose.
				if(Beh.CurrentVP.CoverType != VantagePoint.CoverTypeEnum.CoverNone)
				{
					Beh.ChangeState<State_IDLE>(EPose.COVER);
				}
				else
				{
					Beh.ChangeState<State_IDLE>(EPose.NORMAL);
				}
			}
		}

		public override void Exit()
		{
			GameMessenger.Send(GameMessenger.Messages.PlayerArrivedVantagePoint);
		}
		
		public override void OnHit(HitDescriptor hd)
		{}

		public override bool IsPlayerAvoidingFight
		{
			get { return false; }
		}

		public override bool ReadyToChanngeCover
		{
			get { return false; }
		}
	}
}
