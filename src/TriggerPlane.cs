/*
 * Trigger that fires while the player's character controller meets an area set by this object's
 * transform. Each frame, while checking is on, Update runs Check and, when it passes,
 * CheckAndWork.
 */
using UnityEngine;

public enum TriggerPlaneCheck {
	
	Top,
	Bottom,
	Both,
}


public class TriggerPlane : Trigger {
	
	public bool checkPlayerInteractor;
	/// <summary>
	/// Picks the side that is passed to SSUtils.CheckAreaWithCharacterController.
	/// </summary>
	public TriggerPlaneCheck checkingSide;
	public bool checkPlayer = true;
	
	
	void Start () {
		
		StartTriggerBase();
	}
	
	
	void Update () {
		
		if (! UpdateTriggerBase()) {
			return;
		}
		
		
		if (! checking) {
			return;
		}
		
		
		bool collide = Check();
		
		if (collide) {
			CheckAndWork();
		}
	}
	
	
	bool CheckCollisionWithPlayer () {
		
		PlayerController playerController = PlayerController.Get();
		
		// With no player there is nothing to collide with.
		if (playerController == null) {
			return false;
		}
		
		// The two flags are true for Bottom and for Top respectively; with Both, both are false.
		return SSUtils.CheckAreaWithCharacterController(
			transform,
			playerController.controller,
			checkingSide == TriggerPlaneCheck.Bottom,
			checkingSide == TriggerPlaneCheck.Top
		);
	}
	
	
	bool CheckCollisionWithPlayerInteractor () {
		
		PlayerController playerController = PlayerController.Get();
		
		if (playerController == null) {
			return false;
		}
		
		return false;
	}
	
	
	public override bool Check () {
		
		if (checkPlayer) {
			
			if (CheckCollisionWithPlayer()) {
				return true;
			}
		}
		
		if (checkPlayerInteractor) {
			
			if (CheckCollisionWithPlayer()) {
				return true;
			}
		}
		
		return false;
	}
}
