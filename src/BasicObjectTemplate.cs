/*
 * Minimal BasicObject subclass whose Start and Update only call the base hooks.
 */
using UnityEngine;

public class BasicObjectTemplate : BasicObject
{
	void Start ()
	{
		StartBase ();
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
	}
}
