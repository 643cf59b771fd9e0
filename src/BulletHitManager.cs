/*
 * Delivers hit descriptors to hit objects and, for player shots at living humanoid targets, may
 * first turn the hit into the special effect granted by the player's current armor.
 * ModifierHitByPlayerHelmet decides whether the effect procs, using a countdown, a cooldown and a
 * carry-over flag kept in static fields that all calls share. The FillHitDescriptor methods then
 * rewrite the descriptor for each effect type. When a filler delivers its own messages, as the
 * explosion does, SendHitDescriptor skips its usual OnHit send.
 */
using UnityEngine;

public class BulletHitManager  
{
	/// <summary>
	/// eventTimeBase holds 1 / ProbabilityForSpecial and eventTime counts down from it; any value
	/// of zero or less makes the next roll reseed both.
	/// </summary>
	private static float eventTimeBase = -1;
	private static float eventTime = -1;

	/// <summary>
	/// Time.time of the last applied effect, used for the armor's TimeOut cooldown.
	/// </summary>
	private static float lastTime = 0;

	// Флаг, который призван решить следующую проблему: иногда (как правило при Probability системе) (в стелсе) по AI_humanoid может не попасть ни одна пуля и 
	// не будет проверки по эффекту не нанесения урона (Probability система), из-за этого 'эффект' будет реализован позже (когда попадет первая пуля, проверка)
	private static bool _needSpecialHitApply = false;
	
	// возвращает hitType, описывающий наведенный бонус энергетического шлема
	private static HitType ModifierHitByPlayerHelmet(float fireRate, out BaseAdditionalInfo addInfo)
	{
		// Worked example: ProbabilityForSpecial 0.1 gives a base of 10. Firing at 5 shots per
		// second takes 0.2 off the countdown on each call, and a call procs when a random value in
		// 0..10 exceeds what remains. The chance therefore grows with every miss and is near
		// certain once the countdown falls to zero.
		addInfo = null;
		
		// проверка на null
		if (Singleton.PlayerData.CurrentArmor == null)
			return  HitType.None;
		
		ArmorBonusInfo armorBonusInfo = Singleton.PlayerData.CurrentArmor.ArmorBonusInfo;
		
		if (armorBonusInfo == null)
			return HitType.None;
		
		if (armorBonusInfo.ProbabilityForSpecial <= 0)
			return HitType.None;
		
		// Within TimeOut seconds of the last applied effect nothing is rolled and the countdown
		// does not advance.
		if (Mathf.Abs(Time.time - lastTime) < armorBonusInfo.additionInfo.TimeOut)
			return HitType.None;
		
		// The countdown is reseeded only after it has reached zero or below, not when an effect
		// procs, so after a proc the next roll continues from the remaining value.
		if (eventTime <= 0)
		{
			eventTimeBase = 1f  / armorBonusInfo.ProbabilityForSpecial;
			eventTime = eventTimeBase;
		}
		
		float deltaTime = 0;
		// Each call advances the countdown by one shot interval, but never by less than the frame
		// time. A fireRate of zero or less uses the frame time alone; at 60 fps, fireRate 100
		// advances by 0.0167 rather than 0.01.
		if (fireRate > 0)
			deltaTime = 1 / fireRate;
		
		if (deltaTime < Time.deltaTime)
			deltaTime = Time.deltaTime;
		
		eventTime = eventTime - deltaTime;
		
		// если случайное число в диапазоне 0.0..eventTimeBase больше, чем eventTime, то применяем к щиту
		if (Random.Range(0.0f, eventTimeBase) > eventTime || _needSpecialHitApply)
		{
			_needSpecialHitApply = true;
			addInfo = armorBonusInfo.additionInfo;
			return GetHitTypeBySpecialType(addInfo.SpecialType);
		}
		
		return HitType.None;
	}
	
	public static HitType GetHitTypeBySpecialType(ArmorSpecialType sType)
	{
		// Any special type without a case maps to HitType.None, which SendHitDescriptor treats as
		// no effect.
		switch (sType)
		{
		case ArmorSpecialType.FIRE:
			return HitType.Fire_Hit;
		case ArmorSpecialType.FROST:
			return HitType.Freeze_Hit;
		case ArmorSpecialType.CRITICAL_STRIKE:
			return HitType.CriticalStrike_Hit;
		case ArmorSpecialType.RADIATION:
			return HitType.XRay_Hit;
		case ArmorSpecialType.EXPLOSIVE:
			return HitType.Explosion_Hit;
		case ArmorSpecialType.TESLA:
			return HitType.Lightning_Hit;
		case ArmorSpecialType.CHAOS:
			return HitType.Chaos_Hit;
		case ArmorSpecialType.SURRENDER:
			return HitType.Surrender_Hit;
		default:
			return HitType.None;
		}
	}
	
	
	private static void FillHitDescriptorByHitType(AIHumanBehaviour_Wrapper beh, HitType hitType, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                               ref HitDescriptor hitDescr)
	{
		// Hit types without a case, None among them, leave the descriptor unchanged.
		switch (hitType)
		{
		case HitType.Freeze_Hit:
			FillHitDescriptorFreeze(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.Fire_Hit:
			FillHitDescriptorFire(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.Lightning_Hit:
			FillHitDescriptorLightning(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.XRay_Hit:
			FillHitDescriptorXRay(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.CriticalStrike_Hit:
			FillHitDescriptorCriticalStrike(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.Explosion_Hit:
			FillHitDescriptorExplosion(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.Surrender_Hit:
			FillHitDescriptorSurrender(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		case HitType.Chaos_Hit:
			FillHitDescriptorChaos(beh, damageMultiplier, addInfo, ref hitDescr);
			break;
		}
	}
	
	
	public static void SendHitDescriptor(float damageMultiplier, float fireRate, HitDescriptor hitDescr)
	{
		// For callers that do not need to know whether the descriptor was altered.
		bool changedHitDesr;
		SendHitDescriptor(damageMultiplier, fireRate, hitDescr, out changedHitDesr);
	}

	public static void SendHitDescriptor(float damageMultiplier, float fireRate, HitDescriptor hitDescr, out bool changedHitDesr)
	{
		changedHitDesr = false;
		// A null descriptor is ignored; a non-null one needs at least one collider, because
		// colliders[0] is read without a check.
		if (hitDescr == null)
			return;

		AIHumanBehaviour_Wrapper beh = Utils.GetComponentInParent<AIHumanBehaviour_Wrapper>(hitDescr.colliders[0].gameObject);
		
		// Only player shots at a living humanoid wrapper can roll an armor effect; every other hit
		// goes straight to the OnHit send below.
		if (hitDescr.projectileOwner == WeaponOwner.Player && beh != null && beh.IsAlive)
		{
			BaseAdditionalInfo addInfo;
			HitType hitType = ModifierHitByPlayerHelmet(fireRate, out addInfo);
			if (hitType != HitType.None)
			{
				// The array reference is kept so that a filler which replaced the collider list
				// can be detected by a reference comparison. This also catches a chaos effect that
				// resolved to an explosion while hitType is still Chaos_Hit.
				Collider[] originalColliders = hitDescr.colliders;
				FillHitDescriptorByHitType(beh, hitType, damageMultiplier, addInfo, ref hitDescr);
				changedHitDesr = true;
				// Recording the time starts the cooldown, and clearing the flag means the next
				// effect needs a fresh roll.
				lastTime = Time.time;
				_needSpecialHitApply = false;
				if (hitType == HitType.Explosion_Hit || hitDescr.colliders != originalColliders) return; // Весь функционал описан в та функция, возвращаемся
			}
		}
		
		// OnHit goes to the first collider's transform and its ancestors, and a missing receiver
		// is not an error. For effect hits it carries the rewritten descriptor, for example a
		// freeze with zero damage.
		hitDescr.colliders[0].transform.SendMessageUpwards("OnHit", hitDescr, SendMessageOptions.DontRequireReceiver);
	}
	
	
	private static void FillHitDescriptorFreeze(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                            ref HitDescriptor hitDescr)
	{
		if (hitDescr == null || hitDescr.colliders[0] == null)
			return;
		
		FreezeInfo freezeInfo = addInfo as FreezeInfo;
		
		if (freezeInfo == null)
			return;
		
		// Both freeze flags are set just above, so freezeDuration always takes the info's
		// duration.
		hitDescr.damage = 0f;
		hitDescr.hitType = WeaponHitType.FREEZE;
		hitDescr.freeze = true;
		hitDescr.tankFreeze = true;
		
		hitDescr.freezeDuration = hitDescr.freeze || hitDescr.tankFreeze ? freezeInfo.Duration : 0;
		
		hitDescr.procMessageId = addInfo.ProcMessageId;
		hitDescr.needShowProcMessage = true;
	}
	
	private static void FillHitDescriptorFire(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                          ref HitDescriptor hitDescr)
	{
		if (hitDescr == null || hitDescr.colliders[0] == null)
			return;
		
		FireInfo fireInfo = addInfo as FireInfo;
		
		if (fireInfo == null)
			return;
		
		hitDescr.damage = 0;
		hitDescr.fireImmolate = true;
		hitDescr.fireImmolateDuration = fireInfo.ImmolateDuration;
		hitDescr.fireImmolateDamage = fireInfo.ImmolateDamage;
		
		// Confusion is added only when Random.value falls below ConfuseChance, so a chance of 0.25
		// confuses about one hit in four; the plague fields are copied in every case.
		if (Random.value < fireInfo.ConfuseChance)
		{
			hitDescr.fireConfuse = true;
			hitDescr.fireConfuseDuration = fireInfo.ConfuseDuration;
		}

		hitDescr.firePlagueAOE = fireInfo.ImmolatePlagueAOE;
		hitDescr.fireImmolatePlagueChance = fireInfo.ImmolatePlagueChance;
		hitDescr.fireImmolatePlagueDamage = fireInfo.ImmolatePlagueDamage;
		hitDescr.fireImmolatePlagueDuration = fireInfo.ImmolatePlagueDuration;
		
		hitDescr.hitType = WeaponHitType.FLAMETHROWER;
		hitDescr.procMessageId = addInfo.ProcMessageId;
		hitDescr.needShowProcMessage = true;
	}
	
	private static void FillHitDescriptorLightning(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                               ref HitDescriptor hitDescr)
	{
		if (hitDescr == null || hitDescr.colliders[0] == null)
			return;
		
		LightningInfo lightningInfo = addInfo as LightningInfo;
		
		if (lightningInfo == null)
			return;
		
		// Bullet damage is replaced by stun damage and a stun duration taken from the lightning
		// info.
		hitDescr.damage = 0f;
		hitDescr.hitType = WeaponHitType.TESLA;
		hitDescr.stun = true;
		hitDescr.stunDamage = lightningInfo.Damage;
		hitDescr.stunDuration = lightningInfo.Duration;
		hitDescr.procMessageId = addInfo.ProcMessageId;
		hitDescr.needShowProcMessage = true;
	}
	
	private static void FillHitDescriptorXRay(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                          ref HitDescriptor hitDescr)
	{
		if (hitDescr == null || hitDescr.colliders[0] == null)
			return;
		
		RadiationInfo radiationInfo = addInfo as RadiationInfo;
		
		if (radiationInfo == null)
			return;
		
		// Unlike the freeze, fire, lightning, critical and surrender fillers, this one also zeroes
		// tank damage.
		hitDescr.damageForTank = 0f;
		hitDescr.damage = 0f;
		hitDescr.xray = true;
		hitDescr.xrayDamage = radiationInfo.Damage;
		hitDescr.xrayDuration = radiationInfo.Duration;
		hitDescr.hitType = WeaponHitType.XRAY;
		hitDescr.procMessageId = addInfo.ProcMessageId;
		hitDescr.needShowProcMessage = true;
	}
	
	private static void FillHitDescriptorExplosion(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                               ref HitDescriptor hitDescr)
	{
		if (hitDescr == null)
			return;
		
		ExplosionInfo explosionInfo = addInfo as ExplosionInfo;
		
		if (explosionInfo == null)
			return;

		// The mask covers the decoration and water layers plus the opposing side: enemies for
		// player or ally shots, otherwise allies and the player. NameToLayer returns -1 for an
		// unknown name, which the 0x1f mask turns into layer 31.
		int layerMask = 1 << LayerMask.NameToLayer("medium_decoration");
		layerMask |= 1 << (LayerMask.NameToLayer("medium_decoration_water_reflection") & 0x1f);
		layerMask |= 1 << (LayerMask.NameToLayer("small_decoration_water_reflection") & 0x1f);
		layerMask |= hitDescr.projectileOwner == WeaponOwner.Player || hitDescr.projectileOwner == WeaponOwner.Ally ? 
			1 << (Const.EnemyLayer & 0x1f) : 1 << (Const.AllyLayer & 0x1f) | 1 << (Const.PlayerLayer & 0x1f);
		layerMask |= 1 << (LayerMask.NameToLayer("Water") & 0x1f);
		
		Vector3 explosionPosition = hitDescr.position;
		Collider[] colliders = Physics.OverlapSphere(explosionPosition, explosionInfo.Radius, layerMask );

		// First pass: every collider within Radius gets regular damage scaled by damageMultiplier
		// and no tank damage. position is zeroed, so receivers use explosionPosition as the
		// centre.
		if (colliders.Length > 0)  
		{
			hitDescr.colliders = colliders;
			hitDescr.damage = explosionInfo.Damage * damageMultiplier;
			hitDescr.damageForTank = 0;
			hitDescr.explosionPosition = explosionPosition;
			hitDescr.position = Vector3.zero;
			hitDescr.explosion = true;
			hitDescr.hitType = WeaponHitType.NONE;
			
			hitDescr.killedMessageId = addInfo.KilledMessageId;
			hitDescr.needShowKilledMessage = true;
			
			hitDescr.powerExplosion = explosionInfo.PowerExplosion;
			Utils.DeliverOnHitMessage(colliders, hitDescr);
		}
		
		bool isUnderWater = false;
		// The blast counts as underwater when an overlapping Water object's transform lies above
		// the centre minus 0.2. For example, water at y 5.0 and a blast at 5.1 qualifies because
		// 5.2 > 5.1.
		foreach (Collider col in colliders)
		{
			if (col.transform.gameObject.GetComponent<Water>() != null)
			{
				if (col.transform.position.y + 0.2f > explosionPosition.y)
				{
					isUnderWater = true;
				}
			}
		}
		
		// Tank pass: only player or ally shots search EnemyTankLayer within TankRadius. Other
		// owners use mask 0, which matches no layer, so they never reach tanks here.
		layerMask = hitDescr.projectileOwner == WeaponOwner.Player || hitDescr.projectileOwner == WeaponOwner.Ally ? 
			1 << Const.EnemyTankLayer : 0;
		colliders = Physics.OverlapSphere(explosionPosition, explosionInfo.TankRadius, layerMask);
		
		if (colliders.Length > 0)
		{
			hitDescr.colliders = colliders;
			hitDescr.damage = 0;
			hitDescr.damageForTank = explosionInfo.TankDamage * damageMultiplier;
			hitDescr.explosionPosition = explosionPosition;
			hitDescr.position = Vector3.zero;
			hitDescr.explosion = true;
			hitDescr.hitType = WeaponHitType.NONE;
			
			hitDescr.killedMessageId = addInfo.KilledMessageId;
			hitDescr.needShowKilledMessage = true;
			
			hitDescr.powerExplosion = explosionInfo.PowerExplosion;
			Utils.DeliverOnHitMessage(colliders, hitDescr);
		}
		
		// The grenade explosion effect plays at the centre even when neither pass found a
		// collider.
		EffectsRoot.ExplosionType explosionType = EffectsRoot.ExplosionType.GrenadeExplosion;
		EffectsRoot.PlayExplosion(explosionType, explosionPosition, isUnderWater);
	}
	
	private static void FillHitDescriptorCriticalStrike(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                                    ref HitDescriptor hitDescr)
	{
		if (hitDescr == null)
			return;
		
		CriticalStrikeInfo criticalStrikeInfo = addInfo as CriticalStrikeInfo;
		
		if (criticalStrikeInfo == null)
			return;
		
		// The existing damage is multiplied, so 40 with Multiplier 2.5 gives 100; damageMultiplier
		// is not applied again, and tank damage is unchanged.
		hitDescr.damage *= criticalStrikeInfo.Multiplier;
		hitDescr.criticalStrike = true;
		hitDescr.procMessageId = addInfo.ProcMessageId;
		hitDescr.needShowProcMessage = true;
		// отталкивание объекта от оригинальной точки
		hitDescr.knockback = true;
	}
	
	private static void FillHitDescriptorChaos(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                           ref HitDescriptor hitDescr)
	{
		if (hitDescr == null)
			return;
		
		ChaosInfo chaosInfo = addInfo as ChaosInfo;
		
		if (chaosInfo == null)
			return;
		
		// The concrete effect comes from ChaosInfo and is dispatched by its own special type, so
		// its messages and values replace those of the chaos info.
		BaseAdditionalInfo newAddInfo = chaosInfo.GetAdditionalInfo();
		FillHitDescriptorByHitType(beh, GetHitTypeBySpecialType(newAddInfo.SpecialType), 
		                           damageMultiplier, newAddInfo, ref hitDescr);
	}
	
	private static void FillHitDescriptorSurrender(AIHumanBehaviour_Wrapper beh, float damageMultiplier, BaseAdditionalInfo addInfo,
	                                               ref HitDescriptor hitDescr)
	{
		if (hitDescr == null || hitDescr.colliders[0] == null || beh == null)
			return;
		
		SurrenderInfo surrenderInfo = addInfo as SurrenderInfo;
		
		if (surrenderInfo == null)
			return;
		
		// Roll: a target that cannot surrender has y scaled into 0..0.66, so in practice it gets
		// only a grenade drop below 0.33 or confusion; a roll of 0.9 becomes 0.594, which
		// confuses. Random.value can return exactly 1, which still gives 0.66 and therefore
		// surrender.
		float y = Random.value;
		
		y = beh.Params.SurrendererParams.DoSurrendering ? y : y * 0.66f;
		
		if (y < 0.33f)
		{
			hitDescr.grenadeDrop = true;
		}
		else if (y < 0.66f)
		{
			hitDescr.confuse = true;
			hitDescr.confuseDuration = surrenderInfo.Duration;
		}
		else
		{
			hitDescr.surrender = true;
		}
		
		hitDescr.damage = 0f;
		hitDescr.hitType = WeaponHitType.PSYCHO;
		
		hitDescr.killedMessageId = addInfo.KilledMessageId;
		hitDescr.procMessageId = addInfo.ProcMessageId;
		
		hitDescr.needShowProcMessage = true;
		hitDescr.needShowKilledMessage = false;
	}
}
