using UnityEngine;

/// <summary>
/// Controls actions of reset music volume.
/// </summary>

[System.Serializable]
public class ActionResetMusicVolume 
{
	public bool set;				    					// Should to reset the music volume.
	public float fadeDuration		= 2;					// Duration of change to default volume.
	
	public ActionResetMusicVolume()
	{}
	
	/// <summary>
	/// Resets the music volume.
	/// </summary>
	public void Make()
	{
		// Returns music to its default volume, fading over fadeDuration, two by default.
		AudioManager.ResetMusicVolume(fadeDuration);
	}
}
