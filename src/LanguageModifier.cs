using UnityEngine;

/// <summary>
/// Every frame, swaps in the configured materials for whichever entries match the current language.
/// </summary>
public class LanguageModifier : BasicObject
{
	// Clases de configuracion
	[System.Serializable]
	public class ModifyMaterial
	{
		public Language				language;
		public Renderer[]			renderers;
		public Material				changeMaterialTo;
		
		
		
		/// <summary>
		/// Assigning .material gives each renderer its own material instance.
		/// </summary>
		public void Set ()
		{
			// Cambiamos todos los materiales por los que debemos
			foreach(Renderer renderer in renderers)
				renderer.material = changeMaterialTo;
		}
	}



	// Variables de configuracion
	public		ModifyMaterial[]		changeMaterials;
	
	
	
	// Flujo principal
	//-----------------------------------
	// Funcion de comienzo
	void	Start()
	{
		// Materials are set in Update, not at start, so a language change takes effect without a
		// reload.
		StartBase();
	}
	
	
	
	// Funcion que actualiza el objeto
	void	Update()
	{
		// Nada mas comenzar si nos encontramos en pausa
		if(UpdateBase() == false)
			return;

		// Recorremos todos los cambios realizados
		foreach(ModifyMaterial itm in changeMaterials)
			// Cambiamos el material apropiado
			if(itm.language == Settings.Get().language)
				itm.Set();
	}
}
