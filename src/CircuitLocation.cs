/*
 * Circuit endpoint marker that runs only the shared base start and update.
 */
using UnityEngine;

public class CircuitLocation : BasicObject {

	void Start () {
		StartBase ();
	}
	
	void Update () {
		if(!UpdateBase ()){
			return;
		}
	}
}
