using UnityEngine;

/// <summary>
/// Controls the behaviour of a group of characters.
/// </summary>

public class CharactersGroup : BasicObject 
{
	private void Start()
	{
		StartBase();
	}

	private void Update()
	{
		if(!UpdateBase()) return;
	}
	
	/// <summary>
	/// Gets all character of this group.
	/// </summary>
	/// <returns>
	/// The all characters of this group.
	/// </returns>
	public Character[] Get()
	{
		// Includes inactive children, so hidden characters also get WakeUp, Sleep and Die.
		return GetComponentsInChildren<Character>(true);
	}
	
	/// <summary>
	/// Wakes up all characters.
	/// </summary>
	public void WakeUp()
	{
		Character[] characters = Get();
		foreach(Character character in characters)
		{
			character.WakeUp();
		}
	}
	
	/// <summary>
	/// SLeeps all characters.
	/// </summary>
	public void Sleep()
	{
		Character[] characters = Get();
		foreach(Character character in characters)
		{
			character.Sleep();
		}
	}

	/// <summary>
	/// Die all characters.
	/// </summary>
	public void Die()
	{
		// The array is built before any Die call, so destroying characters does not disturb the
		// loop.
		Character[] characters = Get();
		foreach(Character character in characters)
		{
			character.Die();
		}
	}
}
