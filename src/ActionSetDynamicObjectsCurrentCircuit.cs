/*
 * Sets one circuit index on each listed DynamicObject. It skips null slots and, when
 * setOnlyIfIsInIdleState is true, any object that is not idle.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionSetDynamicObjectsCurrentCircuit
{
	public DynamicObject[] dynamicObjects;
	public int newCircuitIndex;
	public bool setOnlyIfIsInIdleState = true;
		
	// - - -
	
	public void Set()
	{
		DynamicObject dynamicObject;
		
		for (int n = 0; n < dynamicObjects.Length; n++)
		{
			dynamicObject = dynamicObjects[n];
			
			if (dynamicObject == null)
			{
				continue;
			}
			
			// This works out to !setOnlyIfIsInIdleState || IsIdle(), and IsIdle is only called
			// when the flag is set.
			if ((setOnlyIfIsInIdleState && dynamicObject.IsIdle()) || !setOnlyIfIsInIdleState)
			{
				dynamicObject.SetCurrentCircuit(newCircuitIndex);
			}
		}	
	}	
}
