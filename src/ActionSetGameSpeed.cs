using UnityEngine;

/// <summary>
/// Controls actions of set the game speed.
/// </summary>

[System.Serializable]
public class ActionSetGameSpeed 
{
	public bool set;					// Should to set the game speed.
	public float speed 	= 1;		    // Speed to set.
	
	public ActionSetGameSpeed()
	{}
	
	/// <summary>
	/// Sets the game speed.
	/// </summary>
	public void Make()
	{
		GameController gameController = GameController.Get();
		// Does nothing when no game controller exists.
		if(gameController == null) return;
		
		// The value is stored as given, with no clamping.
		gameController.gamePlay.speed = speed;
	}
}
