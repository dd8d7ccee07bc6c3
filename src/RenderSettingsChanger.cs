/*
 * Holds a snapshot of Unity's global RenderSettings fog, skybox, halo and flare values and moves
 * it either way: SetSelf copies the live settings into the fields, and SetMain writes the fields
 * back. An instance marked original captures the scene's settings at its Start and publishes
 * itself through a static field, which GetOriginalSettings returns.
 */
using UnityEngine;

public class RenderSettingsChanger : BasicObject
{
	public Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public FogMode fogMode = FogMode.ExponentialSquared;
	public float fogDensity = 0.01f;
	public float linearFogStart = 0.0f;
	public float linearFogEnd = 300.0f;
	public Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 255);
	public float haloStrength = 0.5f;
	public float flareStrength = 1.0f;
	
	/// <summary>
	/// Assigned here only by an instance with original checked, at its Start, so it holds the last
	/// such instance to start.
	/// </summary>
	public static RenderSettingsChanger originalSettings;
	
	public bool original;
	
	public bool fog;
	public Material skyboxMaterial;
	
	public bool setSelf;
	
	public bool setMain;
	
	
	public static RenderSettingsChanger GetOriginalSettings ()
	{
		return originalSettings;
	}
	
	
	void Start ()
	{
		StartBase ();
		
		if (original)
		{
			originalSettings = this;
			
			SetSelf ();
		}
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
		
		if (setSelf)
		{
			SetSelf ();
		}
		
		if (setMain)
		{
			SetMain ();
		}
	}
	
	
	public void SetSelf ()
	{
		// The flag is raised before the Cameras check and cleared only after the copy, so when no
		// Cameras object exists yet it stays set and Update retries the copy next frame; SetMain
		// works the same way.
		setSelf = true;
		
		Cameras cameras = Cameras.Get ();
		
		if (cameras == null)
		{
			return;
		}
		
		fog = RenderSettings.fog;
		fogColor = RenderSettings.fogColor;
		fogMode = RenderSettings.fogMode;
		fogDensity = RenderSettings.fogDensity;
		linearFogStart = RenderSettings.fogStartDistance;
		linearFogEnd = RenderSettings.fogEndDistance;
		skyboxMaterial = RenderSettings.skybox;
		haloStrength = RenderSettings.haloStrength;
		flareStrength = RenderSettings.flareStrength;
		
		setSelf = false;
	}
	
	
	public void SetMain ()
	{
		setMain = true;
		
		Cameras cameras = Cameras.Get ();
		
		if (cameras == null)
		{
			return;
		}
		
		RenderSettings.fog = fog;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = linearFogStart;
		RenderSettings.fogEndDistance = linearFogEnd;
		RenderSettings.skybox = skyboxMaterial;
		RenderSettings.haloStrength = haloStrength;
		RenderSettings.flareStrength = flareStrength;
		
		setMain = false;
	}
}
