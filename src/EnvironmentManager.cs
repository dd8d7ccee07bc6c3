/*
 * Keeps the active environment and routes player sound effects to it. A temporary environment, set
 * with SetTemp, takes priority over the current one but only briefly. The static wrappers reach
 * the instance registered in Start; before it exists they do nothing, or return the displacement
 * unchanged.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour {

	static EnvironmentManager instance;

	public Environment currentEnvironment;
	public Environment tempEnvironment;
	public bool usingTempEnvironment = false;
	public bool stopUsingTempEnvironmentOnNextFrame = false;

	public enum EffectType{
		PlayPlayerSoundStep, PlayPlayerSoundJump, PlayPlayerSoundLand, PlayPlayerSoundFall, PlayPlayerSoundFallHit,
	}

	public static EnvironmentManager Get(){
		return instance;
	}

	public static void SetNew(Environment newEnvironment){
		if(instance == null){
			return;
		}

		instance.SetNewMember (newEnvironment);
	}

	public static void SetTemp(Environment newTempEnvironment){
		if(instance == null){
			return;
		}
		
		instance.SetTempMember (newTempEnvironment);
	}

	public static void MakeEffect(EffectType effectType){
		if(instance == null){
			return;
		}
		
		instance.MakeEffectMember (effectType);
	}

	public static float CheckAndPlayPlayerSoundStep(float displacementCurrent){
		if(instance == null){
			return displacementCurrent;
		}
		
		return instance.CheckAndPlayPlayerSoundStepMember (displacementCurrent);
	}

	void Start(){
		instance = this;
	}

	/// <summary>
	/// The first Update with a temporary environment arms the stop flag, and the next one drops the
	/// environment. SetTemp leaves the flag as it is, so a temporary environment set while the flag
	/// is armed lasts only until the next Update.
	/// </summary>
	void Update(){
		if(usingTempEnvironment){
			if(stopUsingTempEnvironmentOnNextFrame){
				tempEnvironment = null;
				usingTempEnvironment = false;
				stopUsingTempEnvironmentOnNextFrame = false;
			}
			else{
				stopUsingTempEnvironmentOnNextFrame = true;
			}
		}
	}

	/// <summary>
	/// While a temporary environment is in use it is returned even when null, which silences
	/// effects rather than falling back to the current environment.
	/// </summary>
	Environment GetCurrent(){
		if(usingTempEnvironment){
			return tempEnvironment;
		}
		else{
			return currentEnvironment;
		}
	}

	void SetNewMember(Environment newEnvironment){
		currentEnvironment = newEnvironment;
	}
	
	void SetTempMember(Environment newTempEnvironment){
		tempEnvironment = newTempEnvironment;
		usingTempEnvironment = true;
	}

	void MakeEffectMember(EffectType effectType){
		Environment current = GetCurrent ();

		if(current == null){
			return;
		}

		current.MakeEffect (effectType);
	}

	float CheckAndPlayPlayerSoundStepMember(float displacementCurrent){
		Environment current = GetCurrent ();
		
		if(current == null){
			return displacementCurrent;
		}

		return current.CheckAndPlayPlayerSoundStep (displacementCurrent);
	}
}
