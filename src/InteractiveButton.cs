using UnityEngine;

/// <summary>
/// Interactive with no behaviour beyond the shared base.
/// </summary>
public class InteractiveButton : Interactive 
{
	
	// Use this for initialization
	void Start () 
	{
		StartInteractiveBase();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (UpdateInteractiveBase()) 
		{

		}

	}

}
