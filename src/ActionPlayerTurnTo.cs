/*
 * Turns the player toward a target Transform through PlayerController.LookAt. It forwards the
 * dynamic-target flag, the duration, the easing style, the game-speed flag, the return-to-controls
 * switch and the finish Shooter. A null target does nothing.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerTurnTo
{	
	public Transform target;
	public bool dynamicTarget;
	public float duration = 1f;
	public InterpolationType style = InterpolationType.Decceleration;
	public bool useGameSpeed;	
	public Shooter whenFinish;
	public bool goBackToControllsWhenFinish = true;
		
	// - - -
	
	public void CheckAndWork()
	{
		if (target == null)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		play.LookAt(target, dynamicTarget, duration, useGameSpeed, style, goBackToControllsWhenFinish, whenFinish);
	}	
}
