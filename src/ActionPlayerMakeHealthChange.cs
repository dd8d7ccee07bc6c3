/*
 * When on and a player exists, reads the health, blink and duration variables at call time and
 * passes them, with the success and death Shooters, to the player's health change.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerMakeHealthChange
{
	public bool on;
	public VarInt health;
	public VarBool respectCurrentBlink;
	public VarFloat newBlinkDuration;
	public Shooter ifWorks;
	public Shooter ifDie;
	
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
			play.MakeHealthChange(health.Get(), respectCurrentBlink.Get(), newBlinkDuration.Get(), ifWorks, ifDie);
		}
	}	
}
