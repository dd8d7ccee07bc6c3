using UnityEngine;

/// <summary>
/// One language variant of a text: its renderers are shown only for its own language, and its text
/// meshes can have current settings values inserted.
/// </summary>
public class LanguageRendererGroup : BasicObject
{
	// Clases de configuracion
	[System.Serializable]
	public class TextModifier
	{
		public enum Type																					// Puede cambiarse el texto original con alguno de estas variables introducidas
		{
			None,

			MouseSpeed,
			MouseInverted,
			KeyCode,
			VideoGammaCorrection,
			AudioVolume,
			Language,
			VideoAdditionalLight,
		}

		public		TextMesh								text;
		public		Type									type;
		/// <summary>
		/// Only the first character of this string is used; if it is empty, no marker is searched
		/// for and the value is appended with a space.
		/// </summary>
		public		string									applyInCharacter = "|";						// El caracter por el que buscar y introducir los cambios
		public		string									textOriginal = string.Empty;					// El texto original que tendra la Mesh

		public		Settings.Controls.KeyCodeReferences		fromKeyCode;									// Si aplica el tipo KeyCode, de que accion cogera la tecla
		public		Language								fromLanguage;									// Si aplica un tipo Lenguaje, de que tipo de lenguaje cogera la letra especial



		// Flujo principal
		//-------------------------
		public		void	Update(bool setNewTextOriginal, string textNewTextOriginal)
		{
			// textOriginal is captured from the mesh once, when it is still empty, so each rebuild
			// starts again from the unmodified text.
			if(text != null)
			{
				// Nos aseguramos de tener un texto original salvo que pasemos el nuevo texto original
				if(setNewTextOriginal == true)
					textOriginal = textNewTextOriginal;
				else if(textOriginal == string.Empty)
					textOriginal = text.text;

				// Aplicamos el texto original
				text.text = textOriginal;

				// Obtenemos los settings
				Settings settings = Settings.Get();
				if(settings != null)
				{
					// Cogemos los settings
					Settings.Controls		controls = settings.controls;
					Settings.GeneralVideo	generalVideo = settings.generalVideo;
					Settings.GeneralAudio	generalAudio = settings.generalAudio;
					
					// Establecemos el texto dependiendo del tipo
					switch(type)
					{
						// Los casos donde hemos de cambiar la velocidad del mouse
						case	Type.MouseSpeed:
							// Guardamos el nuevo string
							text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "< " + Mathf.RoundToInt((controls.mouseSpeed - controls.mouseSpeedMin) * 10.0f) + " >");
						// Shown as steps of a tenth above the minimum; for example, speed 1.5 with
						// a minimum of 1.0 shows "< 5 >".
						break;
						
						// Los casos donde hemos de cambiar la inversion del mouse
						case	Type.MouseInverted:
							// Guardamos el nuevo texto
							text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "( " + (controls.mouseInverted == true ? "x" : " ") + " )");
						break;
						
						// Los casos donde cambiamos la tecla
						case	Type.KeyCode:
							// Guardamos el nuevo texto
							text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "[ " + Inputs.GetKeyCodeName(controls.GetKey(fromKeyCode)) + " ]");
						break;

						// Los casos donde cambiamos el gamma del video
						case	Type.VideoGammaCorrection:
							// Guardamos el nuevo texto
							text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "< " + Mathf.RoundToInt(generalVideo.brightness * 10.0f) + " >");
						break;

						// Los casos donde cambiamos el additional light del video
						case	Type.VideoAdditionalLight:
							// Guardamos el nuevo texto
							text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "< " + Mathf.RoundToInt(generalVideo.additionalLight * 10.0f) + " >");
						break;
						
						// Los casos donde cambiamos el audio
						case	Type.AudioVolume:
							// Guardamos el nuevo texto
							text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "< " + Mathf.RoundToInt(generalAudio.volume * 10.0f) + " >");
						break;

						// Los casos donde cambiamos el lenguaje seleccionado
						case	Type.Language:
							// Si el lenguaje coincide indicaremos que es el que hemos elegido
							if(fromLanguage == settings.language)
							   // Guardamos el nuevo texto
							   text.text = SearchKeysAndInsert(text.text, applyInCharacter.Length > 0 ? applyInCharacter[0] : ' ', "<");
						// Only the selected language gets the marker; the others keep their
						// original text.
						break;
					}
				}
			}
		}

		public		void	Update()
		{
			// Without a new original text, the text captured the first time is used.
			Update(false, string.Empty);
		}

		
		// Funciones auxiliares
		string	SearchKeysAndInsert(string text, char reference, string additionalText)
		{
			// Indicamos que no habra inserccion si no tenemos texto extra
			if(additionalText == string.Empty)
				return text;

			// Indicador que marcara si hemos de saltarnos varias letras
			int i = 0;
			// i stays at the marker's index after the break, which the copy below depends on.
			bool haveReference = false;

			// Acceso a todas las letras de nuestra cadena de caracteres
			if(reference != ' ')
				for(; i<text.Length; i++)
					// Comprobamos si la letra es igual a la referencia
					if(text[i] == reference)
					{
						// Only the first occurrence of the marker is replaced.
						haveReference = true;
						break;
					}

			// Comprobamos si hemos encontrado referencia
			if(haveReference == true)
			{
				// Creamos un array de caracteres auxiliar
				char[] addArray = new char[text.Length - 1 + additionalText.Length];

				// Insertamos los elementos hasta el texto que hemos de remplazar
				int j;
				// The marker character is replaced rather than kept, so the output length is the
				// text length minus 1 plus the inserted length. For example, "Vol|" with "< 5 >"
				// gives "Vol< 5 >".
				for(j = 0; j < i; j++)
					addArray[j] = text[j];

				// Insertamos el array extra
				for(int k = 0; k < additionalText.Length; k++)
				{
					addArray[j] = additionalText[k];
					j++;
				}
				
				// Insertamos los elementos que quedan tras el texto remplazado
				while(++i < text.Length)
				{
					addArray[j] = text[i];
					j++;
				}

				// Devolvemos el nuevo texto
				return new string(addArray);
			}
			// Mostramos el texto + añadimos espacio + texto extra si no hemos encontado referencia
			else
				return text + " " + additionalText;
		}
	}


	// Variables de configuracion
	public		Language						language;													// El idioma configurado en esta etiqueta
	/// <summary>
	/// Modifiers are chained: each one after the first starts from the text produced by the
	/// previous one.
	/// </summary>
	public		TextModifier[]					textModifiers;												// Un array de los texto a modificar
	


	// Flujo principal
	//-----------------------------------
	void	Update()
	{
		// Nada mas comenzar si nos encontramos en pausa
		if(UpdateBase() == false)
		   return;

		// Actualizamos todas las variables de modificacion del texto
		if(textModifiers.Length > 0)
		{
			// Se comprueba si existe algun reference entre la modificacion del texto y la primera modificacion
			textModifiers[0].Update();

			// Recorremos todos las posibles referencias
			for(int i = 1; i < textModifiers.Length; i++)
				textModifiers[i].Update(true, textModifiers[i-1].text.text);
		}
	}
	


	//-------------------------------------------------
	// Funcion que devuelve los renderer de esta instancia
	//-----------------------------------
	public		Renderer[]		Get()
	{
		// The true argument includes inactive children, so renderers under disabled objects are
		// found too.
		return GetComponentsInChildren<Renderer>(true);
	}
	
	
	
	//-------------------------------------------------
	// Funcion que muestra o no el item
	// - <value> el valor booleano para aplicar al meshrender
	//-----------------------------------
	public		void	Set(bool value)
	{
		// Cogemos todos los mesh renders
		foreach (Renderer mr in Get())
			// Indicamos si ke activamos o no
			mr.enabled = value;
	}
	
	
	
	//-------------------------------------------------
	// Funcion que muestra o no el item
	// - <languageToShow> el lenguaje que se ha de mostrar
	//-----------------------------------
	public		bool	SetAndCheck(Language languageToShow)
	{
		// Cogemos todos los mesh renders
		bool show = languageToShow == language;
		// A renderer is enabled only for the matching language; all the others are disabled in the
		// same pass.
		foreach (Renderer mr in Get())
			// Indicamos si hemos de activarlo o no
			mr.enabled = show;
	
		// Devolvemos si es el seleccionado o no
		return show;
	}
}
