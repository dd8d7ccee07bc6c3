/*
 * Passes one index to SetToCurrentCircuitNextCircuitIndex on each non-null DynamicObject in the
 * array.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionSetDynamicObjectsNextCircuit
{
	public DynamicObject[] dynamicObjects;
	public int newCircuitIndex;
		
	// - - -
	
	public void Set()
	{
		for (int n = 0; n < dynamicObjects.Length; n++)
		{
			if (dynamicObjects[n] != null)
			{
				dynamicObjects[n].SetToCurrentCircuitNextCircuitIndex(newCircuitIndex);
			}
		}	
	}	
}
