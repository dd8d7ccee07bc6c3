// Stand-in for outside code: the Oculus Rift camera rig of the Oculus Unity integration, with
// only what the game calls.
using UnityEngine;

/// <summary>
/// The Oculus Rift camera rig.
/// </summary>
public class OVRCameraController : MonoBehaviour
{
	/// <summary>
	/// Turns the rig back to face forward: no local rotation.
	/// </summary>
	public void Reset()
	{
		transform.localEulerAngles = Vector3.zero;
	}
}
