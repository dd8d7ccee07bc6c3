/*
 * Moves the player to a Transform by passing per-axis position and rotation switches to
 * PlayerController.SetLocation. A null target does nothing.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlayerSetLocation
{
	public Transform transform;
	public LocationSingle setPosition;
	public LocationSingle setRotation;
	
	// - - -

	[System.Serializable]
	public class LocationSingle
	{
		/// <summary>
		/// One flag per axis, passed in x, y, z order.
		/// </summary>
		public bool x;
		public bool y;
		public bool z;
	}
	
	// - - -
	
	public void CheckAndWork()
	{
		if (transform == null)
		{
			return;
		}
		
		PlayerController play = PlayerController.Get();
		play.SetLocation(transform, setPosition.x, setPosition.y, setPosition.z, setRotation.x, setRotation.y, setRotation.z);
	}	
}
