/*
 * Registers itself in Start as the instance that Get returns.
 */
using UnityEngine;

public class EffectsBox : MonoBehaviour {

	public static EffectsBox instance;

	public static EffectsBox Get(){
		return instance;
	}
	
	void Start(){
		instance = this;
	}

}
