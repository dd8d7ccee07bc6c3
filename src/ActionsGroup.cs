using UnityEngine;

/// <summary>
/// Controls actions.
/// </summary>

[System.Serializable]
public class ActionsGroup 
{
	public Action[] actions;									// Actions that can happen at the shot.
		
	public ActionsGroup()
	{}
	
	public void Make()
	{
		// Runs every action in array order.
		for(int i = 0; i < actions.Length; i++)
		{
			Make(i);
		}
	}
	
	public void Make(int index)
	{
		// Out-of-range indexes are ignored rather than throwing.
		if(index < 0) return;
		if(index >= actions.Length) return;
		
		actions[index].Make();
	}
}
