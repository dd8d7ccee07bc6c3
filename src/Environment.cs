/*
 * Holds the player sound packs for one kind of surface and plays those that match an environment
 * effect. Jumps, landings and hit falls play two packs.
 */
using UnityEngine;

public class Environment : MonoBehaviour {

	public Sound.Pack playerSoundSteps;
	public Sound.Pack playerSoundJump;
	public Sound.Pack playerSoundJumpGround;
	public Sound.Pack playerSoundLand;
	public Sound.Pack playerSoundLandGround;
	public Sound.Pack playerSoundFall;
	public Sound.Pack playerSoundFallHit;
	public Sound.Pack playerSoundFallHitGround;

	public float playerDisplacementToDropStepSound = 3;

	void CheckAndPlaySound(Sound.Pack sounds){
		sounds.CheckAndPlay();
	}

	public void MakeEffect(EnvironmentManager.EffectType effectType){
		switch(effectType){
		case EnvironmentManager.EffectType.PlayPlayerSoundStep:
			CheckAndPlaySound (playerSoundSteps);
			break;
		case EnvironmentManager.EffectType.PlayPlayerSoundJump:
			CheckAndPlaySound (playerSoundJump);
			CheckAndPlaySound (playerSoundJumpGround);
			break;
		case EnvironmentManager.EffectType.PlayPlayerSoundLand:
			CheckAndPlaySound (playerSoundLand);
			CheckAndPlaySound (playerSoundLandGround);
			break;
		case EnvironmentManager.EffectType.PlayPlayerSoundFall:
			CheckAndPlaySound (playerSoundFall);
			break;
		case EnvironmentManager.EffectType.PlayPlayerSoundFallHit:
			CheckAndPlaySound (playerSoundFallHit);
			CheckAndPlaySound (playerSoundFallHitGround);
			break;
		}
	}

	/// <summary>
	/// Plays one step sound once the accumulated displacement reaches the threshold. It then
	/// removes whole thresholds while the value stays above it and returns the remainder. With
	/// threshold 3, 7.5 plays one sound and returns 1.5, while exactly 6 returns 3.
	/// </summary>
	public float CheckAndPlayPlayerSoundStep(float displacementCurrent){
		if(displacementCurrent >= playerDisplacementToDropStepSound){
			MakeEffect (EnvironmentManager.EffectType.PlayPlayerSoundStep);
			for(;displacementCurrent > playerDisplacementToDropStepSound;){
				displacementCurrent -= playerDisplacementToDropStepSound;
			}
		}
		return displacementCurrent;
	}
}
