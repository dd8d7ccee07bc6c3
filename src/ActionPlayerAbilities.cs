/*
 * When on and a player exists, adds the listed abilities and then removes the listed ability ids,
 * skipping either call when its array is empty.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerAbilities
{
	public bool on;
	public Ability[] add;
	public Ability.Id[] remove;

	// - - -
	
	public void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		
		if (play == null)
		{
			return;
		}
		
		if (add.Length > 0)
		{
			play.AddAbilities(add);
		}
		
		if (remove.Length > 0)
		{
			play.RemoveAbilities(remove);
		}
	}
}
