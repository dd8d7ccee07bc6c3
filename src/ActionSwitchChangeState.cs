/*
 * Sets the on flag of every listed Switch to true for TurnOn or to false for TurnOff. None leaves
 * the switches unchanged.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionSwitchChangeState
{
	public Switch[] switches;
	public Change change;
		
	// - - -
	
	public void Make()
	{
		if (change != Change.None)
		{
			foreach (Switch switchOne in switches)
			{
				switchOne.on = (change == Change.TurnOn);
			}
		}
	}
	
	// - - -
	
	public enum Change
	{
		None,
		TurnOn,
		TurnOff
	}
}
