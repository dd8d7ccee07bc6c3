/*
 * Re-parents the current player's transform under the given Transform. A null target leaves the
 * player untouched.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerChangeParent
{
	public Transform newParent;
	
	// - - -
	
	public void CheckAndWork()
	{
		if (newParent == null)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		play.transform.parent = newParent;
	}	
}
