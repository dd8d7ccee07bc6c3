using UnityEngine;

/// <summary>
/// Shared base for pickable items: holds the renderers, animation clips, sounds and configured
/// actions, and leaves the state machine to subclasses.
/// </summary>
public class ItemBase : BasicObject
{
	// Variables que nos indicaran el estado en el que esta el item
	public Transform showingPresentation;

	// Variables de uso en el Visual
	public Renderer[] visualRenderers;
	public bool hideAfterPickup;

	// Variables del input
	public Inputs shortcuts;

	// Variables de las animaciones
	public Animation animator;
	public AnimationClip animationPickuping;
	public AnimationClip animationPresenting;
	public AnimationClip animationSaving;
	public AnimationClip animationShowing;
	public AnimationClip animationShow;
	public AnimationClip animationHiding;
	public AnimationClip animationHide;

	// Variables de los sonidos
	public Sound soundPickup;
	public Sound soundSave;
	
	// Accciones que se cumpliran al llamar los eventos designados
	public ActionsGroup actionsWhenPickup;
	public Shooter.Group shootersWhenPickup;
	public ActionsGroup actionsWhenShow;
	public Shooter.Group shootersWhenShow;
	public ActionsGroup actionsWhenHide;
	public Shooter.Group shootersWhenHide;

	// Variables auxiliares
	public bool pickuping;
	public InteractiveItem originalInteractive;

	// Variables para circuitos
	private Vector3 previousPosition;
	private Vector3 previousLocalEulerAngles;



	//-------------------------------------------------
	// Funcion de comienzo
	//-----------------------------------
	protected void StartItemBase()
	{
		// Llamamos a la funcion de comienzo base
		StartBase();
	}



	//-------------------------------------------------
	// Funcion de muestra (renderer)
	// - <renderers> son los renderers que redisaremos
	//-----------------------------------
	protected void ShowRenders(Renderer[] renders)
	{
		// Acceso a todos los renderer
		for(int r=0; r<renders.Length; r++)
		if(renders[r] != null)
		   renders[r].enabled = true;
	}



	//-------------------------------------------------
	// Funcion de ocultamiento (renderer)
	// - <renderers> son los renderers que redisaremos
	// - <checkCurrentRenderers> los renderers actualmente en uso
	//-----------------------------------
	protected void HideRenders(Renderer[] renders, Renderer[] checkCurrentRenderers)
	{
		// Acceso a todos los renderer
		for(int r=0; r<renders.Length; r++)
		if(renders[r] != null)
		{
			// Comprobamos si el renderer es uno que se esta usando
			bool ignoreRenderer = false;
			// A null list means no renderer is exempt, so every non-null renderer in the first
			// list gets hidden.
			if(checkCurrentRenderers != null)
			for(int cr=0; cr<checkCurrentRenderers.Length; cr++)
				if(renders[r] == checkCurrentRenderers[cr])
				{
					// One match is enough to keep this renderer visible, so the inner search stops
					// there.
					ignoreRenderer = true;
					break;
				}
			
			// Si no es un renderer en uso
			if(ignoreRenderer == false)
			   renders[r].enabled = false;
		}
	}



	//-------------------------------------------------
	// Funcion de muestra del visual
	//-----------------------------------
	protected void ShowVisual()
	{
		// Llamamos a la funcion de muestra de los renderer
		ShowRenders(visualRenderers);
	}



	//-------------------------------------------------
	// Funcion de ocultamiento del visual
	//-----------------------------------
	protected void HideVisual()
	{
		// Llamamos a la funcion de ocultamiento de los renderer
		HideRenders(visualRenderers, null);
	}



	//-------------------------------------------------
	// Funcion que reproduce una animacion
	// - <animation> es la animacion en concreto
	//-----------------------------------
	protected void PlayAnimation(AnimationClip animation)
	{
		// Salimos si no tenemos el animator
		if(animator == null)
		   return;
		
		// Salimos si no tenemos la animacion
		if(animation == null)
		   return;
		
		// Iniciamos la animacion de la animacion
		animator.clip = animation;
		// Playing a clip replaces whatever clip was running, so the finish checks afterwards only
		// look at the newest animation.
		animator.Play();
	}


	//-------------------------------------------------
	// Funcion que mira a ver si ya se ha acabado la animacion
	//-----------------------------------
	protected bool AnimationEnds()
	{
		// Indicamos que la animacion ha acabado si es que nos falta el componente de animacion
		if(animator == null)
		   return true;
		
		// Devolvemos si la animacion se ha acabado
		return !animator.isPlaying;
	}



	//-------------------------------------------------
	// Funcion que realiza la accion contenida en su interacctive original
	//-----------------------------------
	public void CheckAndMakeOriginalInteractiveAction()
	{
		// Actuamos el guardado
		originalInteractive.SaveOnInventory();
		
		// Destruimos su padre si hemos de eliminar al original
		if(originalInteractive.stayAliveAfterPickup == false)
		   originalInteractive.DestroyInteractiveItem();
		
		// Olvidamos el interactivo original
		originalInteractive = null;
	}



	//-------------------------------------------------
	// Funcion que comienza un circuito
	//-----------------------------------
	public void StartCircuit()
	{
		// Almacenamos la posicion y los angulos previos
		previousPosition = V3.Set(transform.position);
		// Each stored angle is brought into a range that starts at zero, so the interpolation
		// towards zero takes the short way round instead of spinning through extra turns.
		previousLocalEulerAngles = V3.SetXYZ(SSUtils.GetClosestAngleStartRestricted360(transform.localEulerAngles.x, 0.0f),
											 SSUtils.GetClosestAngleStartRestricted360(transform.localEulerAngles.y, 0.0f),
											 SSUtils.GetClosestAngleStartRestricted360(transform.localEulerAngles.z, 0.0f));
	}



	//-------------------------------------------------
	// Funcion que actualiza el circuito del elemento
	// - <time> de la animacion
	// - <duration> la duracion del circuito
	// - <transformStyle> el tipo de Lerp que usaremos para llegar a la posicion
	// - <nextPosition> sera la siguiente posicion
	//-----------------------------------
	public void UpdateCircuit(float time, float duration, InterpolationType transformStyle, Vector3 nextPosition)
	{
		// Obtenemos la posicion
		Vector3 position; Vector3 eulerAngles; float animationTime;
		// Once the time reaches the duration, the end values are used exactly, so any overshoot in
		// time can't push past the target position.
		if(time >= duration)
		{
			// Cogemos los valores del circuito al final de su ciclo
			position = nextPosition;
			// At the end of the circuit the local rotation is always reset to zero.
			eulerAngles = V3.Reset();
			animationTime = duration;
		}
		else
		{
			// Cogemos los valores intermedios
			position = V3.SetXYZ(Interpolation.GetValue(transformStyle, time, previousPosition.x, nextPosition.x, duration),
								 Interpolation.GetValue(transformStyle, time, previousPosition.y, nextPosition.y, duration),
								 Interpolation.GetValue(transformStyle, time, previousPosition.z, nextPosition.z, duration));
			eulerAngles = V3.SetXYZ(Interpolation.GetValue(transformStyle, time, previousLocalEulerAngles.x, 0.0f, duration),
									Interpolation.GetValue(transformStyle, time, previousLocalEulerAngles.y, 0.0f, duration),
									Interpolation.GetValue(transformStyle, time, previousLocalEulerAngles.z, 0.0f, duration));
			// The animation time is scaled to the clip length; for example, time 1 with duration 2
			// on a clip of 3 seconds gives 1.5. Without an animator or a clip the length is 0.
			animationTime = time * GetCurrentAnimationDuration() / duration;
		}
		
		// Aplicamos los cambios
		transform.position = V3.Set(position);
		// The position is applied in world space but the rotation in local space, so a rotated
		// parent still changes the final orientation.
		transform.localEulerAngles = V3.Set(eulerAngles);
		if(animator != null && animator.clip != null)
		   animator[animator.clip.name].time = animationTime;
	}



	//-------------------------------------------------
	// Funcion que devuelve la duracion de la animacion en curso
	//-----------------------------------
	public float GetCurrentAnimationDuration()
	{
		// Devolvemos 0 si no disponemos de animator
		if(animator == null)
		   return 0.0f;
		
		// Devolvemos 0 si no disponemos de ningun clip
		if(animator.clip == null)
		   return 0.0f;

		// Devolvemos la duracion del clip
		return animator.clip.length;
	}



	//-------------------------------------------------
	// Funcion que coge el objeto
	// - newParent es el nuevo parent
	//-----------------------------------
	public virtual void Pickup(Transform newParent)
	{
		// Realizamos las acciones configuradas
		actionsWhenPickup.Make();
		
		// Realizamos los disparos configurados
		shootersWhenPickup.Shoot();
	}



	//-------------------------------------------------
	// Funcion que devuelve si el elemento se puede interactuar
	//-----------------------------------
	public virtual bool IsAvailableToInteract()
	{
		// The base class always says yes, so subclass overrides can test this first and then add
		// their own condition.
		return true;
	}



	//-------------------------------------------------
	// Funcion que devuelve si el elemento se esta guardando
	//-----------------------------------
	public virtual bool IsSaving()
	{
		// Always true here so that overrides can chain onto it; a subclass narrows it down by its
		// own state.
		return true;
	}



	//-------------------------------------------------
	// Funcion que devuelve si el elemento se esta yendo de la presentacion
	//-----------------------------------
	public virtual bool IsHiding()
	{
		return true;
	}



	//-------------------------------------------------
	// Funcion que devuelve si el elemento esta fuera de la presentacion
	//-----------------------------------
	public virtual bool IsHidden()
	{
		return true;
	}



	//-------------------------------------------------
	// Funcion que muestra el item
	//-----------------------------------
	public virtual void Show()
	{
		// Realizamos las acciones configuradas
		actionsWhenShow.Make();

		// Realizamos los disparos configurados
		shootersWhenShow.Shoot();
	}



	//-------------------------------------------------
	// Funcion que oculta el item
	//-----------------------------------
	public virtual void Hide()
	{
		// Realizamos las acciones configuradas
		actionsWhenHide.Make();
		
		// Realizamos los disparos configurados
		shootersWhenHide.Shoot();
	}



	//-------------------------------------------------
	// Funcion que oculta el item sin hacer animaciones
	//-----------------------------------
	public virtual void HideNow()
	{
		// Ya ocultaremos en el dependiente
	}
}
