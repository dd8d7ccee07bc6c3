using UnityEngine;

/// <summary>
/// Makes lights flicker by moving their intensity towards random targets taken from shiningRange.
/// </summary>
public class LightObject : BasicObject
{
    // Enums
    public enum ShiningType
    {
        None,
        On,
        Off,
    }


    // Variables de configuracion
    public Light[] lights;

    public ShiningType shining;
    public RangeFloat shiningRange;

    /// <summary>
    /// The target intensity; a new random one is picked each time the current value reaches it.
    /// </summary>
    public float shiningNext;
    public float shiningCurrent;

    public bool shiningUseGameSpeed = true;
    public float shiningSpeed = 5.0f;



    // Flujo principal
    //-----------------------------------
    void Start()
    {
        // Iniciamos la clase base
        StartBase();
    }



    //-------------------------------------------------
    // Funcion que actualiza el objeto
    //-----------------------------------
    void Update()
    {
        // Nada mas comenzar si nos encontramos en pausa
        if (UpdateBase() == false)
            return;

		// Acciones para aplicar brillo
		if(shining != ShiningType.None)
		{
			// Obtenemos el DT
			float dt = shiningSpeed * GameController.GetDT(shiningUseGameSpeed);

			// Acceso dependiendo del tipo de brillo
			switch(shining)
			{
				// Brillamos
				case ShiningType.On:
					// Aumentamos o reducimos el valor de brillo
					if(shiningCurrent < shiningNext)
					{
						// Aumentamos para llegar a la intensidad 
						shiningCurrent += dt;
						// Clamped to the target so the equality check below can pass and a new
						// target gets picked.
						if(shiningCurrent > shiningNext)
							shiningCurrent = shiningNext;
					}
					else if(shiningCurrent > shiningNext)
					{
						// Reducimos el brillo
						shiningCurrent -= dt;
						// Same clamp when coming down, so the target is reached exactly.
						if(shiningCurrent < shiningNext)
							shiningCurrent = shiningNext;
					}

					// Obtenemos un nuevo valor para seguir brillando
					if(shiningCurrent == shiningNext)
						shiningNext = shiningRange.GetRandomVal();
				break;

				// No brillamos
				case ShiningType.Off:
					// Reducimos el brillo
					if(shiningCurrent > 0)
					{
						// Reducimos el brillo
						shiningCurrent -= dt;
						// Turning off fades to zero and then holds; lights are still written every
						// frame while the type isn't None.
						if(shiningCurrent < 0.0f)
							shiningCurrent = 0.0f;
					}
				break;
			}

			// Establecemos el brillo en las luces
			for(int l=0; l<lights.Length; l++)
				lights[l].intensity = shiningCurrent;
		}
    }
}
