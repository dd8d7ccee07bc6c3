/*
 * Trigger that fires when the player's character controller, or when enabled the sphere of the
 * player's interactor, overlaps a cylinder placed by this object's transform. While checking is
 * on, Update calls CheckAndWork on each frame the overlap holds.
 */
using UnityEngine;

public class TriggerCylinder : Trigger {
	
	public bool checkPlayer = true;
	public bool checkPlayerInteractor;
	
	
	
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
	
	
	public override bool Check () {
		
		if (checkPlayer) {
			PlayerController playerController = PlayerController.Get();
			
			if (playerController != null &&
				Cylinder.CheckCollisionWithCharacterController(transform, playerController.GetCharacterController())) {
				
				return true;
			}
		}
		
		
		if (checkPlayerInteractor) {
			PlayerController playerController = PlayerController.Get();
			
			if (playerController != null &&
				Cylinder.CheckCollisionWithSphere(transform, playerController.structure.interactor)) {
				
				return true;
			}
		}
		
		
		return false;
	}
}
