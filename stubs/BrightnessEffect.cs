// Stand-in for outside code: the camera image effect that brightens the screen, with only what the
// game sends it.
using UnityEngine;

/// <summary>
/// The camera's brightness image effect; CameraScreenOverlay sends it SetIntensity every frame.
/// </summary>
public class BrightnessEffect : MonoBehaviour
{
	public float intensity;

	void SetIntensity(float intensity)
	{
		this.intensity = intensity;
	}
}
