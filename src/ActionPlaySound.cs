/*
 * Plays a Sound with an optional specific delay and stops it first when rewind is set. A null
 * sound is skipped.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionPlaySound
{
	public Sound sound;
	public bool rewind;
	public bool useSpecificDelayToPlay;
	public float delayToPlay;
		
	// - - -
	
	public void Play()
	{
		if (sound != null)
		{
			if (rewind)
			{
				sound.Stop(0, false);
			}
			
			sound.Play(useSpecificDelayToPlay, delayToPlay);
		}
	}
}
