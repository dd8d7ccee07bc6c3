/*
 * Creates circuit endpoint objects on request. The static CreateLocation forwards to the instance
 * registered in Start, which clones the location template at the given pose, names it and parents
 * it under the start or end holder. With no registered instance it returns null.
 */
using UnityEngine;

public class CircuitManager : MonoBehaviour {

	static CircuitManager instance;

	public CircuitLocation locationTemplate;

	public Transform autoStartLocation;
	public Transform autoEndLocation;

	public enum AutoLocation{
		Start, End
	}

	public static CircuitManager Get(){
		return instance;
	}

	public static CircuitLocation CreateLocation(Vector3 newPosition, Quaternion newRotation, string newName, AutoLocation newPlace){
		if(instance == null){
			return null;
		}

		return instance.CreateLocationMember (newPosition, newRotation, newName, newPlace);
	}

	void Start(){
		instance = this;
	}

	CircuitLocation CreateLocationMember(Vector3 newPosition, Quaternion newRotation, string newName, AutoLocation newPlace){
		CircuitLocation circuitLocation = Instantiate (locationTemplate, newPosition, newRotation) as CircuitLocation;

		circuitLocation.name = newName;

		// Any value other than Start puts the location under the end holder.
		circuitLocation.transform.parent = (newPlace == AutoLocation.Start) ? autoStartLocation : autoEndLocation;

		return circuitLocation;
	}
}
