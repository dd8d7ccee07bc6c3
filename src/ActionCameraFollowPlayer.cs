/*
 * Asks the shared camera set, when one exists, to follow the player again.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionCameraFollowPlayer
{
	public bool on;

	// - - -
		
	public void Make()
	{
		Cameras cameras = Cameras.Get();
		
		if (cameras != null)
		{
			cameras.FollowPlayer();
		}
	}	
}
