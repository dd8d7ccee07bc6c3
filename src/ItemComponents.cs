using UnityEngine;

/// <summary>
/// Every frame, applies the chosen item-settings values for transform and font to this object.
/// </summary>
public class ItemComponents : MonoBehaviour
{
	// Variables de comfiguracion
	public ItemsSettings.TransformLocalValuesGroup.Type setPosition;
	public ItemsSettings.TransformLocalValuesGroup.Type setEulerAngles;
	public ItemsSettings.TransformLocalValuesGroup.Type setScale;
	public ItemsSettings.FontValuesGroup.Type setFont;
	

	
	// Flujo principal
	// -------------------------
	void	Start()
	{
		// Applied on start and then every frame, so the settings keep overriding any other changes
		// to the transform.
		Set();
	}
	
	void	Update()
	{
		Set();
	}
	
	
	//-------------------------------------------------
	// Funcion que establece los valores de la configuracion
	//-----------------------------------
	private	void	Set()
	{
		// Obtenemos el script de configuracion
		Settings settings = Settings.Get();
		// Does nothing until both the settings and the item settings exist.
		if(settings == null)
			return;
		
		// Obtenemos el script de configuracion de los items
		ItemsSettings settingsItems = settings.items;
		if(settingsItems == null)
			return;
		
		// Establecemos los valores
		settingsItems.transformLocalValues.SetPosition(setPosition, transform);
		settingsItems.transformLocalValues.SetEulerAngles(setEulerAngles, transform);
		settingsItems.transformLocalValues.SetScale(setScale, transform);
		settingsItems.fontValues.SetValues(setFont, transform);
	}
	
	
}
