using UnityEngine;

/// <summary>
/// Controls actions of environment.
/// </summary>

[System.Serializable]
public class ActionsEnvironment
{
	public bool change;												// Should change to a new environment.
	public Environment changeTo;									// The environment to change.
	
	public ActionsEnvironment()
	{}
	
	public void CheckAndWork()
	{
		// Works only when change is set, checked here rather than by the caller.
		if(change)
		{
			EnvironmentManager.SetNew(changeTo);
		}
	}
}
