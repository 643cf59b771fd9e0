/*
 * Holds a grenade in the model's hand, plays the start of the throw, launches the grenade toward
 * whatever the screen centre points at, then plays the end of the throw and returns to State_IDLE.
 * Control passes through two animation callbacks. The start callback sets _endStartThrowGrenade,
 * which Tick turns into a single DoThrowGrenade call, and the end callback sets _finished. Exit
 * kills the grenade if it was never launched.
 */
using System;
using UnityEngine;
using Syleren;

namespace Syleren.Player
{
	// ELEMENTARY STATES
	
	//----------------------------------
	//
	class State_GRENADE_THROW : PlayerState_ShootingCommon
	{
		bool _finished;
		Grenade _grenade;
		Transform _grenadeBindTranform;
		bool _hasThrown;
		bool _endStartThrowGrenade;
		
		//---------------------------------	
		public State_GRENADE_THROW()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			_finished = false;
			_hasThrown = false;
			_endStartThrowGrenade = false;
			Beh.FriendlyFire = false;
			// weapon binding 
			GameObject grenadePrefab = Utils.LoadAssetByPath("Assets/Resources/Prefabs/Weapons/Grenade.prefab") as GameObject;
			Grenade grenadeBase = grenadePrefab.GetComponent<Grenade>();
			_grenade = ProjectileFactory.InstantiateProjectile(grenadeBase) as Grenade;
			_grenade.EnablePhysics(false);
			// gets pose
			VantagePoint.CoverTypeEnum cover = (Pose == EPose.COVER) ? Beh.CurrentVP.CoverType : VantagePoint.CoverTypeEnum.CoverNone;
			// Standing-right cover holds the grenade in the left hand; every other pose and cover
			// uses the right hand.
			if (cover == VantagePoint.CoverTypeEnum.CoverStandingRight)
			{
				_grenadeBindTranform = Beh._theModel.GrenadeLeftBindDummy;
			}
			else
			{
				_grenadeBindTranform = Beh._theModel.GrenadeRightBindDummy;
			}
			
			_grenade.BindTo(_grenadeBindTranform);
			Beh._theModel.DoStartThrowGrenade( DoAfterHit,  cover);
			GameMessenger.Send(GameMessenger.Messages.PlayerStartThrowGrenade);
			
			// Counts every throw attempt in the statistics, whether or not the grenade is later
			// launched.
			GameStatistic.AddValue("tut_grenade_throw", 1);
		}

		void DoAfterHit()
		{
			_endStartThrowGrenade = true;
		}
		
		//---------------------------------
		public override void Tick() {
			
			bool haveWin = CommonCheck_Win();
	
			if (!haveWin)
			{
				ProcessAimingWithTouch();
			}
	
			if (Pose == EPose.COVER)
			{
				UpdateModelLookByVP();
			}	
			else
			{	
				UpdateModelLookByAiming();
			}
			
			if (CommonCheck_Cover())
			{
		//  Workaround for one frame landing, like in State_RELOAD	
				return;
			}
	
			if (_finished) 
				Beh.ChangeState<State_IDLE>(Pose);
	
			if(haveWin)
			{
				DoPreWin();
			}

			else if (CommonCheck_Death())
			{
			}
			else if (CommonCheck_Move())
			{
			}
			else if (CommonCheck_Cover())
			{
			}
			else if (_endStartThrowGrenade)
			{
				// Cleared before the call so the throw runs only once per start callback.
				_endStartThrowGrenade = false;
				DoThrowGrenade();
			}
		
		}
		
		//---------------------------------	
		public override void Exit() {
			PopScope();
			Beh._theModel.CancelDelegate();
			// A grenade still held when the state ends, for example after death or a move, is
			// unbound and killed.
			if (!_hasThrown)
			{
				_grenade.BindTo(null);
				_grenade.Kill();
			}
			
			GameMessenger.Send(GameMessenger.Messages.PlayerEndThrowGrenade);
		}


		void DoThrowGrenade()
		{
			// Launches only while the grenade still exists and is parented to the bind dummy.
			if (_grenade && _grenade.transform.parent != null)
			{
				
				float dist = 15f;
				Vector3 direction = CameraRoot.ScreenCenterRay.direction;
				Ray cameraRay = CameraRoot.ScreenCenterRay;
				
				Vector3 point;
				RaycastHit[] hits = Physics.RaycastAll(cameraRay, Mathf.Infinity);
				RaycastHit info;
				// Aims at the closest hit along the screen-centre ray, or 15 units along that ray
				// when there is none. For example, with no hit, ray origin (0,2,-1) and direction
				// (0,0,1) give point (0,2,14); with the hand at (0,1,0), direction becomes
				// (0,1,14) and EndPosition lands back on (0,2,14).
				if(Utils.ClosestRayCastHit(cameraRay.origin, hits, false, out info, 4f))
				{			
					point = info.point;
				}
				else
				{
					point = cameraRay.origin + cameraRay.direction * dist;
				}
				
				direction = point - _grenadeBindTranform.position;
				
				global::SerializableProjectileLaunchParameters par = new global::SerializableProjectileLaunchParameters();
				par.StartPosition = _grenadeBindTranform.position;
				par.EndPosition = _grenadeBindTranform.position + direction;
				par.Damage1 = _grenade.Damage;
				par.Damage2 = _grenade.TankDamage;
				par.DamageForTank = _grenade.TankDamage;
				par.Range1 = _grenade.Range;
				par.Range2 = _grenade.TankRange;
				par.Owner = global::WeaponOwner.Player;
				par.PowerExplosion = 30000f;
				par.WeaponType = global::WeaponType.GRENADE;
				
				_grenade.Fire(par);
				
				VantagePoint.CoverTypeEnum cover = (Pose == EPose.COVER) ? Beh.CurrentVP.CoverType : VantagePoint.CoverTypeEnum.CoverNone;
				Beh._theModel.DoEndThrowGrenade(delegate{_finished = true;}, cover);
				
				
				Singleton.PlayerData.GrenadesAmount --;
				
				GameAnalytics.ConsumableUsed("grenade", "grenade");
				GameAnalyticsKontagent.ConsumableUsed("grenade");	
				
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_PLAYER_THROW_GRENADE_VOICE);
			}
			
			// Set even when the guard above skipped the launch, so Exit will not kill the grenade
			// in that case.
			_hasThrown = true;
		}
		
		public override bool ReadyToChanngeCover { get { return true; } }
	}
}
