using UnityEngine;

/// <summary>
/// Defines the main camera from the character.
/// </summary>

public class CameraObject : BasicObject 
{
	/// <summary>
	/// Groups the Unity cameras under this object so they are switched on and off together.
	/// </summary>
	public Camera cameraSettings;						// Camera object from Unity.
	public Cameras manager;								// The cameras manager. Only to turn on the camera using method TurnOn().
	public OVRCameraController ovrCameraController;		// Oculus Rift's camera system.
	public Mask[] masks;								// Masks on the camera.
	
	private void Start()
	{
		StartBase();
	}

	private void Update()
	{
		if(!UpdateBase()) return;
	}
	
	/// <summary>
	/// Gets the cameras from inside it if there is.
	/// </summary>
	/// <returns>
	/// The cameras.
	/// </returns>
	private Camera[] GetCameras()
	{
		// Includes inactive children, so cameras on disabled objects are counted and toggled too.
		return GetComponentsInChildren<Camera>(true);		
	}
	
	/// <summary>
	/// Returns if some of its camera components are active.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if some of its camera components component is active, <c>false</c> otherwise.
	/// </returns>
	public bool SettingsAreActive()
	{
		Camera[] cameras = GetCameras();
		foreach(Camera camera in cameras)
		{
			// True as soon as one camera is enabled; with no cameras it returns false.
			if(camera.enabled) return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Activates all camera components.
	/// </summary>
	public void ActivateSettings()
	{
		Camera[] cameras = GetCameras();
		foreach(Camera camera in cameras)
		{
			camera.enabled = true;
		}
	}
	
	/// <summary>
	/// Deactivates all cameras components.
	/// </summary>
	public void DeactivateSettings()
	{
		Camera[] cameras = GetCameras();
		foreach(Camera camera in cameras)
		{
			camera.enabled = false;
		}
	}
	
	/// <summary>
	/// Turns on this camera.
	/// </summary>
	public void TurnOn()
	{
		// Turning on goes through the manager; without one set, nothing happens.
		if(manager == null) return;
		
		manager.TurnOnCamera(this);
	}
	
	/// <summary>
	/// Resets the cameras transform to rotation and orientation Vector3.forward.
	/// </summary>
	public void ResetCameras()
	{
		// Only the VR camera rig is reset; without one this does nothing.
		if(ovrCameraController != null)
		{	
			ovrCameraController.Reset();
		}
	}

	/// <summary>
	/// Mask.
	/// </summary>
	[System.Serializable]
	public class Mask
	{
		public Texture texture;						// Texture to the mask.
		public Color color;							// Color of the mask.
	}
}
