/*
 * When on, tells the current player to follow, using the selected following type.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerFollow
{
	public bool on;
	public PlayerController.Variables.Following.Type type;
		
	// - - -
	
	public void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		play.Follow(type);
	}	
}
