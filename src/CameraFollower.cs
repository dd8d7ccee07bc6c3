using UnityEngine;

/// <summary>
/// Keeps this object's rotation aligned with the main camera every frame.
/// </summary>
public class CameraFollower : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.FollowCamera();
	}
	
	// Update is called once per frame
	void Update () {
		this.FollowCamera();
	}
	
	private void FollowCamera() {
		Cameras cameras = Cameras.Get();
		if (cameras == null) {
			return;
		}
		
		// ---
		
		Transform parent = transform.parent;
		// Temporarily reparents under the camera so zeroing local angles matches the camera
		// rotation, then restores the original parent.
		transform.parent = ((Cameras)cameras).transform;
		transform.localEulerAngles = V3.Reset();
		transform.parent = parent;
	}
}
