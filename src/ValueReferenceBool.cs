/*
 * A component whose only state is one public bool value.
 */
using UnityEngine;

public class ValueReferenceBool : BasicObject {
	
	public bool value;
}
