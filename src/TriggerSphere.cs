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
	
	
	/// <summary>
	/// As in Cylinder, the character's position is its feet and the controller goes up by height
	/// times its Y scale, its radius scaled by the larger horizontal scale. The capsule's axis runs
	/// one radius in from each end; it hits when that axis comes within both radii of the centre.
	/// </summary>
	public bool CheckCollisionWithCharacterController (
		Transform chracterTransform,
		CharacterController chracterController
	) {
		
		if (chracterController == null) {
			return false;
		}
		
		Vector3 characterPosition = chracterTransform.position;
		float radius = chracterController.radius * SSUtils.GetBiggestScale2D(chracterTransform.lossyScale);
		float height = chracterController.height * chracterTransform.lossyScale.y;
		float axisY = Mathf.Clamp(transform.position.y, characterPosition.y + radius, characterPosition.y + Mathf.Max(radius, height - radius));
		
		return SSUtils.CheckDistance3D(
			transform.position,
			V3.SetXYZ(characterPosition.x, axisY, characterPosition.z),
			GetBiggestScale2D() + radius
		);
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
