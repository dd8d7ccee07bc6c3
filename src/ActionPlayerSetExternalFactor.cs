/*
 * Base for actions that write one float factor onto the current player.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public abstract class ActionPlayerSetExternalFactor
{
	public bool on;
	public float value;
	
	// - - -
	
	public abstract void CheckAndWork();
}
