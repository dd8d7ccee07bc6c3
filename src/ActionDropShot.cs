using UnityEngine;

/// <summary>
/// Controls actions of dropping a shot.
/// </summary>

[System.Serializable]
public class ActionDropShot
{
	public Shot shot;										// Shot to drop.
	public Transform position;								// Position to shoot the gameObject.
	public Transform rotation;								// Rotation to shoot the gameObject.
	public Transform parent;								// Parent of the instantiated gameObject.
	public bool useSpecificSpeed;		    				// Use a specific speed.
	public float specificSpeed;			    				// The specific speed.
	public bool useSpecificDuration;		    			// Use a specific duration.
	public float specificDuration;			    			// The specific duration.
	
	public ActionDropShot()
	{}
	
	/// <summary>
	/// Shoot the objects.
	/// </summary>
	public void Make()
	{
		// Only a missing shot is guarded; position and rotation must be assigned, because their
		// transforms are read directly.
		if(shot == null) return;
		
		// The speed and duration overrides apply only when their flags are set.
		ShotManager.Shoot(shot, position.position, rotation.rotation, parent, useSpecificSpeed, specificSpeed, useSpecificDuration, specificDuration);
	}
}
