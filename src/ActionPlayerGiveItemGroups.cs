/*
 * When on and the array is not empty, hands the item groups to the current player, if one exists.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerGiveItemGroups
{
	public bool on;
	public ItemGroup[] itemGroups;
	
	// - - -
	
	public void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		if (itemGroups.Length <= 0)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		
		if (play != null)
		{
			play.ReceiveItemGroups(itemGroups);
		}
	}
}
