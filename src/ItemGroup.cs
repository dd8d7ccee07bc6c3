using UnityEngine;

/// <summary>
/// Inventory group driven by a state machine: it is picked up, optionally presented, then either
/// saved or shown with a content fade, and later hidden or opened.
/// </summary>
public class ItemGroup : ItemBase
{
	// Enumerados
	public	enum	Type																						// Tipo de objeto
	{
		None,
		Menu,
		Notes,
		Tools,
		Collectibles,
	}
	public	enum	State																						// Estado del objeto
	{
		Off,																									// Objeto Desactivado
		
		/// <summary>
		/// Pickup leads to presenting (if that clip exists), then to saving or to the content
		/// fade-in, depending on hideAfterPickup.
		/// </summary>
		Pickuping,																								// Objeto cogido
		Presenting,																								// Objeto presentado
		Saving,																									// Objeto guardado
		
		Showing,																								// Objeto saliendo de su pose
		ShowFadeOn,																								// Objeto mostrando fade on
		ShowIdle,																								// Objeto en su pose
		ShowFadeOff,																							// Objeto mostrando fade off
		/// <summary>
		/// Same fade-out as ShowFadeOff, but it ends in Opening instead of Hiding.
		/// </summary>
		OpenFadeOff,
		Opening,
		Hiding,																									// Objeto yendose a la esquina
		Hide,																									// Objeto ya en su esquina
	}

	// Variables de configuracion
	public	Type					groupType = Type.Menu;
	/// <summary>
	/// When true, new items go at the end; when false, they go at the front.
	/// </summary>
	public	bool					fifo;
	public	int						firstItemIndex;
	public	Item[]					items;																	// La lista de items del grupo
	
	// Variables de animaciones
	public	AnimationClip			animationOpening;
	
	// Variables de sonidos
	public	Sound					soundOpening;
	
	// Variables visuales
	public	Renderer[]				contentRenderers;
	public	LanguageRenderer		languageRenderers = null;

	// Variables auxiliares
	public	State					state;
	/// <summary>
	/// Fade timer: it counts up from zero during fade-on and down to zero during fade-off, and
	/// opacity is this time divided by the duration.
	/// </summary>
	private	float					showFadeCurrentTime;
	private	float					showFadeCurrentDuration;


	
	// Flujo principal
	//-------------------------------------------------
	// Funcion de comienzo
	//-----------------------------------
	void	Start()
	{
		// Llamamos a la funcion de comienzo de la clase base
		StartItemBase();
	}



	//-------------------------------------------------
	// Funcion que actualiza el objeto
	//-----------------------------------
	void	Update()
	{
		// Nada mas comenzar si nos encontramos en pausa
		if(UpdateBase() == false)
		   return;

		// Acciones a realizar en el actual estado
		switch(state)
		{
			// Objeto apagado
			case	State.Off:
				break;

			// Se esta cogiendo
			case	State.Pickuping:
				// When there is no animator, AnimationEnds reports true, so every animated state
				// moves on in the same frame.
				if(AnimationEnds())
				{
					if(animationPresenting != null)
						SetState(State.Presenting);
					else
					{
						// If there is no presenting clip, the group goes straight to saving or to
						// the fade-in.
						if(hideAfterPickup)
					   		Save();
						else
							SetState(State.ShowFadeOn);
					}
				}
				break;

			// Se esta presentando
			case	State.Presenting:
				if(AnimationEnds())
				{
					if(hideAfterPickup)
						Save();
					else
						SetState(State.ShowFadeOn);
				}
				break;

			// Se esta guardando
			case	State.Saving:
				if(AnimationEnds())
				   SetState(State.Hide);
				break;

			// Se esta abriendo
			case	State.Opening:
				if(AnimationEnds())
					SetState(State.Hide);
				break;

			// Se esta mostrando
			case	State.Showing:
				if(AnimationEnds())
					SetState(State.ShowFadeOn);
				break;

			// Se esta haciendo el fade on del contenido
			case	State.ShowFadeOn:
				// Aumentamos el contador
				showFadeCurrentTime += GameController.GetDTWithGameSpeed();
				// Clamped so the opacity calculation never goes above 1.
				if(showFadeCurrentTime > showFadeCurrentDuration)
				   showFadeCurrentTime = showFadeCurrentDuration;

				// Actualizamos el contenido
				UpdateContentFade();

				// Pasamos al estado de idle
				if(showFadeCurrentTime >= showFadeCurrentDuration)
				   SetState(State.ShowIdle);
				break;

			// Se esta mostrando en idle
			case	State.ShowIdle:
				break;

			// Se esta haciendo el fade off del contenido
			case	State.ShowFadeOff:
			// Both fade-out states share the countdown and differ only in which state comes next.
			case	State.OpenFadeOff:
				// Reducimos el contador
				showFadeCurrentTime -= GameController.GetDTWithGameSpeed();
				// Clamped at zero so the fade ends at fully transparent.
				if(showFadeCurrentTime < 0.0f)
				   showFadeCurrentTime = 0.0f;

				// Actualizamos el contenido
				UpdateContentFade();

				// Pasamos al estado de ocultamiento
				if(showFadeCurrentTime <= 0.0f)
				{
					// The state field is still the old value here, since SetState only stores the
					// new one at its end.
					if(state == State.ShowFadeOff)
						SetState(State.Hiding);
					else if(state == State.OpenFadeOff)
						SetState(State.Opening);
				}
				break;

			// Se esta ocultando
			case	State.Hiding:
				if(AnimationEnds())
					SetState(State.Hide);
				break;

			// Se ha ocultado
			case	State.Hide:
				break;
		}
	}

	

	//-------------------------------------------------
	// Funcion que establece el estado
	// - newState es el nuevo estado
	//-----------------------------------
	void	SetState(State newState)
	{
		// Realizamos la accion del estado escogido
		switch(newState)
		{
			// Objeto desactivado
			case	State.Off:
				// Ocultamos el visual
				HideVisual();

				// Ocultamos el contenido				
				HideContent();

				// Nos desactivamos a nosotros mismos
				OwnDeactivate();
				break;
				
				
			// Se esta cogiendo
			case	State.Pickuping:
				// Nos activamos a nosotros mismos
				OwnActivate();

				// Marcamos que nos estamos cogiendo
				pickuping = true;
				
				// Mostramos el visual
				ShowVisual();
				
				// Nos aseguramos de no mostrar el contenido
				HideContent();
				
				// Iniciamos la animacion de cogido
				PlayAnimation(animationPickuping);

				// Iniciamos el sonido
				AudioManager.PlaySound(soundPickup, transform, transform);
				break;


			// Se esta presentando
			case	State.Presenting:
				// Mostramos el visual
				ShowVisual();
				
				// Nos aseguramos de no mostrar el contenido
				HideContent();

				// Iniciamos la animacion de presentacion
				PlayAnimation(animationPresenting);
				break;


			// Se esta guardando
			case	State.Saving:
				// Ocultamos el contenido
				HideContent();

				// Iniciamos la animacion de guardado, o si no existe de ocultamiento
				if(animationSaving == null)
					PlayAnimation(animationHiding);
				else
					PlayAnimation(animationSaving);

				// Iniciamos el sonido
				AudioManager.PlaySound(soundSave);
				break;


			// Se esta abriendo
			case	State.Opening:
				// Mostramos el visual
				ShowVisual();
				
				// Nos aseguramos de no mostrar el contenido
				HideContent();

				// Iniciamos la animacion de apertura
				PlayAnimation(animationOpening);

				// Iniciamos el sonido
				AudioManager.PlaySound(soundOpening, transform);
				break;


			// Se esta mostrando
			case	State.Showing:
				// Mostramos el visual
				OwnActivate();
				// Activated before showing, because the group may have been switched off by Hide
				// or Off.
				ShowVisual();

				// Nos aseguramos de no mostrar el contenido
				HideContent();

				// Iniciamos la animacion de muestra
				PlayAnimation(animationShowing);
				break;


			// Se esta haciendo el fade on del contenido
			case	State.ShowFadeOn:
				// Mostramos el visual
				ShowVisual();

				// Mostramos el contenido
				ShowContent();

				// Preparamos el contador de fade on
				showFadeCurrentDuration = Settings.Get().items.contentFadeOnDuration;
				// The fade-on starts at zero time, so the content first appears fully transparent.
				showFadeCurrentTime = 0.0f;

				// Actualizamos el contenido
				UpdateContentFade();

				// Iniciamos la animacion de muestra
				PlayAnimation(animationShow);
				break;


			// Se esta mostrando en idle
			case	State.ShowIdle:
				// Mostramos el visual
				ShowVisual();

				// Mostramos el contenido
				ShowContent();
				break;


			// Se esta haciendo el fade off del contenido
			case	State.ShowFadeOff:
			case	State.OpenFadeOff:
				// Mostramos el visual
				ShowVisual();

				// Mostramos el contenido
				ShowContent();

				// Preparamos el contador de fade off
				showFadeCurrentDuration = Settings.Get().items.contentFadeOffDuration;
				// The fade-off starts at full duration, meaning opacity 1. If the duration is
				// zero, the next update finishes the fade right away.
				showFadeCurrentTime = showFadeCurrentDuration;

				// Actualizamos el contenido
				UpdateContentFade();
				break;


			// Se esta ocultando
			case	State.Hiding:
				// Mostramos el visual
				ShowVisual();

				// Ocultamos el contenido
				HideContent();

				// Iniciamos la animacion de ocultado
				PlayAnimation(animationHiding);

				// Ya no estamos cogiendonos
				if(pickuping == true)
				   pickuping = false;
				break;


			// Se ha ocultado
			case	State.Hide:
				// Ocultamos el visual
				HideVisual();

				// Ocultamos el contenido
				HideContent();

				// Iniciamos la animacion de no mostrar
				PlayAnimation(animationHide);

				// Nos desactivamos a nosotros mismos
				OwnDeactivate();

				// Ya no estamos cogiendonos
				if(pickuping == true)
				   pickuping = false;
				// The new state is stored only after its entry actions have run, so those actions
				// still see the previous state.
				break;
		}
		
		// Guardamos el nuevo estado
		state = newState;
	}


	
	//-------------------------------------------------
	// Funcion que actualiza el fade del contenido
	//-----------------------------------
	void	UpdateContentFade()
	{
		// Variable que almacenara la opacidad m√°s optima
		float opacity;

		// Obtenemos la opacidad debida
		if(showFadeCurrentTime <= 0.0f)
		   opacity = 0.0f;
		else if(showFadeCurrentTime >= showFadeCurrentDuration)
		   opacity = 1.0f;
		else
		   opacity = showFadeCurrentTime / showFadeCurrentDuration;

		// Aplicamos la opacidad a los renderers
		Renderers.SetRenderersOpacy(contentRenderers, opacity);

		// Aplicamos la opacidad si hay languageRenderers
		if(languageRenderers != null)
			Renderers.SetRenderersOpacy(languageRenderers.Set(), opacity);
	}



	//-------------------------------------------------
	// Funcion que muestra el contenido
	//-----------------------------------
	void	ShowContent()
	{
		// Mostramos los content renderers
		ShowRenders(contentRenderers);

		// Actualizamos los languageRenderers
		if(languageRenderers != null)
		{
			// The renderer object must be active before Set runs, or the language renderers would
			// stay hidden.
			languageRenderers.OwnActivate();
			languageRenderers.Set();
		}
	}



	//-------------------------------------------------
	// Funcion que oculta el contenido
	//-----------------------------------
	void	HideContent()
	{
		// Ocultamos el content renderers
		HideRenders(contentRenderers, null);

		// Actualizamos y ocultamos el languageRenderers
		if(languageRenderers != null)
		{
			// Set runs before deactivation so the language choice is up to date the next time the
			// content is shown.
			languageRenderers.Set();
			languageRenderers.OwnDeactivate();
		}
	}



	//-------------------------------------------------
	// Funcion que abre el objeto
	//-----------------------------------
	public	void	Open()
	{
		// Opening first fades the content out and then plays the opening animation; it does not
		// need the group to be idle.
		SetState(State.OpenFadeOff);
	}



	//-------------------------------------------------
	// Funcion que mira si esta vacio
	//-----------------------------------
	public	bool	Empty()
	{
		// Indicamos vacio si no tenemos array
		if(items == null)
			return true;
		
		// Devolvemos si no hay items
		return items.Length <= 0;
	}
	
	
	
	//-------------------------------------------------
	// Funcion que anyade el item
	// - <newItem> es el nuevo item
	//-----------------------------------
	public	void	Add(Item newItem)
	{
		// Preparamos el array auxiliar
		Item[] itemsAux = new Item[items != null ? items.Length : 0];
		
		// Comprobamos que el item no exista
		int i = 0;
		// Adding an item that is already present does nothing, so no item is ever listed twice.
		while(i < itemsAux.Length)
		{
			// Indicamos que el item existe y salimos si lo encontramos
			if(items[i] == newItem)
				return;
				
			// Pasamos el item al array auxiliar
			itemsAux[i] = items[i];

			// Pasamos al siguiente elemento
			i++;
		}

		// Cramos el array principal
		items = new Item[itemsAux.Length + 1];

		// Anyadimos el item depende si es fifo o filo
		if(fifo == true)
		{
			// Pasamos los items a la par
			i = 0;
			// In fifo mode the old order is kept and the new item goes last; for example, [A,B]
			// plus C gives [A,B,C].
			while(i < itemsAux.Length)
			{
				// Copiamos el item
				items[i] = itemsAux[i];

				//Siguiente item
				i++;
			}
			
			// Anyadimos el nuevo item
			items[i] = newItem;
		}
		else
		{
			// Anyadimos el nuevo item
			items[0] = newItem;
			
			// Pasamos los items a la par
			i = 0;
			// Otherwise every item moves up one slot and the new item goes first; for example,
			// [A,B] plus C gives [C,A,B].
			while(i < itemsAux.Length)
			{
				// Copiamos el item
				items[i+1] = itemsAux[i];

				//Siguiente item
				i++;
			}
		}
	}



	//-------------------------------------------------
	// Funcion que quita un item del grupo
	// - <itemToRemove> es el item a eliminar
	//-----------------------------------
	public	void	Remove(Item itemToRemove)
	{
		// Avisamos y salimos si no iniciado correctamente
		if(items == null)
			return;

		// Indicamos que no pasara nada si el array esta vacio
		if(items.Length <= 0)
			return;

		// Creamos un array auxiliar
		Item[] itemsAux = new Item[items.Length];

		// Copiamos los items del principal al auxiliar, ignorando los item a borrar
		int i, j = 0;
		// Every entry equal to the given item has its game object destroyed, not just the first
		// one.
		for(i = 0; i < itemsAux.Length; i++)
		{
			// Ignoramos los items a borrar
			if(items[i] == itemToRemove)
				Destroy(items[i].gameObject);
			// Copiamos el item en el array auxiliar
			else
			{
				// j counts the kept items, and that count becomes the length of the new array.
				itemsAux[j] = items[i];
				j++;
			}
		}

		// Creamos el array principal con un hueco menos
		items = new Item[j];
		
		// Pasamos los items nuevamente al principal
		for(i = 0; i < items.Length; i++)
			items[i] = itemsAux[i];
	}



	//-------------------------------------------------
	// Funcion que quita un item del grupo
	// - <itemTypeToRemove> es el tipo del item a eliminar
	//-----------------------------------
	public	void	Remove(Item.Type itemTypeToRemove)
	{
		// Avisamos y salimos si no iniciado correctamente
		if(items == null)
			return;
		
		// Indicamos que no pasara nada si el array esta vacio
		if(items.Length <= 0)
			return;
		
		// Creamos un array auxiliar
		Item[] itemsAux = new Item[items.Length];
		
		// Copiamos los items del principal al auxiliar, ignorando los item a borrar
		int i, j = 0;
		// Only a leading run of matching items is removed: while j equals i, nothing has been kept
		// yet. For example, types [T,T,U,T] leave [U,T].
		for(i = 0; i < itemsAux.Length; i++)
		{
			// Ignoramos los items del tipo indicado mientras no hayamos copiado ninguno
			if(j == i && items[i].itemType == itemTypeToRemove)
				Destroy(items[i].gameObject);
			// Copiamos el item en el array auxiliar
			else
			{
				itemsAux[j] = items[i];
				j++;
			}
		}
		
		// Creamos el array principal con un hueco menos
		items = new Item[j];
		
		// Pasamos los items nuevamente al principal
		for(i = 0; i < items.Length; i++)
			items[i] = itemsAux[i];
	}



	//-------------------------------------------------
	// Funcion que guarda el item
	//-----------------------------------
	public	void	Save()
	{
		// Cambiamos el estado
		SetState(State.Saving);
	}
	
	

	//-------------------------------------------------
	// Funcion que coge el objeto
	// - <newParent> es el nuevo parent
	//-----------------------------------
	public override void	Pickup(Transform newParent)
	{
		// Llamamos a la funcion de item base
		base.Pickup(newParent);

		// Movemos el objeto
		transform.parent = newParent;
		
		// Cambiamos el estado
		SetState(State.Pickuping);
	}



	//-------------------------------------------------
	// Funcion que devuelve si el elemento se puede interactuar
	//-----------------------------------
	public override bool	IsAvailableToInteract()
	{
		// Nos aseguramos de llamar a la clase base primero
		if(base.IsAvailableToInteract() == false)
			return false;
		
		// Indicamos si se esta mostrando en idle
		return state == State.ShowIdle;
	}



	//-------------------------------------------------
	// Funcion que devuelve si el elemento se esta guardando
	//-----------------------------------
	public override bool IsSaving()
	{
		// Nos aseguramos de llamar a la clase base primero
		if(base.IsSaving() == false)
			return false;

		// Indicamos que si se esta guardando
		return state == State.Saving;
	}
	
	
	
	//-------------------------------------------------
	// Funcion que devuelve si el elemento se esta yendo de la presentacion
	//-----------------------------------
	public override bool IsHiding()
	{
		// Nos aseguramos de llamar a la clase base primero
		if(base.IsHiding() == false)
			return false;
		
		// Indicamos si se esta ocultando
		return state == State.Hiding;
	}
	
	
	
	//-------------------------------------------------
	// Funcion que devuelve si el elemento esta fuera de la presentacion
	//-----------------------------------
	public override bool IsHidden()
	{
		// Nos aseguramos de llamar a la clase base primero
		if(base.IsHidden() == false)
			return false;
		
		// Indicamos si ya se ha ocultado
		return state == State.Hide;
	}



	//-------------------------------------------------
	// Funcion que muestra el item
	//-----------------------------------
	public override void	Show()
	{
		// Llamamos a la funcion de item base
		base.Show();

		// Cambiamos el estado
		SetState(State.Showing);
	}



	//-------------------------------------------------
	// Funcion que oculta el item
	//-----------------------------------
	public override void	Hide()
	{
		// Llamamos a la funcion de item base
		base.Hide();

		// Cambiamos el estado
		SetState(State.ShowFadeOff);
	}



	//-------------------------------------------------
	// Funcion que oculta el item sin hacer animaciones
	//-----------------------------------
	public override void HideNow()
	{
		// Llamamos a la funcion de item base
		base.HideNow();
		
		// Cambiamos el estado
		SetState(State.Hide);
	}
}
