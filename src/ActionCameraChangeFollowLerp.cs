using UnityEngine;

/// <summary>
/// Controls action to change the state of followUsingLerp.
/// </summary>

[System.Serializable]
public class ActionCameraChangeFollowLerp 
{
	public bool on;
	public State changeToState;								// State to change.
	
	/// <summary>
	/// State of followUsingLerp.
	/// </summary>
	public enum State
	{
		Off							= 0,
		On							= 1
	}
	
	public ActionCameraChangeFollowLerp()
	{}
	
	/// <summary>
	/// Changes the state and use of followUsingLerp.
	/// </summary>
	public void Make()
	{
		// Does nothing when no cameras manager exists.
		Cameras camerasManager = Cameras.Get();
		if(camerasManager == null) return;
		
		// Any value other than Off or On leaves followUsingLerp unchanged.
		switch(changeToState)
		{
				case State.Off:
					camerasManager.followUsingLerp = false;
					
					return;
					
				case State.On:
					camerasManager.followUsingLerp = true;
					
					return;
		}
	}
}
