/*
 * Keeps a static registry of every Shot that has started and spawns shots from a template. Add
 * grows the array by exactly one per call by copying the old entries into a temporary array and
 * back, so with n shots registered one call copies 2n references. Shoot instantiates the template
 * at the given position and rotation and launches it at once.
 */
using UnityEngine;

public class ShotManager : BasicObject
{
	static Shot[] shots;
	
	
	public static void Add (Shot newShot)
	{
		int shotsLength = shots != null ? shots.Length : 0;
		
		Shot[] temporalShots = new Shot[shotsLength];
		
		int i = 0;
		
		for (; i < temporalShots.Length; i ++)
		{
			temporalShots[i] = shots[i];
		}
		
		
		shots = new Shot[temporalShots.Length + 1];
		
		
		i = 0;
		
		for (; i < temporalShots.Length; i ++)
		{
			shots[i] = temporalShots[i];
		}
		
		
		shots[i] = newShot;
	}
	
	
	public static void Shoot (Shot newShotTemplate, Vector3 newPosition, Quaternion newRotation, Transform newParent, bool useSpecificSpeed, float specificSpeed, bool useSpecificDuration, float specificDuration)
	{
		Shot newShot = Instantiate (newShotTemplate, newPosition, newRotation) as Shot;
		
		newShot.Shoot (newParent, useSpecificSpeed, specificSpeed, useSpecificDuration, specificDuration);
	}
}
