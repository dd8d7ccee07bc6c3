/*
 * When on, asks the current player, if there is one, to hide the item it is using.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerHideUsingItem
{
	public bool on;
	
	// - - -
	
	public void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		
		if (play != null)
		{
			play.HideUsingItem();
		}
	}
}
