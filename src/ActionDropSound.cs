/*
 * Plays the fixed sound and, when the random list has entries, one randomly picked entry as well,
 * both with the same placement and delay settings.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionDropSound
{	
	public Sound sound;
	public Sound[] soundsRandom;
	public bool useSpecificDelayToDrop;
	public float delayToDrop;
	public Transform location;
	public Transform parent;
		
	// - - -
	
	public void Drop()
	{
		AudioManager.PlaySound(sound, location, parent, useSpecificDelayToDrop, delayToDrop);
		
		if (soundsRandom.Length > 0)
		{
			// The int overload of Random.Range excludes its maximum, so the index stays inside the
			// array.
			AudioManager.PlaySound(soundsRandom[Random.Range(0, soundsRandom.Length)], location, parent, useSpecificDelayToDrop, delayToDrop);
		}
	}	
}
