/*
 * A component holding one public string, which starts empty rather than null.
 */
using UnityEngine;

public class ValueReferenceString : BasicObject {
	
	public string value = string.Empty;
}
