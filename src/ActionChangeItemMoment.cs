/*
 * Sets the same moment value on every listed Item and skips null slots in the array.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionChangeItemMoment
{
	public Item[] items;
	public int moment;
		
	// - - -
	
	public void Set()
	{
		foreach (Item item in items)
		{
			if (item == null)
			{
				continue;
			}
			
			item.ChangeMoment(moment);
		}
	}
}
