/*
 * Runs a carried physics object, switching its rigidbody between kinematic rest and a custom
 * downward force. The take and hold callbacks call Hold, which clears drag, starts the holding
 * sound and marks the object as held for the next Update. The leave callback calls NoHold, which
 * restores drag and restarts gravity. Otherwise Update applies gravity until the object has barely
 * moved or turned over a short window, and then StopGravity freezes it as kinematic. A collision
 * from a held movable wakes the object again through ResetGravity.
 */
using UnityEngine;

public class InteractiveMovable : Interactive 
{
	[System.Serializable] public class MovableRestriction
	{
		public enum Type 
		{
			Always,
			Never,
			WhenWeightIsLower,
			WhenWeightIsHigher,
		}
		public Type type;
		public float weightRestriction;
		
		/// <summary>
		/// Passes unless the rule rejects the weight, and both bounds are strict. With
		/// weightRestriction 5, WhenWeightIsLower passes for 3 but fails for 5, WhenWeightIsHigher
		/// passes for 6 but fails for 5, Always passes and Never fails.
		/// </summary>
		public bool Check(float weight)
		{
			if (type == Type.Never) {
				return false;
			} else if (type == Type.WhenWeightIsLower && weight >= weightRestriction) {
				return false;
			} else if (type == Type.WhenWeightIsHigher && weight <= weightRestriction) {
				return false;
			}
			return true;
		}
	}
	
	public MovableRestriction movableRestrictionXAxis;
	public MovableRestriction movableRestrictionYAxis;
	public MovableRestriction movableRestrictionZAxis;
	/// <summary>
	/// Base weight that the axis restrictions compare against, after GetWeight optionally scales
	/// it.
	/// </summary>
	public float weight = 2.0F;
	public bool weightUseFactorFromScale = true;
	public bool useGravityWhenAlone = true;
	public bool gravityOn;
	public float gravity = -1000.0F;
	/// <summary>
	/// The settle check sums movement over at least this many seconds before it decides whether to
	/// freeze the object.
	/// </summary>
	public float gravityOnCheckDuration = 0.25F;
	public float gravityOnCheckDistanceMin = 0.25F;
	public float gravityOnCheckAngleMin = 10.0F;
	public Sound holdingSound;
	
	public bool initialized;
	/// <summary>
	/// Hold sets this and Update clears it, so one Hold call suspends the gravity logic for a
	/// single Update only.
	/// </summary>
	private bool beingHold;
	private Vector3 previousPosition;
	private Vector3 previousAngle;
	private float previousDrag;
	private float previousAngularDrag;
	private float gravityOnCheckTime;
	private float gravityOnCheckDistance;
	private float gravityOnCheckAngle;
	/// <summary>
	/// Per-axis force that Move applies; only axes whose restriction passes are ever written.
	/// </summary>
	private Vector3 physicsCurrentSpeed;
	private Sound holdingSoundCurrent;

	void Start () 
	{
		StartInteractiveBase();
		// The field is public, so an object that is already flagged skips this one-time rigidbody
		// setup.
		if (!initialized) {
			beingHold = false;
			holdingSoundCurrent = null;
			
			ResetCurrentSpeed();
			
			if (rigidbody != null) {
				// The body is made non-kinematic just long enough to clear its velocity, then left
				// kinematic and at rest.
				rigidbody.useGravity = false;
				rigidbody.isKinematic = false;
				rigidbody.velocity = V3.Reset();
				rigidbody.isKinematic = true;
			}
			
			initialized = true;
		}
	}
	
	void Update () 
	{
		if (!UpdateInteractiveBase()) {
			return;
		}
		
		// Without a rigidbody the object is never moved, so there is nothing to settle or push.
		if (rigidbody == null) {
			return;
		}
		// Engine gravity stays off every frame; the custom force below replaces it.
		rigidbody.useGravity = false;
		
		if (beingHold) {
			beingHold = false;
		} else {
			if (useGravityWhenAlone) {
				if (gravityOn) {
					// The elapsed time, distance and angle accumulate from the last ResetGravity,
					// comparing against the pose stored at the end of the previous Update.
					gravityOnCheckTime += GameController.GetDTWithGameSpeed();
					gravityOnCheckDistance += Vector3.Distance(transform.position, previousPosition);
					gravityOnCheckAngle += SSUtils.GetAngleDistance(transform.eulerAngles, previousAngle).magnitude;
					// With the defaults, if the object moved 0.1 and turned 4 after 0.3 seconds,
					// both sums are below 0.25 and 10, so it freezes; if not, the window restarts.
					if (gravityOnCheckTime > gravityOnCheckDuration) {
						if (gravityOnCheckDistance < gravityOnCheckDistanceMin 
							&& gravityOnCheckAngle < gravityOnCheckAngleMin) {
							StopGravity();
						} else {
							ResetGravity();
						}
					}
				} else {
					// When gravity is off and nothing is holding the object, it is kept kinematic.
					StopGravity();
				}
				
				if (gravityOn) {
					// The force is per frame and scaled by mass: gravity -1000, mass 1 and a time
					// step of 0.02 give a downward force of 20.
					rigidbody.AddForce(V3.SetYResetXZ(GameController.GetDTWithGameSpeed() * gravity * rigidbody.mass));
				}
			}
		}
		
		// Hold leaves gravityOn false and the body non-kinematic, which is the case where the
		// stored speed is pushed.
		if (!gravityOn && !rigidbody.isKinematic) {
			Move();
		}
		
		if (!rigidbody.isKinematic) {
			Rotate();
		}
		
		// This pose is the reference for the next Update's distance and angle sums.
		previousPosition = V3.Set(transform.position);
		previousAngle = V3.Set(transform.eulerAngles);
	}

	void OnCollisionEnter (Collision collisionInfo) 
	{
		if (GameController.IsPlaying()) {
			InteractiveMovable interactiveMovable = collisionInfo.gameObject.GetComponent<InteractiveMovable>();
			// Touching a movable that is currently held wakes this one. IsMoveable guarantees the
			// rigidbody that ResetGravity dereferences.
			if (interactiveMovable != null && interactiveMovable.beingHold && IsMoveable()) {
				ResetGravity();
			}
		}
	}
	
	private void ResetGravity()
	{
		// Clearing the sums starts a new settle window.
		gravityOnCheckDistance = 0.0F;
		gravityOnCheckAngle = 0.0F;
		gravityOnCheckTime = 0.0F;
		
		rigidbody.isKinematic = false;
		gravityOn = true;
	}
	
	private void StopGravity()
	{
		gravityOn = false;
		
		// Velocity is cleared only while the body is non-kinematic, before it is switched to
		// kinematic.
		if (!rigidbody.isKinematic) {
			rigidbody.velocity = V3.Reset();
		}
		rigidbody.isKinematic = true;
	}
	
	private void Hold()
	{
		if (rigidbody != null) {
			rigidbody.isKinematic = false;
			
			// For each axis whose restriction passes at the current weight, that velocity
			// component is reset through V3.
			if (CheckMovable(movableRestrictionXAxis)) {
				rigidbody.velocity = V3.ResetX(rigidbody.velocity);
			}
			if (CheckMovable(movableRestrictionYAxis)) {
				rigidbody.velocity = V3.ResetY(rigidbody.velocity);
			}
			if (CheckMovable(movableRestrictionZAxis)) {
				rigidbody.velocity = V3.ResetZ(rigidbody.velocity);
			}
			
			// A zero drag is never saved, so NoHold treats zero as nothing to restore.
			if (rigidbody.drag != 0.0F) {
				previousDrag = rigidbody.drag;
			}
			if (rigidbody.angularDrag != 0.0F) {
				previousAngularDrag = rigidbody.angularDrag;
			}
			rigidbody.drag = 0.0F;
			rigidbody.angularDrag = 0.0F;
		}
		
		CheckAndPlayHoldingSound();
		// Turning gravity off makes the next Update skip gravity and allows Move.
		gravityOn = false;
		beingHold = true;
	}
	
	private void NoHold()
	{
		// Only reached after IsMoveable, so the rigidbody is non-null here.
		if (previousDrag != 0.0F) 
		{
			rigidbody.drag = previousDrag;
		}
		if (previousAngularDrag != 0.0F) 
		{
			rigidbody.angularDrag = previousAngularDrag;
		}
		
		// Releasing the object restarts gravity and a fresh settle window, so the dropped object
		// falls.
		ResetGravity();
		CheckAndStopHoldingSound();
		
		beingHold = false;
	}
	
	private void CheckAndPlayHoldingSound()
	{
		// Hold can repeat while held, and this guard keeps a single sound instance running.
		if (holdingSoundCurrent == null && holdingSound != null) 
		{
			holdingSoundCurrent = AudioManager.PlaySound(holdingSound, transform, transform);
		}
	}
	
	private void CheckAndStopHoldingSound()
	{
		if (holdingSoundCurrent != null) 
		{
			holdingSoundCurrent.StopWithFade();
			holdingSoundCurrent = null;
		}
	}
	
	private bool CheckMovable(MovableRestriction movable)
	{
		return movable.Check(GetWeight());
	}
	
	public bool IsMoveable()
	{
		if (rigidbody == null) {
			return false;
		}
		
		return true;
	}
	
	public void TurnOnPhysics()
	{
		if (rigidbody != null) {
			rigidbody.isKinematic = false;
		}
	}
	
	public void TurnOffPhysics()
	{
		if (rigidbody != null) {
			rigidbody.isKinematic = true;
		}
	}
	
	
	public override bool WorkAtTake (PlayerController.Inventory inventory)
	{
		if (!base.WorkAtTake(inventory)) {
			return false;
		}
		
		if (IsMoveable()) {
			Hold();
		}
		
		return true;
	}

	public override bool WorkAtHold (PlayerController.Inventory inventory)
	{
		if (!base.WorkAtHold(inventory)) {
			return false;
		}
		
		if (IsMoveable()) {
			Hold();
		}
		
		return true;
	}

	public override bool WorkAtLeave (PlayerController.Inventory inventory)
	{
		if (!base.WorkAtLeave(inventory)) {
			return false;
		}
		
		ResetCurrentSpeed();
		if (IsMoveable()) {
			NoHold();
		}
		
		return true;
	}
	
	
	public void SetCurrentSpeed(Vector3 speed)
	{
		// Axes that fail keep their old value. For example, with only X passing, the speed (1,2,3)
		// applied over (0,0,0) gives (1,0,0).
		if (CheckMovable(movableRestrictionXAxis)) {
			physicsCurrentSpeed = V3.SetX(physicsCurrentSpeed, speed.x);
		}
		if (CheckMovable(movableRestrictionYAxis)) {
			physicsCurrentSpeed = V3.SetY(physicsCurrentSpeed, speed.y);
		}
		if (CheckMovable(movableRestrictionZAxis)) {
			physicsCurrentSpeed = V3.SetZ(physicsCurrentSpeed, speed.z);
		}
	}
	
	public void ResetCurrentSpeed()
	{
		// Axes whose restriction fails keep their previous speed, so this resets only the passing
		// axes.
		SetCurrentSpeed(V3.Reset());
	}
	
	public void Move()
	{
		if (rigidbody != null) {
			// Like gravity, the speed becomes a per-frame force scaled by the time step and mass.
			rigidbody.AddForce(physicsCurrentSpeed * GameController.GetDTWithGameSpeed() * rigidbody.mass);
		}
	}
	
	public void Rotate()
	{
		if (rigidbody != null) {
			// Any spin is cancelled each frame the body is non-kinematic.
			rigidbody.angularVelocity = V3.Reset();
		}
	}
	
	
	public float GetWeight() 
	{
		// With weight 2 and a scale average of 1.5 from SSUtils, the result is 3; without the
		// scale factor it stays 2.
		float factor = weight;
		if (weightUseFactorFromScale) {
			factor *= SSUtils.GetAverageValue(transform.lossyScale);
		}
		return factor;
	}
}
