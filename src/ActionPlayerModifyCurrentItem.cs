/*
 * When on, runs each Group in turn. Each Group asks the current player to modify its in-use item
 * once for every listed item type, passing the modifier and moment switches and their values.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerModifyCurrentItem
{
	public bool on;
	public Group[] items;
	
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
		
		foreach (Group group in items)
		{
			group.CheckAndWork();
		}
	}
	
	// - - -
	
	[System.Serializable]
	public class Group
	{
		public Item.Type[] types;
		public bool applyModifier;
		public int modifierIndex;
		public bool changeMoment;
		public int moment;
		
		// - - -
		
		public void CheckAndWork()
		{
			PlayerController play = PlayerController.Get();
			
			if (play == null)
			{
				return;
			}
			
			// Every listed type gets the same modifier and moment settings, and an empty types
			// array makes no call.
			foreach (Item.Type itemType in types)
			{
				play.ModifyUsingItem(itemType, applyModifier, modifierIndex, changeMoment, moment);
			}
		}
	}
}
