using UnityEngine;

/// <summary>
/// Defines a cylinder collider area.
/// </summary>

public class Area : BasicObject 
{
	/// <summary>
	/// Base for areas; subclasses use these protected helpers and run the common modifiers when the
	/// player is inside.
	/// </summary>
	public bool addedToManager;								// Checking if this area is added to the manager.
	public bool checking;									// Can the area search its collisions?
	
	public CommonModifiers commonModifiers;					// Most common modifiers of the area. Each type has its Modifiers class.
	
	protected void StartAreaBase()
	{
		StartBase();
	}
	
	protected bool UpdateAreaBase()
	{
		if(!UpdateBase()) return false;
		
		return true;
	}
	
	protected bool CheckAreaBase()
	{
		// With checking off, every subclass check reports the player as outside.
		if(!checking) return false;
		
		return true;
	}
	
	/// <summary>
	/// Checks the common modifiers.
	/// </summary>
	protected void CheckBaseModifiers()
	{
		commonModifiers.Check();
	}
	
	[System.Serializable]
	public class CommonModifiers
	{
		public bool on;														// Is this object working? Area will use this only if it intend to make changes.							

		public TurnOnNewCamera turnOnCameras;								// Camera to turn on..
		public TurnOnAudioListeningLayer turnOnAudioListeningLayer;			// Listening layer to change.
		public ChangeMusic changeMusic;										// Music chance to change.
		public ChangeEnvironment changeEnvironment;							// Environment to change.
		
		public void Check()
		{
			// A disabled group skips all four modifiers regardless of their own flags; otherwise
			// they run in the order camera, listening layer, music, environment.
			if(!on) return;
			
			turnOnCameras.Check();
			turnOnAudioListeningLayer.Check();
			changeMusic.Check();
			changeEnvironment.Check();
		}
		
		[System.Serializable]
		public class TurnOnNewCamera
		{
			public bool on;															// Should use this modifier?
			public CameraObject camera;								// Camera to turn on.				
		
			public void Check()
			{
				if(!on) return;
				
				// Each modifier has its own on flag and does nothing when its manager is missing.
				Cameras cameras = Cameras.Get();
				if(cameras == null) return;
				
				cameras.TurnOnTemporaryCamera(camera);
			}
		}
		
		[System.Serializable]
		public class TurnOnAudioListeningLayer
		{
			public bool on;															// Should use this modifier?
			public AudioManager.ListeningLayer layer;							// Listening layer to change.
		
			public void Check()
			{
				if(!on) return;
				
				AudioManager audioManager = AudioManager.Get();
				if(audioManager == null) return;
				
				audioManager.TurnOnTemporaryListeningLayer(layer);
			}
		}
		
		[System.Serializable]
		public class ChangeEnvironment
		{
			public bool on;															// Should use this modifier?
			public Environment changeTo;											// Environment to change.
			
			public void Check()
			{
				if(!on) return;
				
				EnvironmentManager.SetTemp(changeTo);
			}
		}
		
		[System.Serializable]
		public class ChangeMusic
		{
			public bool on;															// Should use this modifier?
			public AudioManager.MusicExternalAttributes attributes;					// If using, will replace the music attitudes.
		
			public void Check()
			{
				if(!on) return;
				
				AudioManager.SetMusicExternalAttributes(attributes);
			}
		}
	}
}
