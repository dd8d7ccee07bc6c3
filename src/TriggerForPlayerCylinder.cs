/*
 * Player trigger whose cylinder is given by its own transform: each Update while checking, it
 * tests the player's character controller and, if enabled, the player's interactor sphere against
 * that cylinder, and fires on the first hit. Both tests fail when no PlayerController exists.
 */
using UnityEngine;

public class TriggerForPlayerCylinder : TriggerForPlayer
{
	public bool checkPlayer = true;
	public bool checkPlayerInteractor;
	
	
	void Start ()
	{
		StartTriggerForPlayerBase ();
	}
	
	
	void Update ()
	{
		if (!UpdateTriggerForPlayerBase ())
		{
			return;
		}
		
		if (!checking)
		{
			return;
		}
		
		if (Check ())
		{
			CheckAndWork ();
		}
	}
	
	
	public override bool Check ()
	{
		if (checkPlayer)
		{
			PlayerController playerController = PlayerController.Get ();
			
			if (playerController != null && Cylinder.CheckCollisionWithCharacterController (transform, playerController.GetCharacterController ()))
			{
				return true;
			}
		}
		
		if (checkPlayerInteractor)
		{
			PlayerController playerController = PlayerController.Get ();
			
			if (playerController != null && Cylinder.CheckCollisionWithSphere (transform, playerController.structure.interactor))
			{
				return true;
			}
		}
		
		return false;
	}
}
