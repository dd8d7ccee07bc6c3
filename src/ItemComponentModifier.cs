using UnityEngine;

/// <summary>
/// Every frame, copies the position, rotation, scale and font values chosen in the item settings
/// onto this transform.
/// </summary>
public class ItemComponentModifier : MonoBehaviour
{
	// Variables de configuracion
	public ItemsSettings.TransformLocalValuesGroup.Type setPosition;
	public ItemsSettings.TransformLocalValuesGroup.Type setEulerAngles;
	public ItemsSettings.TransformLocalValuesGroup.Type setScale;
	public ItemsSettings.FontValuesGroup.Type setFont;
	

	
	// Flujo principal
	//-------------------------
	void	Start()
	{
		// Applied on start so the values are right on the very first frame.
		Set();
	}
	
	void	Update()
	{
		// Applied again every frame so changes to the settings show up at once.
		Set();
	}
	
	
	//-------------------------------------------------
	// Funcion que establece los valores de la configuracion
	//-----------------------------------
	private	void	Set()
	{
		// Obtenemos el script de configuracion
		Settings settings = Settings.Get();
		// With no settings object or no item settings, the transform is left as it is.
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
