using UnityEngine;

/// <summary>
/// Controls actions of render settings.
/// </summary>

[System.Serializable]
public class ActionSetOriginalRenderSettings
{
	public bool on;									// Should set the original render settings.
	
	public ActionSetOriginalRenderSettings()
	{}

	/// <summary>
	/// Sets the render settings to original.
	/// </summary>
	public void Make()
	{
		RenderSettingsChanger original = RenderSettingsChanger.GetOriginalSettings();
		// With no stored original settings there is nothing to restore, so nothing happens.
		if(original == null) return;
		
		original.SetMain();
	}
}
