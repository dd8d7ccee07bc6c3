using UnityEngine;

/// <summary>
/// Ramps the intensity of the lights towards onIntensity or offIntensity at a set speed, then goes
/// idle.
/// </summary>
public class LightImpulse : BasicObject
{
	// Enums
	public	enum	State
	{
		Idle,
		On,
		Off,
	}

	// Variables de configuracion
	public	Light[]					lights;
	public	State					state;
	/// <summary>
	/// Speeds are in intensity units per second; for example, a speed of 5 goes from 0 to 1 in 0.2
	/// seconds.
	/// </summary>
	public	float					offIntensity;
	public	bool					useGameSpeed;

	// Variables de Valores Actuales
	public	float					intensityCurrent = 1.0f;

	// Variables de Valores Ideales
	public	float					onIntensity = 1.0f;
	public	float					turningOnSpeed = 5.0f;
	public	float					turningOffSpeed = 5.0f;

	// Variables auxiliares
	public	float                   turningOnSpeedCurrent = 5.0f;
	public	float					turningOffSpeedCurrent = 5.0f;



	// Flujo principal
	//-----------------------------------
	void	Start()
	{
		// Iniciamos la clase base
		StartBase();
	}



	//-------------------------------------------------
	// Funcion que actualiza el objeto
	//-----------------------------------
	void	Update()
	{
		// Nada mas comenzar si nos encontramos en pausa
		if(UpdateBase() == false)
		   return;

		// No realizamos acciones si no debemos
		if(state == State.Idle)
		   return;

		// Hemos de aumentar la luz
		if(state == State.On)
		{
			// Aumentamos la intensidad
			intensityCurrent += turningOnSpeedCurrent * GameController.GetDT(useGameSpeed);

			// Chequeamos que no nos hayamos pasado
			if(intensityCurrent >= onIntensity)
			{
				// Limitamos a la maxima intensidad
				if(intensityCurrent > onIntensity)
				   intensityCurrent = onIntensity;

				// Ya no tenemos que aumentar la luz
				state = State.Idle;
			}
		}
		else if(state == State.Off)
		{
			// Reducimos la intensidad
			intensityCurrent -= turningOffSpeedCurrent * GameController.GetDT(useGameSpeed);

			// Chequeamos que no nos hayamos pasado
			if(intensityCurrent <= offIntensity)
			{
				// Limitamos a la minima intensidad
				if(intensityCurrent < offIntensity)
				   intensityCurrent = offIntensity;
				
				// Ya no tenemos que quitar la luz
				state = State.Idle;
			}
		}

		// Aplicamos
		SetLightIntensity();
	}
	
	
	
	//-------------------------------------------------
	// Funcion que prepara la intensidad de las luces
	//-----------------------------------
	public void	SetLightIntensity()
	{
		// Establecemos la nueva intensidad
		for(int i = 0; i < lights.Length; i++)
			lights[i].intensity = intensityCurrent;
	}
	
	
	
	//-------------------------------------------------
	// Funcion que enciende la luz
	//-----------------------------------
	public	void	TurnOn(float speed)
	{
		// Establecemos la velocidad
		turningOnSpeedCurrent = speed;

		// Establecemos el estado
		state = State.On;
	}
	


	//-------------------------------------------------
	// Funcion que enciende la luz
	//-----------------------------------
	public	void	TurnOn()
	{
		// Uses the configured default speed; the chosen speed stays in effect until TurnOn is
		// called again.
		TurnOn(turningOnSpeed);
	}
	


	//-------------------------------------------------
	// Funcion que enciende la luz instantaneamente
	//-----------------------------------
	public	void	TurnOnNow()
	{
		// Ponemos la intensidad maxima
		intensityCurrent = onIntensity;

		// Establecemos la intensidad
		SetLightIntensity();

		// Nos aseguramos de que no se apague
		state = State.Idle;
	}



	//-------------------------------------------------
	// Funcion que apaga la luz
	//-----------------------------------
	public	void	TurnOff(float speed)
	{
		// Establecemos la velocidad
		turningOffSpeedCurrent = speed;

		// Establecemos el estado
		state = State.Off;
	}
	

	
	//-------------------------------------------------
	// Funcion que apaga la luz
	//-----------------------------------
	public	void	TurnOff()
	{
		// Uses the configured default speed for turning off.
		TurnOff(turningOffSpeed);
	}
	


	//-------------------------------------------------
	// Funcion que apaga la luz instantaneamente
	//-----------------------------------
	public	void	TurnOffNow()
	{
		// Quitamos toda la luz
		intensityCurrent = offIntensity;
		
		// Establecemos la intensidad
		SetLightIntensity();

		// Nos aseguramos de que no se encienda
		state = State.Idle;
	}
}
