/*
 * When on and the type list is not empty, asks the current player, if one exists, to remove items
 * of those types.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerRemoveItems
{
	public bool on;
	public Item.Type[] itemTypes;
	
	// - - -
	
	public void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		if (itemTypes.Length <= 0)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		
		if (play != null)
		{
			play.RemoveItems(itemTypes);
		}
	} 
}
