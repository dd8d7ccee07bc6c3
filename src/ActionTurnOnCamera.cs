using UnityEngine;

/// <summary>
/// Controls action of camera change.
/// </summary>

[System.Serializable]
public class ActionTurnOnCamera
{
	public CameraObject camera;							// Reference to the camera object.
	
	public ActionTurnOnCamera()
	{}
	
	public void Make()
	{
		// camera must be assigned; TurnOn itself does nothing without a manager.
		camera.TurnOn();
	}
}
