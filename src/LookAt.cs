using UnityEngine;

/// <summary>
/// Turns this object towards the player or a given transform, with a separate speed mode on each
/// axis.
/// </summary>
public class LookAt : BasicObject
{
	// Enums
	public	enum	Target
	{
		Player,
		Specific,
	}

	// Clases de configuracion
	[System.Serializable]
	public	class	Movement
	{
		// Enums
		public	enum	Type
		{
			None,
			Instant,
			WithSpeed,
		}

		// Variables de configuracion
		public	Type				type;
		public	bool				speedUseGameSpeed;
		public	float				speed = 5.0f;



		// Flujo principal
		//--------------------
		public	float	Get(float current, float next)
		{
			// Accedemos a los distintos tipos de movimiento
			switch(type)
			{
				// Hay movimiento instantaneo
				case	Type.Instant:
					// None keeps the current angle, so that axis does not follow the target.
					return next;
				
				// Hay movimiento a una velocidad
				case	Type.WithSpeed:
					// LerpAngle takes the shortest way round across 360 degrees; the step fraction
					// is speed times delta time and is not clamped here.
					return Mathf.LerpAngle(current, next, speed * GameController.GetDT(speedUseGameSpeed));
			}

			// Devolvemos el current
			return current;
		}
	}

	// Variables de configuracion
	public	Target					target;
	public	Transform				targetSpecific;
	public	Movement				x, y, z;



	// Flujo principal
	//-----------------------------------
	// Funcion de comienzo
	void	Start()
	{
		// Iniciamos la clase base
		StartBase();
	}



	//-------------------------------------------------
	// Funcion de updating
	//-----------------------------------
	void	Update()
	{
		// Nada mas comenzar si nos encontramos en pausa
		if(UpdateBase() == false)
		   return;

		// Creamos una variable auxiliar
		Transform auxTransform = null;

		// Establecemos el objetivo a mirar
		if(target == Target.Specific)
		   auxTransform = targetSpecific;
		else if(target == Target.Player)
			auxTransform = PlayerController.Get().transform;

		// Actuamos con el objetivo a mirar
		if(auxTransform != null)
		{
			// Preparamos una constante y establecemos su lookAt
			Vector3 cte = V3.Set(transform.eulerAngles);
			// LookAt sets the full rotation at once; the previous angles saved just above let each
			// axis blend or revert on its own.
			transform.LookAt(auxTransform);

			// Guardamos el LookAt para despues establecerla dependiendo si existe o no la velocidad
	        transform.eulerAngles = V3.SetXYZ(x.Get(cte.x, transform.eulerAngles.x),
	                                          y.Get(cte.y, transform.eulerAngles.y),
	                                          z.Get(cte.z, transform.eulerAngles.z));
		}
	}
}
