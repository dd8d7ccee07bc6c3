/*
 * A component whose only state is one public float value.
 */
using UnityEngine;

public class ValueReferenceFloat : BasicObject {
	
	public float value;
}
