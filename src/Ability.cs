using UnityEngine;

/// <summary>
/// Special ability. This class activates actions to player with inputs.
/// </summary>

public class Ability : BasicObject
{
	/// <summary>
	/// Runs its actions and shooters when one of its inputs matches while checking is on.
	/// </summary>
	public Id id;											// ID of ability.
	public Inputs keyCodesDown;								// Key to make actions / work.
	public Inputs keyCodesPress;							// Key to make actions / work.
	public Inputs keyCodesUp;								// Key to make actions / work.
	public bool checking;									// Is checking / working now?
	public bool continueWorkingAfterWork;					// Continue working after the first work operation.
	public ActionsGroup actions;							// Action of the ability.
	public Shooter.Group shooters;							// References to the shooters to shot.
		
	/// <summary>
	/// Ability's ID. (Restricted at class Ability)
	/// </summary>
	public enum Id
	{
		/// <summary>
		/// Unity stores enum fields by number, so add new ids at the end or existing abilities will
		/// point at different ids.
		/// </summary>
		None,
		Cave01,
		Cave02,
		Cave03,
		Cave04,
		Cave05,
		Stakes01,
		Stakes02,
		Stakes03,
		Stakes04,
		Stakes05,
		Auditorium01,
		Auditorium02,
		Auditorium03,
		Auditorium04,
		Auditorium05,
		UnderworldDropLaboratoryFlashback,
		Underworld02,
		Underworld03,
		Underworld04,
		Underworld05,
		Abyss01,
		Abyss02,
		Abyss03,
		Abyss04,
		Abyss05,
	}
	
	private void Start()
	{
		StartBase();
	}

	private void Update()
	{
		// Works only when the base update allows it, checking is on and an input matched this
		// frame.
		if(!UpdateBase()) return;
		
		if(!checking) return;
		
		if(!CheckWork()) return;
		
		Work();
	}
	
	/// <summary>
	/// Checks the work parameters if is valid for work.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if it can work, <c>false</c> otherwise.
	/// </returns>
	public bool CheckWork()
	{
		if(CheckKeyCodes())
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks the key codes.
	/// </summary>
	/// <returns>
	/// True if the keys of the inputs are valid to work.
	/// </returns>
	public bool CheckKeyCodes()
	{
		// Returns on the first input set that matches, testing down, press, then up.
		if(keyCodesDown.KeyDown()) return true;
		if(keyCodesPress.KeyPress()) return true;
		if(keyCodesUp.KeyUp()) return true;
		
		return false;
	}
		
	/// <summary>
	/// Update after find some condition of work.
	/// </summary>
	public void UpdateWork()
	{
		if(!CheckKeyCodes())
		{
			return;
		}
		
		Work();
	}
	
	/// <summary>
	/// Works this instance.
	/// </summary>
	public void Work()
	{
		// Actions run before shooters.
		actions.Make();
		shooters.Shoot();
		
		// By default continueWorkingAfterWork is false, so the ability fires once and then stops
		// until checking is turned on again.
		checking = continueWorkingAfterWork;
	}
}
