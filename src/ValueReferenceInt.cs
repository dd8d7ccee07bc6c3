/*
 * A component whose only state is one public int value.
 */
using UnityEngine;

public class ValueReferenceInt : BasicObject {
	
	public int value;
}
