using UnityEngine;

/// <summary>
/// Controls actions of change music volume.
/// </summary>

[System.Serializable]
public class ActionChangeMusicVolume 
{
	public bool set;				    					// Should to change the music volume.
	public float volumePercent 	= 12.5f;					// Volume percent of music.
	public float fadeDuration		= 0.25f;				// Duration of change to new volume.
	
	public ActionChangeMusicVolume()
	{}
	
	/// <summary>
	/// Changes the music volume.
	/// </summary>
	public void Make()
	{
		// volumePercent is a percentage, so the default 12.5 means one eighth; the change fades
		// over fadeDuration.
		AudioManager.ChangeMusicVolume(volumePercent, fadeDuration, false);
	}
}
