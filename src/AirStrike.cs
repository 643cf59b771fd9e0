/*
 * Runs a one-shot air strike as a component that acts on its own once added. At Start a coroutine
 * snapshots every human and tank AI behaviour in the scene and waits two seconds. It then drops a
 * player-owned explosion on each qualifying target in turn, 0.3 seconds apart, and finally
 * destroys its own GameObject. Damage is read only as each explosion is built, so a caller can set
 * it right after adding the component.
 */
using Syleren.AIHuman;
using System.Collections;
using UnityEngine;


public class AirStrike : MonoBehaviour {

	/// <summary>
	/// Copied into all three damage fields of every explosion, for humans and tanks alike.
	/// </summary>
	public float Damage;

    private void Start()
    {
        StartCoroutine(AirStrikeCoroutine());
    }

    private IEnumerator AirStrikeCoroutine() {
	    // Defaults allow 16 human targets with a 2-unit blast; endless gameplay cuts this to 3
	    // targets and 1 unit. This radius applies only to human targets.
	    int maxTargetCount = 16;
		float radius = 2f;
		if (GameplayRoot.Exists() && GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS) {
			maxTargetCount = 3;
			radius = 1f;
		}

        // Targets are captured before the wait, so behaviours spawned during the two seconds are
        // not struck, while ones that die meanwhile are filtered out by IsAlive below.
        AIHumanBehaviour[] behs = FindObjectsOfType(typeof(AIHumanBehaviour)) as AIHumanBehaviour[];
		Syleren.AITank.AITankBehaviour[] tankBehs = FindObjectsOfType(typeof(Syleren.AITank.AITankBehaviour)) as Syleren.AITank.AITankBehaviour[];
        StageRoot currentStage = LevelRoot.CurrentStage;
        // wait until all behaviours are alive and have a correct AABB for every target
		yield return new WaitForSeconds(2f);
		
        foreach (AIHumanBehaviour beh in behs)
        {
            if (!beh.Ally && beh.IsAlive && currentStage == beh.ParentStage)
            {
                // The count is spent before the check, so with the default 16 exactly 16 humans
                // are struck: the 17th takes it to -1 and is skipped. The loop still runs over the
                // remaining behaviours.
                maxTargetCount--;
                if (maxTargetCount < 0)
                    continue;

                // The sound plays first, and the explosion follows 0.3 seconds later at the
                // target's position as it is at that moment, since the transform is read after the
                // wait.
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_AIR_STRIKE_EXPLOSION, beh.transform.position);

                yield return new WaitForSeconds(0.3f);

                GameObject explosion = new GameObject("airStrikeExplosion", new System.Type[] { typeof(Explosion) });
                Explosion exp = explosion.GetComponent<Explosion>();
                exp.explosionType = EffectsRoot.ExplosionType.AirStrike;
                explosion.transform.position = beh.transform.position;
                SerializableProjectileLaunchParameters launchParameters = new SerializableProjectileLaunchParameters();
                launchParameters.Owner = WeaponOwner.Player;
                launchParameters.Damage1 = Damage;
                launchParameters.Damage2 = Damage;
				launchParameters.DamageForTank = Damage;

                launchParameters.Range1 = radius;
                launchParameters.Range2 = radius;
                launchParameters.WeaponType = WeaponType.AIR_STRIKE;

                exp.Fire(launchParameters);
            }
        }

		// Tanks are struck whatever their side or stage, with no target cap and a fixed 2-unit
		// range.
		foreach(Syleren.AITank.AITankBehaviour tankBeh in tankBehs) {
			if (tankBeh.IsAlive)
			{		
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_AIR_STRIKE_EXPLOSION, tankBeh.transform.position);
				yield return new WaitForSeconds(0.3f);
				
				GameObject explosion = new GameObject("airStrikeExplosion", new System.Type[] { typeof(Explosion) });
				Explosion exp = explosion.GetComponent<Explosion>();
				exp.explosionType = EffectsRoot.ExplosionType.AirStrike;
				explosion.transform.position = tankBeh.transform.position;
				SerializableProjectileLaunchParameters launchParameters = new SerializableProjectileLaunchParameters();
				launchParameters.Owner = WeaponOwner.Player;
				launchParameters.Damage1 = Damage;
				launchParameters.Damage2 = Damage;
				launchParameters.DamageForTank = Damage;

				launchParameters.Range1 = 2;
				launchParameters.Range2 = 2;
				launchParameters.WeaponType = WeaponType.AIR_STRIKE;
				
				exp.Fire(launchParameters);
			}				
		}
		
		// Removing the object ends the strike; OnDestroy then stops any coroutine still running on
		// it.
		Destroy(gameObject);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
