using UnityEngine;

/// <summary>
/// Interactive that hands out a copy of its ability prefab.
/// </summary>
public class InteractiveAbility : Interactive 
{
	public Ability ability;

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

	/// <summary>
	/// The prefab itself; the player's abilities make the copy. Null when no prefab is set.
	/// </summary>
	public Ability TakeAbility()
	{
		if (ability == null) 
		{
			return null;
		}

		return ability;
	}
}
