/*
 * Plays a full-screen movie chosen by the current settings language. GetMovie returns the first
 * Movie whose language matches, or the first entry when none matches or there are no settings, and
 * Play, Pause, Stop, Update and drawing all go through it. OnGUI draws the movie texture over the
 * whole screen while it plays, and Update keeps its audio volume scaled by the general audio
 * volume.
 */
using UnityEngine;


public class Video : BasicObject {
	
	[System.Serializable]
	public class Movie {
		public Language language;
		
		public MovieTexture video;
		
		public AudioSource audio;
		/// <summary>
		/// Read from the AudioSource in Start, so each scaling by the settings volume starts from
		/// the set volume and not from an already scaled one.
		/// </summary>
		public float audioOriginalVolume = 1.0f;
		
		
		public Movie () {
		}
		
		
		public void Start () {
			
			if (audio != null) {
				audioOriginalVolume = audio.volume;
			}
		}
		
		public void Update () {
			
			if (audio != null) {
				
				Settings settings = Settings.Get();
				
				if (settings != null) {
					audio.volume = audioOriginalVolume * settings.generalAudio.volume;
				}
			}
		}
		
		
		public void Play () {
			
			if (video != null) {
				video.Play();
			}
			
			if (audio != null) {
				audio.Play();
			}
			
			// Applies the settings volume at once instead of waiting for the next frame.
			Update();
		}
		
		public void Pause () {
			
			if (video != null) {
				video.Pause();
			}
			
			if (audio != null) {
				audio.Pause();
			}
		}
		
		public void Stop () {
			
			if (video != null) {
				video.Stop();
			}
			
			if (audio != null) {
				audio.Stop();
			}
		}
		
		public bool IsPlaying () {
			
			// The movie counts as playing while either its texture or its audio plays.
			if (video != null && video.isPlaying) {
				return true;
			}
			
			if (audio != null && audio.isPlaying) {
				return true;
			}
			
			return false;
		}
	}
	
	
	public Movie[] movies;
	
	public ScaleMode scaleMode = ScaleMode.ScaleToFit;
	
	public int guiDepth;
	
	public bool stopBeforeEnd;
	public float stopBeforeEndSeconds;
	
	public bool destroyAfterPlay;
	
	public bool test;
	
	public bool destroyAfterPlayCurrent;
	
	
	void Start () {
		
		StartBase();
		
		foreach (Movie movie in movies) {
			movie.Start();
		}
	}
	
	void Update () {
		
		if (! UpdateBase()) {
			return;
		}
		
		
		// Plays once and clears itself, so setting it starts a single playback.
		if (test) {
			Play();
			test = false;
		}
		
		
		Movie movie = GetMovie();
		
		if (movie != null) {
			
			movie.Update();
			
			if (stopBeforeEnd) {
				// Stops once the audio's remaining time is within stopBeforeEndSeconds; for
				// example, 0.5 stops a 10-second clip at 9.5 seconds. A movie with no audio is
				// never stopped early.
				if (movie.audio != null && movie.audio.time + stopBeforeEndSeconds >= movie.audio.clip.length) {
					Stop();
				}
			}
		}
		
		
		// The object is destroyed on the first frame after Play in which the movie no longer
		// reports playing, unless it was paused.
		if (destroyAfterPlayCurrent) {
			if (! IsPlaying()) {
				Destroy(gameObject);
			}
		}
	}
	
	
	void OnGUI () {
		
		Movie movie = GetMovie();
		
		if (movie == null) {
			return;
		}
		
		
		// Destroy after (Sometimes)
		if (! IsPlaying()) {
			return;
		}
		
		
		// Restores the previous GUI depth so that other OnGUI drawing keeps its order.
		int depthTemp = GUI.depth;
		GUI.depth = guiDepth;
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movie.video, scaleMode);
		
		GUI.depth = depthTemp;
	}
	
	
	public void Play () {
		
		Movie movie = GetMovie();
		
		if (movie == null) {
			return;
		}
		
		
		movie.Play();
		
		if (destroyAfterPlay) {
			destroyAfterPlayCurrent = true;
		}
	}
	
	public void Pause () {
		
		Movie movie = GetMovie();

		if (movie == null) {
			return;
		}
		
		
		movie.Pause();
		
		// A paused movie does not report playing; the next Play resumes it and the wait to destroy.
		destroyAfterPlayCurrent = false;
	}
	
	public void Stop () {

		Movie movie = GetMovie();
		
		if (movie == null) {
			return;
		}
		
		
		movie.Stop();
	}
	
	public bool IsPlaying () {

		Movie movie = GetMovie();
		
		if (movie == null) {
			return false;
		}
		
		
		return movie.IsPlaying();
	}
	
	
	Movie GetMovie () {
		
		Settings settings = Settings.Get();
		
		if (settings != null) {


			for (int i = 0; i < movies.Length; i ++) {
				
				if (movies[i].language == settings.language) {
					return movies[i];
				}
			}
		}
		
		return movies[0];
	}
}
