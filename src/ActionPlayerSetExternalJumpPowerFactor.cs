/*
 * When on, stores value as the current player's jump power factor and replaces the previous one.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerSetExternalJumpPowerFactor : ActionPlayerSetExternalFactor
{
	// - - -

	public override void CheckAndWork()
	{
		if (!on)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		play.attributes.jumpPowerFactor = value;
	}	
}
