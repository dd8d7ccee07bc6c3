using UnityEngine;

/// <summary>
/// Controls actions of change audio listening layer.
/// </summary>

[System.Serializable]
public class ActionChangeAudioListeningLayer
{
	public bool set;													// Should to change the listening layer.
	public AudioManager.ListeningLayer layer;							// The listening layer to change.
	
	public ActionChangeAudioListeningLayer()
	{}

	/// <summary>
	/// Changes the audio listening layer.
	/// </summary>
	public void Make()
	{
		// This action checks its own set flag, so calling it while unset changes nothing.
		if(!set) return;
		
		AudioManager audioManager = AudioManager.Get();
		// Does nothing when no audio manager exists.
		if(audioManager == null) return;
		
		audioManager.TurnOnListeningLayer(layer);
	}
}
