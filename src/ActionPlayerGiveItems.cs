/*
 * When on and the array is not empty, hands the items to the current player, if one exists.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerGiveItems
{
	public bool on;
	public Item[] items;
	
	// - - -
	
	public void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		if (items.Length <= 0)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		
		if (play != null)
		{
			play.ReceiveItems(items);
		}
	}
}
