using UnityEngine;

/// <summary>
/// Controls actions of reset the game speed.
/// </summary>

[System.Serializable]
public class ActionResetGameSpeed 
{
	public bool set;					// Should to reset the game speed.
	
	public ActionResetGameSpeed()
	{}
	
	/// <summary>
	/// Resets the game speed.
	/// </summary>
	public void Make()
	{
		GameController gameController = GameController.Get();
		// Does nothing when no game controller exists; the reset value comes from gamePlay.
		if(gameController == null) return;
		
		gameController.gamePlay.ResetGameSpeed();
	}
}
