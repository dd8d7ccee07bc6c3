/*
 * Base for player triggers: CheckAndWork, which acts only while the game is playing, sets checking
 * from continueCheckingWhenApply and calls actions.Check. It does not test Check itself;
 * subclasses do that before calling it.
 */
using UnityEngine;

public class TriggerForPlayer : BasicObject
{
	public bool continueCheckingWhenApply;
	
	public ActionsOverPlayer actions;
	
	public bool checking = true;
	
	
	protected void StartTriggerForPlayerBase ()
	{
		StartBase ();
	}
	
	
	protected bool UpdateTriggerForPlayerBase ()
	{
		if (!UpdateBase ())
		{
			return false;
		}
		
		return true;
	}
	
	
	protected void CheckAndWork ()
	{
		if (!GameController.IsPlaying ())
		{
			return;
		}
		
		checking = continueCheckingWhenApply;
		
		actions.Check ();
	}
	
	
	public virtual bool Check ()
	{
		return false;
	}
}
