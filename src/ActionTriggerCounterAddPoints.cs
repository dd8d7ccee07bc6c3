/*
 * Adds the same number of points to each listed TriggerCounter and passes the check flag along
 * with them.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionTriggerCounterAddPoints
{
	public TriggerCounter[] triggers;
	public int points = 1;
	public bool check = true;
	
	// - - -
	
	public void Check()
	{
		for (int n = 0; n < triggers.Length; n++)
		{
			triggers[n].AddPoints(points, check);
		}
	}	
}
