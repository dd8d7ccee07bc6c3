/*
 * Base for triggers: CheckAndWork runs the actions and shooters when the subclass's Check passes,
 * by default only while the game is playing, and then sets checking from
 * continueCheckingWhenApply.
 */
using UnityEngine;

public class Trigger : BasicObject
{
	public bool continueCheckingWhenApply;
	
	public ActionsGroup actions;
	public Shooter.Group shooters;
	
	public bool checking = true;
	
	public bool workOnlyIfGameIsPlaying = true;
	
	
	protected void StartTriggerBase ()
	{
		StartBase ();
	}
	
	
	protected bool UpdateTriggerBase ()
	{
		if (!UpdateBase ())
		{
			return false;
		}
		
		return true;
	}
	
	
	public void CheckAndWork ()
	{
		if (workOnlyIfGameIsPlaying && !GameController.IsPlaying ())
		{
			return;
		}
		
		if (!Check ())
		{
			return;
		}
		
		checking = continueCheckingWhenApply;
		
		actions.Make ();
		
		shooters.Shoot ();
	}
	
	
	public virtual bool Check ()
	{
		return false;
	}
}
