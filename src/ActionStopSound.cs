/*
 * Stops a Sound, fading over the specific duration when asked or else over the sound's own
 * fadeDurationWhenStop, and optionally destroys it.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionStopSound
{
	public Sound sound;
	public bool useSpecificFadeDuration;
	public float specificFadeDuration;
	public bool destroy = true;
		
	// - - -
	
	public void Stop()
	{
		if (sound != null)
		{
			sound.Stop(useSpecificFadeDuration ? specificFadeDuration : sound.fadeDurationWhenStop, destroy);
		}
	}	
}
