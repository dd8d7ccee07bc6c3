/*
 * Holds the settings for sending the shared camera set to a given Transform. Make forwards the
 * target, the move and rotate switches, the duration, the game-speed flag, the per-axis easing
 * styles, the return-to-player switch and the finish Shooter to Cameras.Goto in one call. Nothing
 * happens when Cameras.Get returns null.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionCameraGoTo
{
	public Transform location;
	public bool move = true;
	public InterpolationType moveStyleInX = InterpolationType.Decceleration;
	public InterpolationType moveStyleInY = InterpolationType.Decceleration;
	public InterpolationType moveStyleInZ = InterpolationType.Decceleration;
	public bool rotate;
	public InterpolationType rotateStyleInX = InterpolationType.Decceleration;
	public InterpolationType rotateStyleInY = InterpolationType.Decceleration;
	public InterpolationType rotateStyleInZ = InterpolationType.Decceleration;
	public float duration = 1f;
	public bool useGameSpeed;
	public bool goBackToPlayerWhenFinish;
	public Shooter whenFinish;
	
	// - - -
		
	public void Make()
	{
		Cameras cameras = Cameras.Get();
		
		if (cameras != null)
		{
			cameras.Goto(location, move, rotate, duration, useGameSpeed, moveStyleInX, moveStyleInY, moveStyleInZ, rotateStyleInX, rotateStyleInY, rotateStyleInZ, goBackToPlayerWhenFinish, whenFinish);
		}
	}	
}
