/*
 * Plays one-shot sounds and a single current music track through static methods that forward to
 * the instance registered in Start, and that return null, 1 or nothing while no instance exists.
 * Sounds are cloned from a Sound prefab, or from a shared template given an AudioClip, then
 * parented and played. Music volume and pitch are rebuilt every Update from the track's base
 * values, a timed volume fade, the global factors and the audio settings, with optional external
 * attributes multiplied on top. Global factors, external attributes and temporary listening layers
 * all lapse unless they are requested again each frame.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Start, so calls made before any manager has started get the fallback results.
	/// </summary>
	public static AudioManager instance;
	
	// ---
	
	public Transform audioBox;
	public AudioListenerFollower audioListenerFollower;
	public ListeningLayer listeningLayer;
	/// <summary>
	/// Two-step revert driven by LateUpdate: Start, set by a temporary layer, turns into End on the
	/// next LateUpdate, and End restores originalListeningLayer on the one after.
	/// </summary>
	public bool resetListeningLayerStart;
	public bool resetListeningLayerEnd;
	/// <summary>
	/// Only Start assigns this here, and TurnOnListeningLayer does not change it, so temporary
	/// layers revert to the layer captured at startup.
	/// </summary>
	public ListeningLayer originalListeningLayer;
	
	/// <summary>
	/// Shared Sound prefab for the AudioClip overloads; its clip and name are overwritten before
	/// each clone, so it keeps the last clip played.
	/// </summary>
	public Sound soundTemplate;
	public AudioSource startingMusic;
	/// <summary>
	/// When PlayMusic switches tracks, every entry that is playing is stopped and null entries are
	/// skipped.
	/// </summary>
	public AudioSource[] musics;
	public AudioSource musicCurrent;
	/// <summary>
	/// Live copy of the external attributes; a request copies the caller's factors into this object
	/// rather than keeping the caller's object.
	/// </summary>
	public MusicExternalAttributes musicCurrentExternalAttributes;
	/// <summary>
	/// Per-frame handshake: a request sets WaitToTurnOff, UpdateMusicCurrent applies the factors
	/// and moves to TurnOffOnNextFrame, and that state fades the factors back and turns them off
	/// unless another request arrives first.
	/// </summary>
	public bool musicCurrentExternalAttributesWaitToTurnOff;
	public bool musicCurrentExternalAttributesTurnOffOnNextFrame;
	
	[System.Serializable] // ---
	public class AudioBackupAttributes {
		public float volume;
		public float pitch;
		
		public void SetFrom(AudioSource audio) {
			this.volume = audio.volume;
			this.pitch = audio.pitch;
		} // ---
		
		public void SetTo(AudioSource audio) {
			audio.volume = this.volume;
			audio.pitch = this.pitch;
		} // ---
	}
	
	/// <summary>
	/// Volume and pitch saved when an external attributes cycle starts, and written back when it
	/// turns off.
	/// </summary>
	public AudioBackupAttributes musicBackupAttributes;
	/// <summary>
	/// Base volume and pitch of musicCurrent, read when a track becomes current; each frame's
	/// values are rebuilt from these, so scaling never compounds across frames.
	/// </summary>
	public float musicVolumeOriginal = 1;
	public float musicPitchOriginal = 1;
	public bool musicUseGlobalVolumeFactor = true;
	public bool musicUseGlobalPitchFactor = true;
	/// <summary>
	/// Multiplies the music volume while it is not 1; Update returns it to 1 unless
	/// SetGlobalVolumeFactor is called again every frame.
	/// </summary>
	public float globalVolumeFactor;
	public bool globalVolumeFactorReset;
	public bool globalVolumeFactorResetOnNextFrame;
	public float globalPitchFactor = 1;
	public bool globalPitchFactorReset;
	public bool globalPitchFactorResetOnNextFrame;

	public bool initialized;
	
	// --- MUSIC FADE
	
	private bool musicFadeOn;
	/// <summary>
	/// Fade state for ChangeMusicVolume: start and target percents go to SSUtils against
	/// musicVolumeOriginal, with 100 as the unfaded level, and time is counted in
	/// GameController.GetDT units.
	/// </summary>
	private bool musicFadeReturnToOriginalVolumeWhenEnd;
	private float musicFadePreviousVolumePercent;
	private float musicFadeNewVolumePercent;
	private float musicFadeTimeDuration;
	private float musicFadeTimeCurrent;
	
	public static AudioManager Get() {
		return (AudioManager)instance;
	} // ---
	
	// ---
	
	public static Sound PlaySound(AudioClip newSound, Transform location, Transform parent) {
		if (instance == null) {
			return null;
		}
		return instance.PlaySoundMember(
			newSound,
			location,
			parent
		);
	} // ---
	
	public static Sound PlaySound(AudioClip newSound, Transform location) {
		return PlaySound(
			newSound,
			location,
			null
		);
	} // ---
	
	public static Sound PlaySound(AudioClip newSound) {
		return PlaySound(
			newSound,
			null
		);
	} // ---
	
	// ---
	
	public static Sound PlaySound(Sound newSound, Transform location, Transform parent, bool useSpecificDelayToDrop, float specificDelayToDrop) {
		if (instance == null) {
			return null;
		}
		return instance.PlaySoundMember(
			newSound,
			location,
			parent,
			useSpecificDelayToDrop,
			specificDelayToDrop
		);
	} // ---
	
	public static Sound PlaySound(Sound newSound, Transform location, Transform parent) {
		return PlaySound(
			newSound,
			location,
			parent,
			false,
			0
		);
	} // ---
	
	public static Sound PlaySound(Sound newSound, Transform location) {
		return PlaySound(
			newSound,
			location,
			null
		);
	} // ---
	
	public static Sound PlaySound(Sound newSound) {
		return PlaySound(
			newSound,
			null
		);
	} // ---
	
	// ---
	
	public static void PlayMusic(AudioSource newMusic) {
		if (instance == null) {
			return;
		}
		instance.PlayMusicMember(newMusic);
	} // ---
	
	public static void PlayCurrentMusic() {
		if (instance == null) {
			return;
		}
		instance.PlayCurrentMusicMember();
	} // ---
	
	// ---
	
	public static void ChangeMusicVolume(float volumePercent, float fadeDuration, bool returnToOriginalVolumeWhenEnd) {
		if (instance == null) {
			return;
		}
		instance.ChangeMusicVolumeMember(volumePercent, fadeDuration, returnToOriginalVolumeWhenEnd);
	} // ---
	
	public static void ResetMusicVolume(float fadeDuration) {
		if (instance == null) {
			return;
		}
		instance.ResetMusicVolumeMember(fadeDuration);
	} // ---
	
	// ---
	
	public static void SetMusicExternalAttributes(MusicExternalAttributes attributes) {
		if (instance == null) {
			return;
		}
		instance.SetMusicExternalAttributesMember(attributes);
	} // ---
	
	// ---
	
	public static void SetGlobalVolumeFactor(float value) {
		if (instance == null) {
			return;
		}
		// Only a value other than 1 arms the reset, and it restarts the countdown in Update, so
		// calling this every frame keeps the factor in place.
		if (value != 1) {
			instance.globalVolumeFactorResetOnNextFrame = false;
			instance.globalVolumeFactorReset = true;
		}
		instance.globalVolumeFactor = value;
	} // ---
	
	public static void SetGlobalPitchFactor(float value) {
		if (instance == null) {
			return;
		}
		// Same countdown as the volume factor, applied to pitch.
		if (value != 1) {
			instance.globalPitchFactorResetOnNextFrame = false;
			instance.globalPitchFactorReset = true;
		}
		instance.globalPitchFactor = value;
	} // ---
	
	// ---
	
	public static float GetGlobalVolumeFactor() {
		if (instance == null) {
			return 1;
		}
		return instance.globalVolumeFactor;
	} // ---
	
	public static float GetGlobalPitchFactor() {
		if (instance == null) {
			return 1;
		}
		return instance.globalPitchFactor;
	} // ---
	
	// --- METHODS
	
	// Use this for initialization
	void Start () {
		
		instance = (AudioManager)this;
		
		// ---
		
		if (!this.initialized) {
			this.originalListeningLayer = this.listeningLayer;
			this.resetListeningLayerStart = false;
			this.resetListeningLayerEnd = false;
			
			// ---
			
			this.musicCurrent = this.startingMusic;
			if (this.musicCurrent != null) {
				this.musicVolumeOriginal = this.musicCurrent.volume;
				this.musicPitchOriginal = this.musicCurrent.pitch;
			}
			
			// ---
			
			this.musicFadeOn = false;
			
			// ---
			
			this.initialized = true;
		}
	} // ---
	
	// Update is called once per frame
	void Update () {
		// Music uses the factors as they stand before this frame's countdown step below.
		this.UpdateMusicCurrent();
		
		// ---
		
		if (this.globalVolumeFactor != 1) {
			if (this.globalVolumeFactorResetOnNextFrame) {
				this.globalVolumeFactor = 1;
				this.globalVolumeFactorResetOnNextFrame = false;
			} else if (this.globalVolumeFactorReset) {
				this.globalVolumeFactorResetOnNextFrame = true;
				this.globalVolumeFactorReset = false;
			} else {
				this.globalVolumeFactorReset = true;
			}
		}
		if (this.globalPitchFactor != 1) {
			if (this.globalPitchFactorResetOnNextFrame) {
				this.globalPitchFactor = 1;
				this.globalPitchFactorResetOnNextFrame = false;
			} else if (this.globalPitchFactorReset) {
				this.globalPitchFactorResetOnNextFrame = true;
				this.globalPitchFactorReset = false;
			} else {
				this.globalPitchFactorReset = true;
			}
		}
	} // ---
	
	// LateUpdate is called once per frame after Update
	void LateUpdate() {
		// A temporary layer requested this frame lasts through the next frame and comes back to
		// the original in that frame's LateUpdate, unless it is requested again before then.
		if (this.resetListeningLayerStart) {
			this.resetListeningLayerStart = false;
			this.resetListeningLayerEnd = true;
		} else if (this.resetListeningLayerEnd) {
			this.listeningLayer = this.originalListeningLayer;
			this.resetListeningLayerEnd = false;
		}
	} // ---
	
	// ---
	
	private Sound PlaySoundMember(Sound newSound, Transform location, Transform parent, bool useSpecificDelayToDrop, float specificDelayToDrop) {
		if (newSound == null) {
			return null;
		}
		
		// ---
		
		Sound s;
		// Without a location the clone keeps the prefab's own position and rotation.
		if (location == null) {
			s = Instantiate(newSound) as Sound;
		} else {
			s = Instantiate(newSound, location.position, location.rotation) as Sound;
		}
		
		// ---
		
		if (parent == null) {
			if (SoundsBox.Get() != null) {
				s.transform.parent = SoundsBox.Get().transform;
			}
		} else {
			s.transform.parent = parent;
		}
		
		// ---
		
		s.Play(useSpecificDelayToDrop, specificDelayToDrop);
		
		// ---
		
		return s;
	} // ---
	
	private Sound PlaySoundMember(Sound newSound, Transform location, Transform parent) {
		return this.PlaySoundMember(
			newSound,
			location,
			parent,
			false,
			0
		);
	} // ---
	
	private Sound PlaySoundMember(AudioClip newSound, Transform location, Transform parent) {
		if (this.soundTemplate == null) {
			return null;
		}
		
		// ---
		
		this.soundTemplate.audio.clip = newSound;
		this.soundTemplate.name = newSound.name;
		
		// ---
		
		return this.PlaySoundMember(
			this.soundTemplate,
			location,
			parent
		);
	} // ---
	
	// --- MUSIC
	
	private void PlayMusicMember(AudioSource newMusic) {
		if (newMusic == null) {
			return;
		}
		
		// ---
		
		for (int i = 0; i < this.musics.Length; i++) {
			if (this.musics[i] == null) {
				continue;
			}
			
			// ---
			
			if (this.musics[i].isPlaying) {
				this.musics[i].Stop();
			}
		}
		
		// ---
		
		// The track leaving gets back its own volume and pitch, so they are read afresh when it plays again.
		if (this.musicCurrent != null) {
			this.musicCurrent.volume = this.musicVolumeOriginal;
			this.musicCurrent.pitch = this.musicPitchOriginal;
		}
		
		// The base values are read after the outgoing track is restored, so replaying the same
		// track through PlayCurrentMusic picks up its own values rather than last frame's scaled
		// ones.
		this.musicCurrent = newMusic;
		
		// ---
		
		this.musicVolumeOriginal = this.musicCurrent.volume;
		this.musicPitchOriginal = this.musicCurrent.pitch;
		
		// ---
		
		Settings settings = Settings.Get();
		// With the debug music switch on, the track still becomes current but is not started.
		if (settings != null && settings.debugs.musicOff) {
			return;
		}
		
		this.musicCurrent.Play();
		// Applies fade, global and settings scaling at once, so the track does not start at its
		// raw base volume.
		this.UpdateMusicCurrent();
	} // ---
	
	private void PlayCurrentMusicMember() {
		this.PlayMusicMember(
			this.musicCurrent
		);
	} // ---
	
	/// <summary>
	/// Volume is the base times the fade percent, the global factor when enabled and the settings
	/// volume; pitch is the base times the global pitch factor. Example: base 0.8 with no fade, a
	/// global factor of 0.5 and a settings volume of 0.5 give 0.2.
	/// </summary>
	private void UpdateMusicCurrent() {
		float val;
		
		if (this.musicFadeOn) {
			float percent;
			
			// ---
			
			if (this.musicFadeTimeCurrent < this.musicFadeTimeDuration) {
				// Elapsed time advances by GameController.GetDT(), and the tween runs until it
				// reaches the duration.
				this.musicFadeTimeCurrent += GameController.GetDT();
				
				// ---
				
				if (this.musicFadeTimeCurrent < this.musicFadeTimeDuration) {
					percent = SSUtils.LinearTween(
						this.musicFadeTimeCurrent,
						this.musicFadePreviousVolumePercent,
						this.musicFadeNewVolumePercent,
						this.musicFadeTimeDuration
					);
				} else {
					// At the end the target percent is used; with the return flag the fade
					// switches off, so from the next Update the base volume applies again, even if
					// the target was not 100.
					percent = this.musicFadeNewVolumePercent;
					
					// ---
					
					if (this.musicFadeReturnToOriginalVolumeWhenEnd) {
						this.musicFadeOn = false;
					}
				}
			} else {
				// A finished fade without the return flag, or one with a duration of zero or less,
				// keeps holding its target percent until ChangeMusicVolume is called again.
				percent = this.musicFadeNewVolumePercent;
			}
			
			// ---
			
			val = SSUtils.GetPercentValue(
				percent,
				0,
				this.musicVolumeOriginal
			);
		} else {
			val = this.musicVolumeOriginal;
		}
		
		// ---
		
		if (this.musicUseGlobalVolumeFactor) {
			val *= this.globalVolumeFactor;
		}
		
		// ---
		
		Settings settings = Settings.Get();
		if (settings != null) {
			val *= settings.generalAudio.volume;
		}
		
		// ---
		
		float pitch = this.musicPitchOriginal;

		if (this.musicUseGlobalPitchFactor) {
			pitch *= this.globalPitchFactor;
		}
		
		// ---
		
		if (this.musicCurrent != null) {
			if (this.musicCurrent.volume != val) {
				this.musicCurrent.volume = val;
			}
			if (this.musicCurrent.pitch != pitch) {
				this.musicCurrent.pitch = pitch;
			}
			
			// ---
			
			if (this.musicCurrentExternalAttributesWaitToTurnOff) {
				this.musicCurrentExternalAttributes.SetMusic(
					this.musicCurrent,
					true
				);
				
				// ---
				
				this.musicCurrentExternalAttributesWaitToTurnOff = false;
				this.musicCurrentExternalAttributesTurnOffOnNextFrame = true;
			} else if (this.musicCurrentExternalAttributesTurnOffOnNextFrame) {
				// Without a new request, factors still fading off keep moving toward 1 each frame;
				// once none is fading, they turn off and the saved volume and pitch are written
				// back for this frame.
				if (musicCurrentExternalAttributes.IsFadingOff()) {
					this.musicCurrentExternalAttributes.SetMusic(
						this.musicCurrent,
						false
					);
				} else {
					this.musicCurrentExternalAttributes.TurnOff();
					
					// ---
					
					this.musicBackupAttributes.SetTo(
						this.musicCurrent
					);
					
					// ---
					
					this.musicCurrentExternalAttributesTurnOffOnNextFrame = false;
				}
				
			} // ---
		} // ---
	} // ---
	
	private void ChangeMusicVolumeMember(float volumePercent, float fadeDuration, bool returnToOriginalVolumeWhenEnd) {
		if (this.musicCurrent == null) {
			return;
		}
		if (volumePercent == this.musicCurrent.volume) {
			return;
		}
		
		// ---
		
		this.musicFadeReturnToOriginalVolumeWhenEnd = returnToOriginalVolumeWhenEnd;
		
		// ---
		
		this.musicFadeTimeDuration = fadeDuration;
		this.musicFadeTimeCurrent = 0;
		
		// ---
		
		if (this.musicFadeOn) {
			this.musicFadePreviousVolumePercent = this.musicFadeNewVolumePercent;
		} else {
			this.musicFadePreviousVolumePercent = 100;
		}
		
		// ---
		
		float musicFadeNewVolumePercentOriginal;
		// Zero or negative duration: the volume is set at once with no tween; the fade stays on to
		// hold the new percent, unless it is to return to the original at once.
		if (this.musicFadeTimeDuration <= 0) {
			musicFadeNewVolumePercentOriginal = volumePercent;
			this.musicFadeOn = !this.musicFadeReturnToOriginalVolumeWhenEnd;
		} else {
			// With a tween the immediate write uses 100 percent, and from the next Update the
			// tween starts at musicFadePreviousVolumePercent.
			musicFadeNewVolumePercentOriginal = 100;
			this.musicFadeOn = true;
		}
		
		// ---
		
		this.musicFadeNewVolumePercent = volumePercent;
		
		// ---
		
		float val = SSUtils.GetPercentValue(
			musicFadeNewVolumePercentOriginal,
			0,
			this.musicVolumeOriginal
		);
		
		// ---
		
		if (this.musicCurrent != null && this.musicCurrent.volume != val) {
			this.musicCurrent.volume = val;
		}
	} // ---
	
	/// <summary>
	/// Fades back to 100 percent and then drops the fade so the base volume applies; a duration of
	/// 0 turns the fade off at once.
	/// </summary>
	private void ResetMusicVolumeMember(float fadeDuration) {
		ChangeMusicVolume(
			100,
			fadeDuration,
			true
		);
	} // ---
	
	private void SetMusicExternalAttributesMember(MusicExternalAttributes attributes) {
		if (this.musicCurrent == null) {
			return;
		}
		
		// ---
		
		if (!this.musicCurrentExternalAttributesWaitToTurnOff && !this.musicCurrentExternalAttributesTurnOffOnNextFrame) {
			this.musicBackupAttributes.SetFrom(this.musicCurrent);
			
			// ---
			
			this.musicCurrentExternalAttributes.Copy(
				attributes,
				this.musicCurrent
			);
		}
		
		// ---
		
		this.musicCurrentExternalAttributesWaitToTurnOff = true;
	} // ---
	
	// --- LISTENING LAYER
	
	public void TurnOnListeningLayer(ListeningLayer newListeningLayer) {
		// Clearing both flags cancels any pending revert from a temporary layer, so this layer
		// stays.
		this.listeningLayer = newListeningLayer;
		this.resetListeningLayerStart = false;
		this.resetListeningLayerEnd = false;
	} // ---
	
	public void TurnOnTemporaryListeningLayer(ListeningLayer newTemporaryListeningLayer) {
		this.listeningLayer = newTemporaryListeningLayer;
		// Arms the revert in LateUpdate; call this every frame to keep the layer.
		this.resetListeningLayerStart = true;
		this.resetListeningLayerEnd = false;
	} // ---
	
	// ---

	[System.Serializable] // ---
	public class MusicExternalAttributes { // ---
		
		[System.Serializable] // ---
		public class Factor { // ---
			
			/// <summary>
			/// on marks a factor that was copied in and not yet turned off; valueCurrent is the
			/// multiplier actually applied, moving between 1 and value.
			/// </summary>
			public bool on;
			public float value;
			public float valueCurrent;
			
			public bool useFadeOn;
			public bool fadeOnWithGameSpeed;
			public float fadeOnSpeed = 5;
			
			public bool useFadeOff;
			public bool fadeOffWithGameSpeed;
			public float fadeOffSpeed = 5;
			
			public void Copy(Factor attributes) {
				// An incoming factor that is off leaves this one as it is.
				if (!attributes.on) {
					return;
				}
				
				// ---
				
				this.on = true;
				this.value = attributes.value;
				
				this.useFadeOn = attributes.useFadeOn;
				this.fadeOnWithGameSpeed = attributes.fadeOnWithGameSpeed;
				this.fadeOnSpeed = attributes.fadeOnSpeed;
				
				this.useFadeOff = attributes.useFadeOff;
				this.fadeOffWithGameSpeed = attributes.fadeOffWithGameSpeed;
				this.fadeOffSpeed = attributes.fadeOffSpeed;

				// Each newly copied factor starts from the neutral 1 and fades toward value.
				this.valueCurrent = 1;
			} // ---
			
			public void TurnOff() {
				this.on = false;
			} // --- 
			
			// ---
			
			public bool IsFadingOff() {
				if (!this.on) {
					return false;
				}
				if (!this.useFadeOff) {
					return false;
				}
				if (this.valueCurrent == 1) {
					return false;
				}
				return true;
			} // ---
			
			// ---
			
			public float SetNewValue(bool setOn) {
				// A value of 1 is neutral: there is no fade and the multiplier snaps to 1.
				if (this.value == 1) {
					if (this.valueCurrent != this.value) {
						this.valueCurrent = this.value;
					}
					return this.valueCurrent;
				}
				
				// ---
				
				float valueTarget = 0;
				float valueIncrement = 0;
				
				// ---
				
				if (setOn) {
					// Fading on moves valueCurrent toward value; without useFadeOn it jumps there,
					// and a speed of 0 or less leaves it where it is.
					if (this.valueCurrent == this.value) {
						return this.valueCurrent;
					} else if (!this.useFadeOn) {
						return this.valueCurrent = this.value;
					} else if (this.fadeOnSpeed <= 0) {
						return this.valueCurrent;
					}
					
					// --- FADE
					
					valueIncrement = this.fadeOnSpeed * GameController.GetDT(this.fadeOnWithGameSpeed);
					
					// The sign of the step follows the side of 1 that value is on, and
					// valueCurrent is first clamped so it cannot start past value. Example: value
					// 0.5, speed 5 and a delta of 0.02 give a step of -0.1, so 1 goes to 0.9, then
					// 0.8, and reaches 0.5 on the fifth call.
					if (1 < this.value) {
						if (this.valueCurrent > this.value) {
							this.valueCurrent = this.value;
						}
					} else {
						if (this.valueCurrent < this.value) {
							this.valueCurrent = this.value;
						}
						
						valueIncrement = -valueIncrement;
					}
					
					// ---
					
					valueTarget = this.value;
				} else {
					// Fading off moves valueCurrent back toward 1; without useFadeOff, or with a
					// speed of 0 or less, it stays where it is.
					if (this.valueCurrent == 1) {
						return this.valueCurrent;
					} else if (!this.useFadeOff) {
						return this.valueCurrent;
					} else if (this.fadeOffSpeed <= 0) {
						return this.valueCurrent;
					}
					
					// --- FADE
					
					valueIncrement = this.fadeOffSpeed * GameController.GetDT(this.fadeOffWithGameSpeed);
					
					// Mirror of the fade-on case: the step points toward 1, and valueCurrent is
					// first clamped so it cannot start beyond 1.
					if (1 < this.value) {
						if (this.valueCurrent < 1) {
							this.valueCurrent = 1;
						}
						
						valueIncrement = -valueIncrement;
					} else {
						if (this.valueCurrent > 1) {
							this.valueCurrent = 1;
						}
					}
					
					// ---
					
					valueTarget = 1;
				}
				
				
				
				// ---
				
				if (this.valueCurrent == valueTarget) {
					return this.valueCurrent;
				} else if (valueIncrement == 0) {
					this.valueCurrent = valueTarget;
				} else {
					// --- FADE
					
					this.valueCurrent += valueIncrement;
					
					// ---
					
					if (valueIncrement > 0) {
						// Clamping keeps the last step from overshooting the target.
						if (this.valueCurrent > valueTarget) {
							this.valueCurrent = valueTarget;
						}
					} else if (this.valueCurrent < valueTarget) {
						this.valueCurrent = valueTarget;
					}
				}
				
				// ---
				
				return this.valueCurrent;
			} // ---
		}
		
		// ---
		
		public Factor volumeFactor;
		public Factor pitchFactor;

		// ---
		
		public void Copy(MusicExternalAttributes newAttributes, AudioSource music) {
			// Each factor is copied only when the incoming one is on.
			this.volumeFactor.Copy(newAttributes.volumeFactor);
			this.pitchFactor.Copy(newAttributes.pitchFactor);
		} // ---
		
		public void TurnOff() {
			this.volumeFactor.TurnOff();
			this.pitchFactor.TurnOff();
		} // ---
		
		/// <summary>
		/// Multiplies the source's current volume and pitch, so it relies on the base values being
		/// written fresh each frame, as UpdateMusicCurrent does.
		/// </summary>
		public void SetMusic(AudioSource music, bool setOn) {
			if (this.volumeFactor.on) {
				music.volume *= this.volumeFactor.SetNewValue(setOn);
			}
			
			// ---
			
			if (this.pitchFactor.on) {
				music.pitch *= this.pitchFactor.SetNewValue(setOn);
			}
		} // ---
		
		public bool IsFadingOff() {
			if (this.volumeFactor.IsFadingOff()) {
				return true;
			}
			if (this.pitchFactor.IsFadingOff()) {
				return true;
			}
			return false;
		} // ---
	}
	
	// ---
	
	public enum ListeningLayer {
		
		Default = 0,
		
		// ---
		
		Cave01 = 1,
		Cave02 = 2,
		Cave03 = 3,
		Cave04 = 4,
		Cave05 = 5,
		Stakes01 = 6,
		Stakes02 = 7,
		Stakes03 = 8,
		Stakes04 = 9,
		Stakes05 = 10,
		Auditorium01 = 11,
		Auditorium02 = 12,
		Auditorium03 = 13,
		Auditorium04 = 14,
		Auditorium05 = 15,
		UnderworldUnderSewerWater = 16,
		UnderworldLaboratoryDynamicFlashback = 17,
		Underworld03 = 18,
		Underworld04 = 19,
		Underworld05 = 20,
		Abyss01 = 21,
		Abyss02 = 22,
		Abyss03 = 23,
		Abyss04 = 24,
		Abyss05 = 25,
	};
}
