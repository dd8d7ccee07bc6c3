using UnityEngine;

/// <summary>
/// Controls all actions of animation.
/// </summary>

[System.Serializable]
public class ActionCameraAnimate
{
	/// <summary>
	/// The on flag is not read by Make; callers decide whether to run it.
	/// </summary>
	public bool on;
	public bool angleLockX;									// Locks X axis of camera rotation.
	public bool angleLockY;									// Locks Y axis of camera rotation.
	public bool angleLockZ;									// Locks Z axis of camera rotation.
	public AnimationClip animation;							// Animation of the camera to play.
	public bool useFade;									// Use fade with new animation.
	public float fadeLength;								// Length of fade if useFade is true.
	public Shooter whenFinish;								// Shoots if the animation ends.
	
	public ActionCameraAnimate()
	{}
	
	/// <summary>
	/// Plays the camera's animations.
	/// </summary>
	public void Make()
	{
		// Does nothing when no cameras manager exists; otherwise every field is handed to that
		// manager in one call.
		Cameras camerasManager = Cameras.Get();
		if(camerasManager == null) return;
		
		camerasManager.Animate(animation, whenFinish, useFade, fadeLength, angleLockX, angleLockY, angleLockZ);
	}
}
