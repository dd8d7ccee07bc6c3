using UnityEngine;

public class TriggerSphere : Trigger {
	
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
		
		
		if (Check()) {
			CheckAndWork();
		}
	}
	
	
	/// <summary>
	/// The first test that hits returns true; without a PlayerController nothing collides.
	/// </summary>
	public override bool Check () {
		
		if (checkPlayer) {
			PlayerController playerController = PlayerController.Get();
			
			if (playerController != null &&
				CheckCollisionWithCharacterController(
					playerController.transform,
					playerController.GetCharacterController()
				)) {
				
				return true;
			}
		}
		
		
		if (checkPlayerInteractor) {
			PlayerController playerController = PlayerController.Get();
			
			if (playerController != null &&
				CheckCollisionWithSphere(
					playerController.structure.interactor
				)) {
				
				return true;
			}
		}
		
		
		return false;
	}
	
	
	public bool CheckCollisionWithCharacterController (
		Transform chracterTransform,
		CharacterController chracterController
	) {
		
		return false;
	}
	
	
	bool CheckCollisionWithSphere (Transform sphereTransform) {
		
		if (sphereTransform == null) {
			return false;
		}
		
		
		// Hit when the distance is within this sphere's largest half-scale plus the other
		// transform's. Example: half-scales 1 and 0.5 give a hit radius of 1.5.
		return SSUtils.CheckDistance3D(
			transform.position,
			sphereTransform.position,
			GetBiggestScale2D() + SSUtils.GetBiggestScale2DHalf(sphereTransform.lossyScale)
		);
	}
	
	float GetBiggestScale2D () {
		return SSUtils.GetBiggestScale2DHalf(transform.lossyScale);
	}
}
