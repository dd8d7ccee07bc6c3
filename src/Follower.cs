/*
 * Each frame, copies the chosen position and rotation axes from the player or from a specific
 * transform onto this object.
 */
using UnityEngine;

public class Follower : BasicObject {
	
	void Start () {
		StartBase ();
	}
	
	void Update () {
		
		if(!UpdateBase ()){
			return;
		}
		
		Transform followerTarget;
		
		if(target == Target.Player){
			followerTarget = PlayerController.Get ().transform;
		}
		else if(target == Target.Specific){
			followerTarget = targetSpecific;
		}
		else{
			followerTarget = null;
		}
		
		// With Specific and no transform set, nothing is copied.
		if(followerTarget != null){
			if(takePositionX){
				transform.position = V3.SetX (transform.position, followerTarget.position.x);
			}
			if(takePositionY){
				transform.position = V3.SetY (transform.position, followerTarget.position.y);
			}
			if(takePositionZ){
				transform.position = V3.SetZ (transform.position, followerTarget.position.z);
			}
			
			// Rotation is copied per axis through Euler angles, which Unity reads back in the 0 to
			// 360 range.
			if(takeRotationX){
				transform.eulerAngles = V3.SetX (transform.eulerAngles, followerTarget.eulerAngles.x);
			}
			if(takeRotationY){
				transform.eulerAngles = V3.SetY (transform.eulerAngles, followerTarget.eulerAngles.y);
			}
			if(takeRotationZ){
				transform.eulerAngles = V3.SetZ (transform.eulerAngles, followerTarget.eulerAngles.z);
			}
		}
	}
	
	public enum Target{
		Player, Specific
	}
	
	public Target target;
	public Transform targetSpecific;
	/// <summary>
	/// By default the whole position is followed and rotation is left alone.
	/// </summary>
	public bool takePositionX=true, takePositionY=true, takePositionZ=true;
	public bool takeRotationX=false, takeRotationY=false, takeRotationZ=false;
}
