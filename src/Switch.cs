using UnityEngine;

/// <summary>
/// A BasicObject holding a single on flag; its hooks only call the base ones.
/// </summary>
public class Switch : BasicObject
{
	public bool on;
	
	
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
