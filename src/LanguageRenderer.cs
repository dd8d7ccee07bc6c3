using UnityEngine;
/// <summary>
/// Shows only the child LanguageRendererGroup that matches the current language, and redoes this
/// whenever the language setting changes.
/// </summary>
public class LanguageRenderer : BasicObject
{
	// Variables de configuracion
	public		bool				languageSet;															// Indicara si el idioma fue previamente seteado
	public		Language			languagePrevious;														// El lenguaje previo

	
	
	// Flujo principal
	//-----------------------------------
	void	Start()
	{
		// Set runs on start as well, so the right language shows before the first update.
		StartBase();																						// Iniciamos la clase base
		CheckAndLanguagePrevious();																			// Realizamos la funcion de comprobacion y recarga de lenguaje
	}
	


	//-------------------------------------------------
	// Funcion que actualiza el objeto
	//-----------------------------------
	void	Update()
	{
		// Nada mas comenzar si nos encontramos en pausa
		if(UpdateBase() == false)
		   return;

		// Mira si ha cambiado el lenguaje y cambia su visualizacion
		CheckAndLanguagePrevious();
	}

	
	
	//-------------------------------------------------
	// Funcion que comprueba si ha cambiado el lenguaje y actualiza su visualizacion
	//-----------------------------------
	void	CheckAndLanguagePrevious()
	{
		// Cogemos una referencia a los settings
		Settings settings = Settings.Get();
		// With no settings there is no language to compare against, so nothing changes.
		if(settings == null)
			return;

		// Miramos si hubo cambio de lenguaje
		if(languageSet == true &&
		   languagePrevious == settings.language)
			return;

		// Coloca los lenguajes
		Set(settings.language);
		
		// Guarda el nuevo lenguaje
		languagePrevious = settings.language;
		
		// Hacemos constar que ya el lenguaje esta seteado
		languageSet = true;
	}



	//-------------------------------------------------
	// Funcion que devuelve los renderer
	//-----------------------------------
	LanguageRendererGroup[]		Get()
	{
		// Devolvemos los languages renders del gameobject
		return GetComponentsInChildren<LanguageRendererGroup>(true);
	}



	//-------------------------------------------------
	// Funcion que establece el texto dependiendo del lenguaje elegido
	// - <language> La configuración del lenguaje elegido en el menu opciones
	//-----------------------------------
	public		Renderer[]		Set(Language language)
	{
		// Guardamos todos los mesh renders que hayan
		LanguageRendererGroup[] rendereres = Get();
		
		// Variable del mesh render del lenguaje elegido
		Renderer[] languageChoice = null;
		
		// Indicamos el text de cada languageRenderer
		for(int i=0; i<rendereres.Length; i++)
		{
			// Mostramos solo los elementos que se hallan seleccionado o los mantenemos ocultos y guardamos el gameObject
			if(rendereres[i].SetAndCheck(language) && languageChoice == null)
				languageChoice = rendereres[i].Get();
		}
		
		// Devolvemos la variable
		return languageChoice;
	}

	
	
	//-------------------------------------------------
	// Funcion que establece el texto al lenguaje configurado
	//-----------------------------------
	public	Renderer[]		Set()
	{
		// Cogemos los settings
		Settings settings = Settings.Get();
		// Returns null when there are no settings; callers that apply opacity then receive null
		// renderers.
		if(settings == null)
			return null;

		// Establecemos el text al lenguaje configurado
		return Set(settings.language);
	}
}
