using UnityEngine;

/// <summary>
/// Object that only runs the shared BasicObject start and update; it adds no selection or
/// interaction of its own.
/// </summary>
public class GroupOfObjects : BasicObject
{

	// Use this for initialization
	void Start () 
	{
		StartBase();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (UpdateBase()) 
			
		{

		}

	}
}
