/*
 * Holds the settings for sending the shared camera set back to the player. Make passes the
 * duration, the game-speed flag, the per-axis move and rotate easing styles and the finish Shooter
 * to Cameras.GoBackToPlayer in a single call. It does nothing when Cameras.Get returns null.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionCameraGoBackToPlayer
{
	public bool on;
	public InterpolationType moveStyleInX = InterpolationType.Decceleration;
	public InterpolationType moveStyleInY = InterpolationType.Decceleration;
	public InterpolationType moveStyleInZ = InterpolationType.Decceleration;
	public InterpolationType rotateStyleInX = InterpolationType.Decceleration;
	public InterpolationType rotateStyleInY = InterpolationType.Decceleration;
	public InterpolationType rotateStyleInZ = InterpolationType.Decceleration;
	public float duration = 1f;
	public bool useGameSpeed;
	public Shooter whenFinish;
	
	// - - -
		
	public void Make()
	{
		Cameras cameras = Cameras.Get();
		
		if (cameras != null)
		{
			cameras.GoBackToPlayer(duration, useGameSpeed, moveStyleInX, moveStyleInY, moveStyleInZ, rotateStyleInX, rotateStyleInY, rotateStyleInZ, whenFinish);
		}
	}	
}
