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
	/// Each call instantiates a fresh copy at this object's position and rotation; null when no
	/// prefab is set.
	/// </summary>
	public Ability TakeAbility()
	{
		if (ability == null) 
		{
			return null;
		}

		Ability newAbility = Instantiate(ability, transform.position, transform.rotation) as Ability;
		return newAbility;
	}
}
