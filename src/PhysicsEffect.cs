/*
 * Plays sounds driven by how fast the object moves. Each frame Update measures the distance
 * covered since the last frame, gives it to every Effect, then stores the current position for the
 * next reading. An Effect plays its sounds once that distance reaches velocityMin, and again every
 * soundsDelay seconds while it stays there, with volume and pitch interpolated between the min and
 * max settings. An object that starts off can be switched on after a countdown, which also resets
 * the stored position.
 */
using UnityEngine;

[System.Serializable]
public class PhysicsEffect : BasicObject {
	
	[System.Serializable]
	public class Effect {
		
		public float velocityMin = 0.01f;
		public float velocityMax = 0.4f;
		
		public Sound[] sounds;
		
		public Transform soundsLocation;
		public Transform soundsParent;
		
		public float soundsDelay = 0.5f;
		
		public float soundsVolumeWhenVelocityMin = 1.0f;
		public float soundsVolumeWhenVelocityMax = 1.0f;
		public InterpolationType soundsVolumeInterpolationType;
		
		public float soundsPitchWhenVelocityMin = 1.0f;
		public float soundsPitchWhenVelocityMax = 1.0f;
		public InterpolationType soundsPitchInterpolationType;
		
		public bool stopLastSoundsWhenVelocityIsLower = false;
		
		
		/// <summary>
		/// Seconds since the last play while moving; while slow it counts back down to zero, and at
		/// zero the next fast frame plays at once.
		/// </summary>
		public float soundsTimeCurrent;
		public Sound[] lastSounds;
		
		
		public Effect () {
		}
		
		
		public void Update (float velocity) {
			
			float dt = GameController.GetDTWithGameSpeed();
			
			
			// Sounds
			if (sounds.Length > 0) {
				
				// Velocity here is the distance covered in one frame, not a rate per second.
				if (velocity < velocityMin) {
					
					if (soundsTimeCurrent > 0.0f) {
						soundsTimeCurrent -= dt;
						
						if (soundsTimeCurrent < 0.0f) {
							soundsTimeCurrent = 0.0f;
						}
					}
					else
					if (soundsTimeCurrent < 0.0f) {
						soundsTimeCurrent = 0.0f;
					}
					
					
					if (stopLastSoundsWhenVelocityIsLower) {
						
						for (int i = 0; i < lastSounds.Length; i ++) {
							
							if (lastSounds[i] == null) {
								continue;
							}
							
							lastSounds[i].StopWithFade();
							lastSounds[i] = null;
						}
					}
				}
				else {
					
					bool play = false;
					
					if (soundsTimeCurrent <= 0.0f) {
						play = true;
					}
					
					// Example with soundsDelay 0.5: the first fast frame plays at once; after that
					// the timer must reach 0.5 to play again, and whole delays are then taken off
					// so only the remainder is carried.
					soundsTimeCurrent += dt;
					
					if (! play && soundsTimeCurrent >= soundsDelay) {
						play = true;
						
						if (soundsDelay > 0.0f) {
							
							while (soundsTimeCurrent >= soundsDelay) {
								soundsTimeCurrent -= soundsDelay;
							}
						}
					}
					
					if (play) {
						
						float soundVolume, soundPitch;
						
						// At or above velocityMax the max settings are used as they stand; below
						// it, Interpolation.GetValue gets the offset from velocityMin and the span
						// up to velocityMax.
						if (velocity >= velocityMax) {
							soundVolume = soundsVolumeWhenVelocityMax;
							soundPitch = soundsPitchWhenVelocityMax;
						}
						else {
							soundVolume = Interpolation.GetValue(
								soundsVolumeInterpolationType,
								velocity - velocityMin,
								soundsVolumeWhenVelocityMin,
								soundsVolumeWhenVelocityMax,
								velocityMax - velocityMin
							);
							
							soundPitch = Interpolation.GetValue(
								soundsPitchInterpolationType,
								velocity - velocityMin,
								soundsPitchWhenVelocityMin,
								soundsPitchWhenVelocityMax,
								velocityMax - velocityMin
							);
						}
						
						
						// A fresh array for each play, so only the latest batch can later be
						// stopped with a fade.
						lastSounds = new Sound[sounds.Length];
						
						for (int i = 0; i < sounds.Length; i ++) {
							
							lastSounds[i] = AudioManager.PlaySound(
								sounds[i],
								soundsLocation,
								soundsParent
							);
							lastSounds[i].SetVolume(soundVolume);
							lastSounds[i].SetPitch(soundPitch);
						}
					}
				}
			}
		}
	}
	
	
	public bool on = true;
	public Effect[] effects;

	public Vector3 previousPosition;
	public bool useTimeToTurnOn;
	public float timeToActivate = 1.0f;
	
	
	void Start () {
		
		StartBase();
		
		// The first speed reading starts from here, not from the world origin.
		SetPreviousPosition();
	}
	
	void Update () {
		
		if (! UpdateBase()) {
			return;
		}
		
		
		if (! on) {
			if (useTimeToTurnOn && timeToActivate > 0.0f) {
				// Counts down with GetDT rather than the game-speed delta that the effects use.
				timeToActivate -= GameController.GetDT();
				
				if (timeToActivate > 0.0f) {
					return;
				}
				
				on = true;
				SetPreviousPosition();
			}
			else {
				return;
			}
		}
		
		
		foreach (Effect effect in effects) {
			effect.Update(Vector3.Distance(transform.position, previousPosition));
		}

		SetPreviousPosition();
	}
	
	
	void SetPreviousPosition () {
		
		previousPosition = V3.Set(transform.position);
	}
}
