/*
 * Applies one state change first to the listed Characters and then to the listed CharactersGroups.
 * WakeUp, Sleep and Kill map to WakeUp, Sleep and Die. None matches no case, so nothing is called.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionsOverCharacters
{
	public CharactersGroup[] characterGroups;
	public Character[] characters;
	public ActionsOverCharactersChangeState changeState;
		
	// - - -
	
	public void Check()
	{
		// The length checks only skip empty arrays, where the loops would run zero times anyway.
		if (characters.Length > 0)
		{
			for (int n = 0; n < characters.Length; n++)
			{
				switch (changeState)
				{
					case ActionsOverCharactersChangeState.WakeUp:
						characters[n].WakeUp();
					break;
					
					case ActionsOverCharactersChangeState.Sleep:
						characters[n].Sleep();
					break;
					
					case ActionsOverCharactersChangeState.Kill:
						characters[n].Die();
					break;
				}
			}	
		}	
		
		// Groups are handled after single characters, with the same mapping.
		if (characterGroups.Length > 0)
		{
			for (int n = 0; n < characterGroups.Length; n++)
			{
				switch (changeState)
				{
					case ActionsOverCharactersChangeState.WakeUp:
						characterGroups[n].WakeUp();
					break;
					
					case ActionsOverCharactersChangeState.Sleep:
						characterGroups[n].Sleep();
					break;
					
					case ActionsOverCharactersChangeState.Kill:
						characterGroups[n].Die();
					break;
				}
			}	
		}	
	}
	
	// CLASSES ----------------------

	public enum ActionsOverCharactersChangeState { None, WakeUp, Sleep, Kill }
}
