/*
 * Scene singleton, set at Start, that lets other code fire a shooter by its position in
 * indexedShooters; ShootIndexed does nothing before a manager has started, and indexes at or past
 * the array length are ignored.
 */
using UnityEngine;

public class ShooterManager : BasicObject
{
	private static ShooterManager instance;
	
	
	public Shooter[] indexedShooters;
	
	
	public static ShooterManager Get ()
	{
		return instance;
	}
	
	
	public static void ShootIndexed (int index)
	{
		if (instance == null)
		{
			return;
		}
		
		instance.ShootIndexedMember (index);
	}
	
	
	void Start ()
	{
		StartBase ();
		
		instance = this;
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
	}
	
	
	public void ShootIndexedMember (int index)
	{
		if (index >= indexedShooters.Length)
		{
			return;
		}
		
		indexedShooters[index].Shoot ();
	}
}
