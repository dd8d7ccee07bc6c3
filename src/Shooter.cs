/*
 * Fires a chain of actions and further shooters, either on a repeating timer whose interval is
 * drawn from timeToShoot or when Shoot is called from outside. Shoot first redirects to
 * selfReference if one is set, then requires every trigger condition to pass, and may defer by one
 * frame when shootOnNextFrame is set. StartType decides where the first wait begins: at zero,
 * already at its end so the first timed Update shoots, or at a random point.
 */
using UnityEngine;

public class Shooter : BasicObject
{
	public TriggerCondition[] triggersCondition;
	public ActionsGroup actions;
	public Group shooters;
	public bool shootOnNextFrame;
	public bool useTimeToShoot = true;
	public RangeFloat timeToShoot;
	public StartType startType;
	public bool hasStarted;
	
	public bool shootOnNextFrameCurrent;
	public float timeCurrent;
	public float timeEnd;
	
	public Shooter selfReference;
	
	public bool test = false;
	
	
	public enum StartType
	{
		FromZero,
		Dropping,
		Random
	}
	
	
	void Start ()
	{
		StartBase ();
		
		if (!hasStarted)
		{
			Initialize ();
		}
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
		
		if (!hasStarted)
		{
			Initialize ();
		}
		
		if (shootOnNextFrameCurrent)
		{
			Shoot ();
			
			shootOnNextFrameCurrent = false;
		}
		
		if (useTimeToShoot)
		{
			timeCurrent += GameController.GetDTWithGameSpeed ();
			
			if (timeCurrent >= timeEnd)
			{
				Shoot ();
				
				ResetTimer ();
				SetNewTimer ();
			}
		}
		
		
		if (test)
		{
			Shoot ();
			
			test = false;
		}
	}
	
	
	void Initialize ()
	{
		SetNewTimer ();
		
		switch (startType)
		{
			case StartType.FromZero:
				ResetTimer ();
				break;
			case StartType.Dropping:
				SetTimerFromEnd ();
				break;
			case StartType.Random:
				SetTimerRandomValue ();
				break;
		}
		
		hasStarted = true;
	}
	
	
	void ResetTimer ()
	{
		timeCurrent = 0.0f;
	}
	
	
	void SetTimerRandomValue ()
	{
		timeCurrent = Random.Range (0.0f, timeEnd);
	}
	
	
	void SetTimerFromEnd ()
	{
		timeCurrent = timeEnd;
	}
	
	
	void SetNewTimer ()
	{
		timeEnd = timeToShoot.GetRandomVal ();
	}
	
	
	public void Shoot ()
	{
		if (selfReference != null)
		{
			selfReference.Shoot ();
			return;
		}
		
		for (int i = 0; i < triggersCondition.Length; i ++)
		{
			if (!triggersCondition[i].Check ())
			{
				return;
			}
		}
		
		// Deferral: the first call only sets shootOnNextFrameCurrent; Update calls Shoot again
		// next frame, and because the flag is still true then, that call falls through and fires
		// before Update clears the flag.
		if (shootOnNextFrame && !shootOnNextFrameCurrent)
		{
			shootOnNextFrameCurrent = true;
			return;
		}
		
		actions.Make ();
		
		shooters.Shoot ();
	}
	
	
	[System.Serializable]
	public class Group
	{
		public Shooter[] shooters;
		public string name = "No name";
		
		public void Shoot ()
		{
			foreach (Shooter shooters_in_group in shooters)
			{
				if (shooters_in_group == null)
				{
					continue;
				}
				
				shooters_in_group.Shoot ();
			}
		}
	}
}
