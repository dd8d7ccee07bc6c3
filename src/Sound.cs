/*
 * Wraps an AudioSource with randomised volume and pitch, an optional start delay, a
 * language-specific clip swap, fading stops and global volume and pitch factors, and destroys
 * itself once a non-looping clip is no longer playing. volumeBeforeFilter and pitchBeforeFilter
 * hold the unscaled values: each Update restores them to the source, and UpdateFactors stores them
 * again before multiplying in the factors, so factors do not build up across frames.
 */
using UnityEngine;

public class Sound : BasicObject
{
	public AudioSource audioSource;
	
	public float volumeMin = 1.0f;
	public float volumeMax = 1.0f;
	
	public float pitchMin = 1.0f;
	public float pitchMax = 1.0f;
	
	public float fadeDurationWhenStop = 1.0f;
	
	public ChangeAudioFromLanguage[] changeAudioFromLanguage;
	
	public bool useGlobalVolumeFactor = true;
	public bool useGlobalPitchFactor = true;
	
	public float volumeBeforeFilter = 1.0f;
	public float pitchBeforeFilter = 1.0f;
	
	public float waitTimeToPlay;
	public bool playOnAwake;
	
	public ListeningLayerFilter[] layerFilters;
	
	
	float timeToPlayCurrent;
	float fadeVolumeOriginal;
	bool factorsApplied;
	
	float fadeTimeCurrent;
	float fadeDurationCurrent;
	
	bool destroyWhenStopCurrent;
	
	
	[System.Serializable]
	public class Group
	{
		public Sound[] randomSounds;
		
		public void Play (Transform location, Transform parent)
		{
			if (randomSounds.Length <= 0)
			{
				return;
			}
			
			AudioManager.PlaySound (randomSounds[Random.Range (0, randomSounds.Length)], location, parent);
		}
		
		public void Play (Transform location)
		{
			Play (location, null);
		}
		
		public void Play ()
		{
			Play (null);
		}
	}
	
	
	[System.Serializable]
	public class Pack
	{
		public Sound[] sounds;
		
		Sound lastPlayed;
		
		/// <summary>
		/// With two or more entries it gathers the non-null entries other than lastPlayed and picks
		/// one at random, e.g. A, B, C with lastPlayed B gives A or C; a single entry is played
		/// even twice in a row. If no candidate remains, arrangeCount is 0, Random.Range(0, 0)
		/// gives 0, the empty first slot yields null, and nothing plays.
		/// </summary>
		public void CheckAndPlay (Transform location, Transform parent)
		{
			Sound soundToPlay;
			
			if (sounds == null)
			{
				soundToPlay = null;
			}
			
			else if (sounds.Length <= 0)
			{
				soundToPlay = null;
			}
			
			else if (sounds.Length == 1)
			{
				soundToPlay = sounds[0];
			}
			
			else
			{
				// re arrange
				Sound[] rearranged = new Sound[sounds.Length];
				
				int arrangeCount = 0;
				
				for (int i = 0; i < sounds.Length; i ++)
				{
					if (sounds[i] == null)
					{
						continue;
					}
					
					if (sounds[i] == lastPlayed)
					{
						continue;
					}
					
					rearranged[arrangeCount] = sounds[i];
					
					arrangeCount ++;
				}
				
				soundToPlay = rearranged[Random.Range (0, arrangeCount)];
			}
			
			
			lastPlayed = soundToPlay;
			
			
			if (soundToPlay != null)
			{
				AudioManager.PlaySound (soundToPlay, location, parent);
				return;
			}
		}
		
		
		public void CheckAndPlay (Transform location)
		{
			CheckAndPlay (location, null);
		}
		
		
		public void CheckAndPlay ()
		{
			CheckAndPlay (null);
		}
	}
	
	
	[System.Serializable]
	public class ListeningLayerFilter
	{
		public AudioManager.ListeningLayer[] layers;
		public bool kill;
		public float volumeFactor = 1.0f;
		public float pitchFactor = 1.0f;
		
		/// <summary>
		/// Returns true only when kill is set and some entry in layers equals the AudioManager's
		/// current listening layer; otherwise each matching entry multiplies volume and pitch once,
		/// so a layer listed twice applies its factors twice. Returns false with no AudioManager.
		/// </summary>
		public bool CheckAndApplyFactors (AudioSource audioSource)
		{
			AudioManager audioManager = AudioManager.Get ();
			
			if (audioManager == null)
			{
				return false;
			}
		
			foreach (AudioManager.ListeningLayer layer in layers)
			{
				if (layer != audioManager.listeningLayer)
				{
					continue;
				}
				
				if (kill)
				{
					return true;
				}
				
				audioSource.volume *= volumeFactor;
				audioSource.pitch *= pitchFactor;
			}
			
			return false;
		}
	}
	
	
	[System.Serializable]
	public class ChangeAudioFromLanguage
	{
		public Language language;
		public AudioClip audioClip;
	}
	
	
	void Start ()
	{
		StartBase ();
		
		SetFadeVolumeOriginalFromCurrent ();
		
		fadeTimeCurrent = 0.0f;
		fadeDurationCurrent = 0.0f;
		
		if (playOnAwake)
		{
			Play ();
		}
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
		
		
		// Undoes last frame's factors before anything reads the volume, so the fade and
		// UpdateFactors start from unscaled values.
		audioSource.volume = volumeBeforeFilter;
		audioSource.pitch = pitchBeforeFilter;
		
		
		if (timeToPlayCurrent < waitTimeToPlay)
		{
			timeToPlayCurrent += GameController.GetDTWithGameSpeed ();
			
			if (timeToPlayCurrent >= waitTimeToPlay)
			{
				CheckAndPlayAudio ();
			}
			
			else
			{
				return;
			}
		}
		
		
		// Linear fade from fadeVolumeOriginal: with 0.8 and a 2 second fade, after 0.5 s the
		// volume is 0.8 * 1.5 / 2 = 0.6. At zero, Stop with no fade either destroys the object or
		// stops the source, and the volume is put back for later plays.
		if (fadeTimeCurrent > 0.0f)
		{
			fadeTimeCurrent -= GameController.GetDTWithGameSpeed ();
			
			audioSource.volume = fadeVolumeOriginal * fadeTimeCurrent / fadeDurationCurrent;
			
			if (fadeTimeCurrent <= 0.0f)
			{
				Stop (0.0f, destroyWhenStopCurrent);
				
				audioSource.volume = fadeVolumeOriginal;
			}
		}
		
		
		if (UpdateFactors ())
		{
			DestroySelf ();
			return;
		}
		
		
		// A source that is still playing or set to loop survives; otherwise the object is
		// destroyed, which also happens on the first Update of a sound whose clip was never
		// started and has no pending delay.
		if (audioSource.isPlaying)
		{
			return;
		}
		
		
		if (audioSource.loop)
		{
			return;
		}
		
		
		DestroySelf ();
	}
	
	
	void CheckAndPlayAudio ()
	{
		// audio
		foreach (ChangeAudioFromLanguage langAudioClipPairs in changeAudioFromLanguage)
		{
			if (langAudioClipPairs.language == Settings.Get ().language)
			{
				audioSource.clip = langAudioClipPairs.audioClip;
			}
		}
		
		audioSource.Play ();
	}
	
	
	/// <summary>
	/// Saves the current source values as the unscaled baseline, then multiplies in the global
	/// factors, the general volume from Settings when it exists, and each layer filter, returning
	/// true as soon as a filter asks to kill the sound. Callers must put unscaled values on the
	/// source first, or scaled values would be saved as the baseline.
	/// </summary>
	bool UpdateFactors ()
	{
		// general volume
		
		volumeBeforeFilter = audioSource.volume;
		pitchBeforeFilter = audioSource.pitch;
		factorsApplied = true;
		
		if (useGlobalVolumeFactor)
		{
			audioSource.volume *= AudioManager.GetGlobalVolumeFactor ();
		}
		
		Settings settings = Settings.Get ();
		
		if (settings != null)
		{
			audioSource.volume *= settings.generalAudio.volume;
		}
		
		
		// general pitch
		
		if (useGlobalPitchFactor)
		{
			audioSource.pitch *= AudioManager.GetGlobalPitchFactor ();
		}
		
		
		// global filters
		
		foreach (ListeningLayerFilter filter in layerFilters)
		{
			if (filter.CheckAndApplyFactors (audioSource))
			{
				return true;
			}
		}
		
		return false;
	}
	
	
	void SetFadeVolumeOriginalFromCurrent ()
	{
		if (audioSource == null)
		{
			return;
		}
		
		fadeVolumeOriginal = volumeBeforeFilter;
	}
	
	
	void DestroySelf ()
	{
		DestroyBasicObject ();
	}
	
	
	/// <summary>
	/// Restores the baseline, multiplies a random volume and pitch from the min to max ranges onto
	/// it, and saves the result as the new baseline via UpdateFactors; the clip starts at once with
	/// no delay, otherwise Update starts it when the delay elapses.
	/// </summary>
	public void Play (bool useSpecificDelayToPlay, float specificDelayToPlay)
	{
		if (useSpecificDelayToPlay)
		{
			waitTimeToPlay = specificDelayToPlay;
		}
		
		
		// A sound played before holds its factors: they are undone first, as Update does.
		if (factorsApplied)
		{
			audioSource.volume = volumeBeforeFilter;
			audioSource.pitch = pitchBeforeFilter;
		}
		
		audioSource.volume *= Random.Range (volumeMin, volumeMax);
		audioSource.pitch *= Random.Range (pitchMin, pitchMax);
		
		UpdateFactors ();
		
		if (waitTimeToPlay <= 0.0f)
		{
			CheckAndPlayAudio ();
		}
		
		else
		{
			timeToPlayCurrent = 0.0f;
		}
	}
	
	
	public void Play ()
	{
		Play (false, 0.0f);
	}
	
	
	public void Pause ()
	{
		audioSource.Pause ();
	}
	
	
	/// <summary>
	/// With no fade, either destroys the object or stops the source and cancels any fade in
	/// progress; with a fade, starts the countdown that Update runs and remembers whether to
	/// destroy the object at the end.
	/// </summary>
	public void Stop (float fadeDuration, bool destroyWhenStop)
	{
		if (fadeDuration <= 0.0f)
		{
			if (destroyWhenStop)
			{
				DestroySelf ();
			}
			
			else
			{
				fadeTimeCurrent = 0.0f;
				
				audioSource.Stop ();
			}
		}
		
		else
		{
			SetFadeVolumeOriginalFromCurrent ();
			
			fadeDurationCurrent = fadeDuration;
			fadeTimeCurrent = fadeDurationCurrent;
			destroyWhenStopCurrent = destroyWhenStop;
		}
	}
	
	
	public void Stop ()
	{
		Stop (0.0f, true);
	}
	
	
	public void StopNow ()
	{
		DestroySelf ();
	}
	
	
	public void StopWithFade (bool destroyWhenStop)
	{
		Stop (fadeDurationWhenStop, destroyWhenStop);
	}
	
	
	public void StopWithFade ()
	{
		StopWithFade (true);
	}
	
	
	public void SetVolume (float newVolume)
	{
		audioSource.volume = newVolume;
		
		UpdateFactors ();
	}
	
	
	public void SetPitch (float newPitch)
	{
		audioSource.pitch = newPitch;
		
		UpdateFactors ();
	}
	
	
	public bool IsPlaying ()
	{
		if (audioSource == null)
		{
			return false;
		}
		
		return audioSource.isPlaying;
	}
	
	
	public void SetTimeCurrent (float newTime)
	{
		audioSource.time = newTime;
	}
	
	
	public float GetDuration ()
	{
		return audioSource.clip.length;
	}
}
