/*
 * Each frame sets an overlay intensity of 2 plus the settings brightness, which is scaled by the
 * map factor when a LevelManager exists, and broadcasts it as SetIntensity.
 */
using UnityEngine;

public class CameraScreenOverlay : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		Settings settings = Settings.Get();
		LevelManager lm = LevelManager.Get();
		
		// ---
		
		float intensity = 2;
		if (settings != null) {
			float brightness = settings.generalVideo.brightness * settings.generalVideo.brightnessFinalMax;
			if (lm != null) {
				brightness *= lm.variables.map.brightnessFactor;
			}
			
			intensity += brightness;
		}
		
		// ---
		
		base.BroadcastMessage("SetIntensity", intensity);
	}
	
}
