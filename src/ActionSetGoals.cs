using UnityEngine;

/// <summary>
/// Controls actions of set goals status.
/// </summary>

[System.Serializable]
public class ActionSetGoals
{
	public int[] ids;									// IDs of the goals to modify.
	public bool on;										// Status to the goals.
	
	public ActionSetGoals()
	{}
	
	/// <summary>
	/// Sets the goals status.
	/// </summary>
	public void Make()
	{
		// Every listed goal id gets the same status; a repeated id is simply set again.
		for(int i = 0; i < ids.Length; i++)
		{
			GoalManager.Set(ids[i], on);
		}
	}
}
