/*
 * One-shot countdown: after StartCounter turns it on, Update adds frame time, scaled by game speed
 * or not, and the second CheckState call fires the actions and shooters on the frame timeCurrent
 * reaches timeEnd, clamping any overshoot and switching off. timeCurrent is never reset here, so
 * calling StartCounter on a finished timer fires it again at once.
 */
using UnityEngine;

public class Timer : BasicObject
{
	public bool on;
	public float timeCurrent;
	public float timeEnd = 2.5f;
	public bool useGameSpeed = true;
	
	public ActionsGroup actions;
	public Shooter.Group shooters;
	
	bool hasArrived;
	
	
	void Start ()
	{
		StartBase ();
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
		
		if (!CheckState ())
		{
			return;
		}
		
		if (useGameSpeed)
		{
			timeCurrent += GameController.GetDTWithGameSpeed ();
		}
		
		else
		{
			timeCurrent += GameController.GetDT ();
		}
		
		hasArrived = !CheckState ();
	}
	
	
	void Work ()
	{
		actions.Make ();
		
		shooters.Shoot ();
	}
	
	
	public bool CheckState ()
	{
		if (!on)
		{
			return false;
		}
		
		
		if (timeCurrent > timeEnd)
		{
			timeCurrent = timeEnd;
		}
		
		if (timeCurrent >= timeEnd)
		{
			Work ();
			on = false;
			
			return false;
		}
		
		return true;
	}
	
	
	public void StartCounter ()
	{
		if (timeCurrent >= timeEnd)
		{
			Work ();
			
			hasArrived = true;
			
			on = false;
		}
		
		else
		{
			hasArrived = false;
			
			on = true;
		}
	}
	
	
	public void StopCounter ()
	{
		on = false;
	}
	
	
	public bool HasArrived ()
	{
		return hasArrived;
	}
}
