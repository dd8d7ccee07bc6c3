/*
 * Drives an enemy through a state machine that Update steps once per frame. WakeUp starts a
 * presentation, a scripted circuit or a random patrol, and Sleep or a finished attack leaves it
 * idle. Each active frame first scans the path grid around the enemy's cell along four diagonals.
 * A scanned cell holding the player sets targetCurrentLocaliced and targetCurrentPosition, which
 * the state branches then read to warn, run or attack. SetState does each state's entry work
 * (animation, timer, one-shot effects, sound), and one shared timer, stateTimeCurrent against
 * stateTimeEnd, serves whichever state is current.
 */
using UnityEngine;

public class AuditoriumEnemySearcher : Character {

	#region VARIABLES

	[Header ("Moving Speed")]
	public float normalSpeedMove = 3.0f;

	public float normalSpeedTurn = 2.0f;

	public float warningSpeedTurn = 6.0f;
	public bool warningOnlyOnce = true;

	/// <summary>
	/// Rate, per second of game time, at which MoveOwn moves speedCurrent toward the speed it is
	/// asked for.
	/// </summary>
	public float speedChangeAcceleration = 0.25f;
	/// <summary>
	/// Kept between frames and across states, so a switch from walking to running ramps up from the
	/// walking speed rather than from zero.
	/// </summary>
	public float speedCurrent;

	public float activeSpeedMove = 18.0f;

	public float activeSpeedTurn = 8.0f;

	[Header ("Paths")]
	public PathManager paths;
	public bool pathsDebug;

	/// <summary>
	/// When set, Patrol and InCircuit go straight to Attack once the player stands inside
	/// areaAttack, even if the grid scan has not seen them.
	/// </summary>
	public bool checkTargetIfOutOfPath = true;

	/// <summary>
	/// Reach of the grid scan in UpdatePaths; half of it, rounded by Mathf.RoundToInt, is the
	/// number of diagonal steps each quadrant walk takes.
	/// </summary>
	public int wakeUpRadiusCells = 6;

	/// <summary>
	/// Allowed distance, in cells, of a new patrol target from the current cell along each axis
	/// direction.
	/// </summary>
	public RangeInt patrolMoveSteps;
	public RangeFloat patrolWaitDuration;

	/// <summary>
	/// Percent chance that a new patrol step walks to its chosen cell instead of waiting in place.
	/// </summary>
	public int patrolChancesToMove = 50;

	/// <summary>
	/// These define being stuck: a walking step that covers less than this distance within any
	/// window of moveTravelDurationToChangePatrol seconds is abandoned.
	/// </summary>
	public float moveTravelDistanceMinToChangePatrol = 1.0f;
	public float moveTravelDurationToChangePatrol = 0.75f;

	/// <summary>
	/// Grid cell under the enemy, refreshed by paths.SetCollidingCell each active frame; it is -1
	/// before the first refresh, and StartNewPatrol clamps values outside the grid.
	/// </summary>
	private int pathsColumnCurrent = -1;
	private int pathsRowCurrent = -1;

	[Header ("Effects")]
	public Sound exploringSound;
	public float presentationTimeToDropSpecificEffect = 1.75f;
	public float presentationTimeToStartLookingAtTarget = 4.0f;
	public float presentationWaitAfterDuration = 2.5f;
	public Action presentationEffectAtStart;
	public Action presentationEffectAtSpecificDuration;
	public Action presentationEffectAtEnd;

	/// <summary>
	/// Seconds since Presenting began, counted with GetDT rather than the game-speed step the state
	/// timer uses; it decides when the enemy starts turning toward a found target.
	/// </summary>
	public float presentationTimer;

	public float warningTimeToDropSpecificEffect = 0.5f;
	public Action warningEffectAtStart;
	public Action warningEffectAtSpecificDuration;

	public float attackDurationToMakeResult = 0.5f;
	public Action attackEffectStart;
	public Action attackResult;

	[Header ("Areas")]
	public Transform areaWalkArrive;
	public Transform areaRunArrive;
	public Transform areaAttack;

	[Header ("Animations")]
	public AnimationClip animationFreeze;
	public AnimationClip animationPresentation;

	public AnimationClip animationIdle;
	public AnimationClip animationWalk;
	public AnimationClip animationWarning;
	public AnimationClip animationRun;
	public AnimationClip[] animationsAttack;

	public AnimationsWithShooters[] animationsUpgrades;

	[Header("Info")]
	public AuditoriumEnemyState state;

	public AuditoriumEnemyCircuit[] circuits;
	public AuditoriumEnemyCircuitStep circuitCurrentStep;

	private AuditoriumEnemyPatrolStep patrolCurrentStep;

	/// <summary>
	/// Public and serialized, so an instance already marked initialized keeps its stored state
	/// instead of being forced into Freeze.
	/// </summary>
	public bool initialized;

	/// <summary>
	/// Shared timer read by UpdateStateTimer; each state that needs timing restarts it through
	/// StartStateTimer on entry.
	/// </summary>
	private float stateTimeCurrent;
	private float stateTimeEnd;
	private int circuitCurrentIndex;

	private Sound exploringSoundCurrent;

	private bool presentationEffectAtSpecificDurationDone;

	/// <summary>
	/// Set on the first entry into Warning and cleared only by ResetVariables; together with
	/// warningOnlyOnce it sends later sightings straight to Run.
	/// </summary>
	private bool warningFirstGived;
	private bool warningEffectAtSpecificDurationDone;

	/// <summary>
	/// Set by the grid scan or CheckTargetOutOfRange and kept until a new patrol starts, the attack
	/// result fires or ResetVariables runs, so it survives frames in which the player is out of
	/// sight.
	/// </summary>
	private bool targetCurrentLocaliced;
	/// <summary>
	/// Last place the player was seen; Run heads there and falls back to patrol on reaching it.
	/// </summary>
	private Vector3 targetCurrentPosition;

	private Vector3 moveTravelPositionPrevious;
	private float moveTravelDistanceCurrent;
	private float moveTravelTimeCurrent;

	/// <summary>
	/// Limits the attack result to one firing per entry into Attack.
	/// </summary>
	private bool attackGived;

	public enum AuditoriumEnemyState
	{
		Freeze,
		Idle,
		Presenting,
		PresentingWait,
		InCircuit,
		Warning,
		Run,
		Patrol,
		Attack
	}

	#endregion

	#region base overrides

	void Start ()
	{
		StartCharacter ();

		// Only a fresh instance is forced into Freeze; ResetVariables then clears the detection
		// and warning flags in either case.
		if (!initialized) {
			SetState (AuditoriumEnemyState.Freeze);
			initialized = true;
		}
		ResetVariables ();
	}
	
	void Update ()
	{
		if (!UpdateCharacter ())
			return;

		if (!initialized) {
			SetState (AuditoriumEnemyState.Freeze);
			initialized = true;
		}

		// Frozen and idle enemies also skip the grid scan, so they never notice the player; only
		// WakeUp takes them out of these states.
		if (state == AuditoriumEnemyState.Freeze
			|| state == AuditoriumEnemyState.Idle) {
			CheckAndStopSoundEffects ();
			return;
		}
		// The scan runs before the switch so that every branch below sees this frame's sighting.
		UpdatePaths ();
		UpdateAnimationSounds ();

		switch (state) {
		case AuditoriumEnemyState.Presenting:
			CheckAndStopSoundEffects ();
			// Example: with the defaults, turning toward a found target starts 4 seconds into the
			// presentation, while the mid-presentation effect fires after 1.75 seconds of game
			// time.
			presentationTimer += GameController.GetDT ();
			if (presentationTimer >= presentationTimeToStartLookingAtTarget) {
				UpdateTurnToTarget (warningSpeedTurn);
			}
			// The flag limits the mid effect to one firing, because UpdateStateTimer keeps
			// returning true once its time is up.
			if (!presentationEffectAtSpecificDurationDone
				&& UpdateStateTimer ()) {
				if (presentationEffectAtSpecificDuration != null) {
					presentationEffectAtSpecificDuration.Make ();
				}
				presentationEffectAtSpecificDurationDone = true;
			}
			if (AnimationEnds ()) {
				if (presentationEffectAtEnd != null) {
					presentationEffectAtEnd.Make ();
				}
				// A player spotted during the presentation is chased at once; otherwise the enemy
				// waits presentationWaitAfterDuration seconds and then patrols.
				if (targetCurrentLocaliced) {
					RunToCurrentTarget ();
				} else {
					SetState (AuditoriumEnemyState.PresentingWait);
				}
			}
			break;
		case AuditoriumEnemyState.PresentingWait:
			CheckAndPlayCurrentAnimation ();
			CheckAndPlaySoundEffects ();
			if (UpdateStateTimer ()) {
				if (targetCurrentLocaliced) {
					RunToCurrentTarget ();
				} else {
					SetState (AuditoriumEnemyState.Patrol);
				}
			}
			break;
		case AuditoriumEnemyState.InCircuit:
			CheckAndPlayCurrentAnimation ();

			// Target handling comes first, so a sighting interrupts any circuit step.
			if (targetCurrentLocaliced) {
				Warning ();
			} else if (CheckTargetOutOfRange ()) {
				SetState (AuditoriumEnemyState.Attack);
			} else {
				CheckAndPlaySoundEffects ();
				if (circuitCurrentStep != null) {
					// A timed step ends when its time is up, even if it has not reached its
					// location.
					if (circuitCurrentStep.useDuration
						&& UpdateStateTimer ()) {
						EndCurrentCircuit ();
					} else if (circuitCurrentStep.location != null) {
						if (pathsDebug) {
							circuitCurrentStep.location.TurnDebug (true);
						}
					
						Vector3 stepTargetPosition = circuitCurrentStep.location.transform.position;
						// Arrival means being inside the area derived from areaWalkArrive; with
						// areaWalkArrive unset, a step never arrives.
						if (CheckAreaCollision (stepTargetPosition, areaWalkArrive)) {
							EndCurrentCircuit ();
						} else {
							UpdateTurn (stepTargetPosition, normalSpeedTurn);
							// Only walking steps are checked for being stuck, and a stuck walker
							// leaves the circuit for random patrol.
							if (circuitCurrentStep.gotoLocation) {
								if (UpdateTravelCheck ()) {
									SetState (AuditoriumEnemyState.Patrol);
									break;
								} else {
									MoveOwn (normalSpeedMove);
								}
							}
							// Checked again after moving, so an arrival made this frame ends the
							// step now rather than on the next frame.
							if (CheckAreaCollision (stepTargetPosition, areaWalkArrive)) {
								EndCurrentCircuit ();
							}
						}
					}
				}
			}
			break;
		case AuditoriumEnemyState.Warning:
			UpdateTurnToTarget (warningSpeedTurn);
			CheckAndStopSoundEffects ();
			// Same one-shot pattern as the presentation, timed by warningTimeToDropSpecificEffect
			// from entry.
			if (!warningEffectAtSpecificDurationDone
				&& UpdateStateTimer ()) {
				if (warningEffectAtSpecificDuration != null) {
					warningEffectAtSpecificDuration.Make ();
				}
				warningEffectAtSpecificDurationDone = true;
			}
			// When the warning animation finishes, the enemy chases if the target is still known
			// and otherwise patrols again.
			if (AnimationEnds ()) {
				if (targetCurrentLocaliced) {
					RunToCurrentTarget ();
				} else {
					SetState (AuditoriumEnemyState.Patrol);
				}
			}
			break;
		case AuditoriumEnemyState.Run:
			CheckAndPlayCurrentAnimation ();
			UpdateTurnToTarget (activeSpeedTurn);
			// Run needs a known target: it attacks when the player is in areaAttack, patrols on
			// reaching the last sighted position, and otherwise keeps closing in.
			if (targetCurrentLocaliced) {
				if (CheckTargetToAttack ()) {
					SetState (AuditoriumEnemyState.Attack);
				} else {
					if (CheckAreaCollision (targetCurrentPosition, areaRunArrive)) {
						SetState (AuditoriumEnemyState.Patrol);
					} else {
						CheckAndPlaySoundEffects ();
						MoveOwn (activeSpeedMove);
					}
				}
			} else {
				SetState (AuditoriumEnemyState.Patrol);
			}
			break;
		case AuditoriumEnemyState.Patrol:
			CheckAndPlayCurrentAnimation ();
				
			if (targetCurrentLocaliced) {
				Warning ();
			} else if (CheckTargetOutOfRange ()) {
				SetState (AuditoriumEnemyState.Attack);
			} else {
				// Stuck patrols pick a new step; as in the circuit, only a step that walks is
				// checked, so one that waits in place keeps its wait.
				if (patrolCurrentStep != null && patrolCurrentStep.gotoLocation && UpdateTravelCheck ()) {
					StartNewPatrol ();
				} else {
					CheckAndPlaySoundEffects ();
					if (patrolCurrentStep != null) {
						// A waiting step ends by its timer; a walking step has no duration and
						// ends only on arrival or when it is stuck.
						if (patrolCurrentStep.useDuration
							&& UpdateStateTimer ()) {
							StartNewPatrol ();
						} else if (patrolCurrentStep.location != null) {
							if (pathsDebug) {
								patrolCurrentStep.location.TurnDebug (true);
							}
					
							Vector3 stepTargetPosition = patrolCurrentStep.location.transform.position;
							if (CheckAreaCollision (stepTargetPosition, areaWalkArrive)) {
								StartNewPatrol ();
							} else {
								UpdateTurn (stepTargetPosition, normalSpeedTurn);
								if (patrolCurrentStep.gotoLocation) {
									MoveOwn (normalSpeedMove);
								}
								if (CheckAreaCollision (stepTargetPosition, areaWalkArrive)) {
									StartNewPatrol ();
								}
							}
						}
					}
				}
			}
			break;
		case AuditoriumEnemyState.Attack:
			UpdateTurnToTarget (activeSpeedTurn);
			CheckAndStopSoundEffects ();
			// The result fires once, attackDurationToMakeResult seconds after entry, and clears
			// the sighting so the next wake-up starts with no target.
			if (!attackGived
				&& UpdateStateTimer ()) {
				if (attackResult != null) {
					attackResult.Make ();
				}
				targetCurrentLocaliced = false;
				attackGived = true;
			}
			if (AnimationEnds ()) {
				// Attack always ends in Idle, which stops all further behaviour until WakeUp is
				// called again.
				SetState (AuditoriumEnemyState.Idle);
			}
			break;
		}
	}

	#endregion

	#region GENERIC

	/// <summary>
	/// Zeroes the inherited gravity, clears the detection, warning and attack flags, and restarts
	/// the stuck check.
	/// </summary>
	void ResetVariables ()
	{
		gravity = 0;
	
		targetCurrentLocaliced = false;
		warningFirstGived = false;
		warningEffectAtSpecificDurationDone = false;
		exploringSoundCurrent = null;

		targetCurrentLocaliced = false;
		RestartTravelCheck ();

		attackGived = false;
	}

	/// <summary>
	/// Does the entry work for newState before storing it. Re-entering the current state repeats
	/// that work, restarting its timer and firing its start effects again.
	/// </summary>
	void SetState (AuditoriumEnemyState newState)
	{
		switch (newState) {
		case AuditoriumEnemyState.Freeze:
			PlayAnimation (animationFreeze);
			CheckAndStopSoundEffects ();
			break;
		case AuditoriumEnemyState.Idle:
			PlayAnimation (animationIdle);
			CheckAndStopSoundEffects ();
			break;
		case AuditoriumEnemyState.Presenting:
			if (presentationEffectAtStart != null) {
				presentationEffectAtStart.Make ();
			}
			presentationEffectAtSpecificDurationDone = false;
			presentationTimer = 0;
			StartStateTimer (presentationTimeToDropSpecificEffect);
			PlayAnimation (animationPresentation);

			CheckAndStopSoundEffects ();
			break;
		case AuditoriumEnemyState.PresentingWait:
			StartStateTimer (presentationWaitAfterDuration);
			PlayAnimation (animationIdle);
			CheckAndPlaySoundEffects ();
			break;
		case AuditoriumEnemyState.Patrol:
			StartNewPatrol ();
			CheckAndPlaySoundEffects ();
			break;
		case AuditoriumEnemyState.InCircuit:
			// With no circuits, only the idle animation is played and circuitCurrentStep is left
			// as it was.
			if (circuits.Length > 0) {
				StartCircuit (0);
			} else {
				PlayAnimation (animationIdle);
			}
			CheckAndPlaySoundEffects ();
			break;
		case AuditoriumEnemyState.Warning:
			if (!warningFirstGived) {
				warningFirstGived = true;
			}

			if (warningEffectAtStart != null) {
				warningEffectAtStart.Make ();
			}

			warningEffectAtSpecificDurationDone = false;
			StartStateTimer (warningTimeToDropSpecificEffect);
			PlayAnimation (animationWarning);
			CheckAndStopSoundEffects ();
			break;
		case AuditoriumEnemyState.Run:
			PlayAnimation (animationRun);
			CheckAndStopSoundEffects ();
			break;
		case AuditoriumEnemyState.Attack:
			StartStateTimer (attackDurationToMakeResult);
			if (attackEffectStart != null) {
				attackEffectStart.Make ();
			}
			attackGived = false;
			PlayAnimation (animationsAttack);
			CheckAndStopSoundEffects ();
			break;
		}
		state = newState;
	}

	/// <summary>
	/// Moves speedCurrent toward speed by speedChangeAcceleration per second and clamps it so it
	/// never overshoots. It then moves by a vector built from speedCurrent and the frame step,
	/// rotated by the enemy's yaw around the up axis. Example: going from 0 toward 3 at 0.25 per
	/// second takes 12 seconds of game time.
	/// </summary>
	void MoveOwn (float speed)
	{
		if (speedCurrent < speed) {
			speedCurrent += speedChangeAcceleration * GameController.GetDTWithGameSpeed ();
			if (speedCurrent > speed) {
				speedCurrent = speed;
			}
		} else if (speedCurrent > speed) {
			speedCurrent -= speedChangeAcceleration * GameController.GetDTWithGameSpeed ();
			if (speedCurrent < speed) {
				speedCurrent = speed;
			}
		}
		Move (Quaternion.AngleAxis (transform.eulerAngles.y, Vector3.up) * (V3.SetZResetXY (speedCurrent) * GameController.GetDTWithGameSpeed ()));
	}

	/// <summary>
	/// Starts the exploring sound only when none is playing, so it can be called every frame;
	/// CheckAndStopSoundEffects fades it out and clears the handle so that it can start again
	/// later.
	/// </summary>
	void CheckAndPlaySoundEffects ()
	{
		if (exploringSoundCurrent == null
			&& exploringSound != null) {
			exploringSoundCurrent = AudioManager.PlaySound (exploringSound, transform, transform);
		}
	}

	void CheckAndStopSoundEffects ()
	{
		if (exploringSoundCurrent != null) {
			exploringSoundCurrent.StopWithFade ();
			exploringSoundCurrent = null;
		}
	}

	void RestartTravelCheck ()
	{
		moveTravelPositionPrevious = V3.Set (transform.position);
		moveTravelDistanceCurrent = 0;
		moveTravelTimeCurrent = 0;
	}

	/// <summary>
	/// Returns true when the enemy is stuck. Movement is summed frame by frame using GetDT. When
	/// the window of moveTravelDurationToChangePatrol closes, the sum is compared with
	/// moveTravelDistanceMinToChangePatrol and the window restarts. Example with the defaults: 0.6
	/// units in 0.75 seconds returns true, and 1.2 units returns false.
	/// </summary>
	bool UpdateTravelCheck ()
	{
		moveTravelTimeCurrent += GameController.GetDT ();
		moveTravelDistanceCurrent += Vector3.Distance (transform.position, moveTravelPositionPrevious);
		if (moveTravelTimeCurrent >= moveTravelDurationToChangePatrol) {
			bool goodTravel = moveTravelDistanceCurrent >= moveTravelDistanceMinToChangePatrol;
			RestartTravelCheck ();
			return !goodTravel;
		} else {
			moveTravelPositionPrevious = V3.Set (transform.position);
			return false;
		}
	}

	/// <summary>
	/// newCircuitIndex must be a valid index into circuits, and so must every nextCircuitIndex that
	/// EndCurrentCircuit passes here.
	/// </summary>
	void StartCircuit (int newCircuitIndex)
	{
		circuitCurrentIndex = newCircuitIndex;
		// GetNewStep returns null for a circuit with no steps, and the enemy then stands idle.
		circuitCurrentStep = circuits [circuitCurrentIndex].GetNewStep ();
		if (circuitCurrentStep != null && circuitCurrentStep.useDuration) {
			StartStateTimer (circuitCurrentStep.duration);
		}

		// The walk animation plays only for a step that has a location and walks to it; the stuck
		// check then restarts for the new step.
		if (circuitCurrentStep != null && circuitCurrentStep.location != null && circuitCurrentStep.gotoLocation) {
			PlayAnimation (animationWalk);
		} else {
			PlayAnimation (animationIdle);
		}
		RestartTravelCheck ();
	}

	void EndCurrentCircuit ()
	{
		// Needs a current step. Without a follow-up circuit the step is cleared, and the enemy
		// stays idle in InCircuit until a target appears.
		if (circuitCurrentStep.whenFinishGotoNextCircuit) {
			StartCircuit (circuitCurrentStep.nextCircuitIndex);
		} else {
			circuitCurrentStep = null;
			PlayAnimation (animationIdle);
		}
	}

	void StartStateTimer (RangeFloat duration)
	{
		StartStateTimer (duration.GetRandomVal ());
	}

	void StartStateTimer (float duration)
	{
		stateTimeCurrent = 0;
		stateTimeEnd = duration;
	}

	/// <summary>
	/// Advances by the game-speed frame step and reports true from the frame the end is reached
	/// onward, without advancing further. Example: an end of 0.5 with steps of 0.2 gives false,
	/// false, then true at 0.6.
	/// </summary>
	bool UpdateStateTimer ()
	{
		if (stateTimeCurrent >= stateTimeEnd) {
			return true;
		}
		stateTimeCurrent += GameController.GetDTWithGameSpeed();

		if (stateTimeCurrent >= stateTimeEnd) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unset areas never collide, so leaving areaAttack or an arrive area empty turns that check
	/// off; otherwise it is a 2D distance test against the area's position, with a limit taken from
	/// its lossyScale.
	/// </summary>
	bool CheckAreaCollision (Vector3 checkPosition, Transform area)
	{
		if (area == null) {
			return false;
		}

		return SSUtils.CheckDistance2D (checkPosition, area.position, SSUtils.GetBiggestScale2DHalf (area.lossyScale));
	}

	bool CheckTargetToAttack ()
	{
		PlayerController playerController = PlayerController.Get ();
		if (playerController == null)
			return false;
		if (!CheckAreaCollision (playerController.transform.position, areaAttack))
			return false;
		return true;
	}

	/// <summary>
	/// Returns true only when checkTargetIfOutOfPath is on and the player is inside areaAttack, and
	/// in that case records the player's position as the found target.
	/// </summary>
	bool CheckTargetOutOfRange ()
	{
		if (!checkTargetIfOutOfPath)
			return false;
		if (!CheckTargetToAttack ())
			return false;
		PlayerController playerController = PlayerController.Get ();
		if (playerController == null)
			return false;
		targetCurrentLocaliced = true;
		targetCurrentPosition = V3.Set (playerController.transform.position);
		return true;
	}

	/// <summary>
	/// Turns about Y by a fraction of the remaining angle each frame, speed times the frame step,
	/// so turning slows as the facing nears the target. Example: 90 degrees off at speed 2 with a
	/// step of 0.02 turns 3.6 degrees this frame.
	/// </summary>
	void UpdateTurn (Vector3 toPosition, float speed)
	{
		float originalAngleY, targetAngleY, turnedAngleY, turningAngle;

		Vector3 originalAngles = transform.eulerAngles;
		originalAngleY = SSUtils.GetAngleRestricted360 (originalAngles.y);

		targetAngleY = SSUtils.GetAngleBetweenObjects (transform, toPosition).y;
		turningAngle = SSUtils.GetClosestAngleFinalRestricted360 (originalAngleY, targetAngleY) - originalAngleY;

		turnedAngleY = turningAngle * speed * GameController.GetDTWithGameSpeed ();

		transform.eulerAngles = originalAngles.SetY (originalAngleY + turnedAngleY);
	}

	void UpdateTurnToTarget (float speed)
	{
		if (!targetCurrentLocaliced)
			return;
		UpdateTurn (targetCurrentPosition, speed);
	}

	/// <summary>
	/// Refreshes the enemy's cell and then scans four diagonal quadrants around it. Each scan walks
	/// the diagonal away from the cell and stops at the first unavailable diagonal cell. From each
	/// diagonal cell it casts one arm along columns and one along rows, both pointing away from the
	/// start. CheckCell is called on every visited cell, and that is where the player is detected.
	/// </summary>
	void UpdatePaths ()
	{
		if (paths == null)
			return;
		paths.SetCollidingCell (transform.position, ref pathsColumnCurrent, ref pathsRowCurrent, pathsDebug);

		int targetColumnCurrent;
		int targetColumnSearchMax;
		int targetColumnSearchMin;
		int targetColumnCheckEnd;

		int targetRowCurrent;
		int targetRowSearchMax;
		int targetRowSearchMin;
		int targetRowCheckEnd;

		int maxSearch;
		int maxSearchColumn;
		int maxSearchRow;

		int searchColumn;
		int searchRow;
		int i;
		int counting;
		bool searchEnded;
		int aux;

		// Example: a radius of 6 gives aux 3, so the diagonal covers the cell and three more. The
		// arm at diagonal step k reaches at most 6 minus 2k cells (6, 4, 2, 0), because its bound
		// moves in by one as its start moves out by one.
		aux = Mathf.RoundToInt (wakeUpRadiusCells * 0.5f);
		targetColumnCurrent = pathsColumnCurrent - aux;
		targetColumnSearchMax = pathsColumnCurrent - wakeUpRadiusCells;
		targetRowSearchMin = pathsRowCurrent - wakeUpRadiusCells;
		targetRowCheckEnd = wakeUpRadiusCells;
		targetRowSearchMax = wakeUpRadiusCells;
		searchColumn = pathsColumnCurrent;
		searchRow = pathsRowCurrent;
		// First quadrant: columns and rows both decreasing.
		while (searchColumn >= targetColumnCurrent) {
			if (!CheckCell (searchColumn, searchRow)) {
				break;
			}

			i = searchColumn - 1;
			counting = 0;
			while (i >= targetColumnSearchMax && counting < targetRowCheckEnd) {
				if (!CheckCell (i, searchRow)) {
					// A blocked cell caps later column arms at the length reached here, so cells
					// behind an obstacle stay unscanned on the following diagonal steps.
					targetRowCheckEnd = counting;
					break;
				}
				i--;
				counting++;
			}
			targetColumnSearchMax++;

			i = searchRow - 1;
			counting = 0;
			while (i >= targetRowSearchMin && counting < targetRowSearchMax) {
				if (!CheckCell (searchColumn, i)) {
					targetRowSearchMax = counting;
					break;
				}
				i--;
				counting++;
			}
			targetRowSearchMin++;

			searchColumn--;
			searchRow--;
		}

		// Second quadrant: columns decreasing, rows increasing, so the row bound and its shrink
		// run the other way.
		targetColumnCurrent = pathsColumnCurrent - aux;
		targetColumnSearchMax = pathsColumnCurrent - wakeUpRadiusCells;
		targetRowSearchMin = pathsRowCurrent + wakeUpRadiusCells;
		targetRowCheckEnd = wakeUpRadiusCells;
		targetRowSearchMax = wakeUpRadiusCells;
		searchColumn = pathsColumnCurrent;
		searchRow = pathsRowCurrent;
		while (searchColumn >= targetColumnCurrent) {
			if (!CheckCell (searchColumn, searchRow)) {
				break;
			}

			i = searchColumn - 1;
			counting = 0;
			while (i >= targetColumnSearchMax && counting < targetRowCheckEnd) {
				if (!CheckCell (i, searchRow)) {
					targetRowCheckEnd = counting;
					break;
				}
				i--;
				counting++;
			}
			targetColumnSearchMax++;

			i = searchRow + 1;
			counting = 0;
			while (i <= targetRowSearchMin && counting < targetRowSearchMax) {
				if (!CheckCell (searchColumn, i)) {
					targetRowSearchMax = counting;
					break;
				}
				i++;
				counting++;
			}
			targetRowSearchMin--;

			searchColumn--;
			searchRow++;
		}

		// Third quadrant: columns increasing, rows decreasing.
		targetColumnCurrent = pathsColumnCurrent + aux;
		targetColumnSearchMax = pathsColumnCurrent + wakeUpRadiusCells;
		targetRowSearchMin = pathsRowCurrent - wakeUpRadiusCells;
		targetRowCheckEnd = wakeUpRadiusCells;
		targetRowSearchMax = wakeUpRadiusCells;
		searchColumn = pathsColumnCurrent;
		searchRow = pathsRowCurrent;
		while (searchColumn <= targetColumnCurrent) {
			if (!CheckCell (searchColumn, searchRow)) {
				break;
			}

			i = searchColumn + 1;
			counting = 0;
			while (i <= targetColumnSearchMax && counting < targetRowCheckEnd) {
				if (!CheckCell (i, searchRow)) {
					targetRowCheckEnd = counting;
					break;
				}
				i++;
				counting++;
			}
			targetColumnSearchMax--;

			i = searchRow - 1;
			counting = 0;
			while (i >= targetRowSearchMin && counting < targetRowSearchMax) {
				if (!CheckCell (searchColumn, i)) {
					targetRowSearchMax = counting;
					break;
				}
				i--;
				counting++;
			}
			targetRowSearchMin++;

			searchColumn++;
			searchRow--;
		}

		// Fourth quadrant: columns and rows both increasing.
		targetColumnCurrent = pathsColumnCurrent + aux;
		targetColumnSearchMax = pathsColumnCurrent + wakeUpRadiusCells;
		targetRowSearchMin = pathsRowCurrent + wakeUpRadiusCells;
		targetRowCheckEnd = wakeUpRadiusCells;
		targetRowSearchMax = wakeUpRadiusCells;
		searchColumn = pathsColumnCurrent;
		searchRow = pathsRowCurrent;
		while (searchColumn <= targetColumnCurrent) {
			if (!CheckCell (searchColumn, searchRow)) {
				break;
			}

			i = searchColumn + 1;
			counting = 0;
			while (i <= targetColumnSearchMax && counting < targetRowCheckEnd) {
				if (!CheckCell (i, searchRow)) {
					targetRowCheckEnd = counting;
					break;
				}
				i++;
				counting++;
			}
			targetColumnSearchMax--;

			i = searchRow + 1;
			counting = 0;
			while (i <= targetRowSearchMin && counting < targetRowSearchMax) {
				if (!CheckCell (searchColumn, i)) {
					targetRowSearchMax = counting;
					break;
				}
				i++;
				counting++;
			}
			targetRowSearchMin--;

			searchColumn++;
			searchRow++;
		}
	}

	/// <summary>
	/// Returns whether the scan may continue through the cell. An available cell that holds the
	/// player also records the player's position and marks the target found, which is how the scan
	/// reports a sighting.
	/// </summary>
	bool CheckCell (int column, int row)
	{
		if (paths == null)
			return false;
		if (!paths.CellIsAvailable (column, row))
			return false;
		MapManager mapManager = MapManager.Get ();
		if (mapManager == null)
			return false;
		Transform playerLocation = mapManager.GetPlayerLocationIfIsInCell (column, row, true);
		if (playerLocation != null) {
			targetCurrentPosition = V3.Set (playerLocation.transform.position);
			if (!targetCurrentLocaliced) {
				targetCurrentLocaliced = true;
			}
		}
		if (pathsDebug) {
			paths.TurnOnCellDebug (column, row, true);
		}
		return true;
	}

	/// <summary>
	/// Shared reaction to a sighting. It attacks if the player is already in areaAttack. It runs
	/// without warning when there is no warning animation, or when warningOnlyOnce is set and a
	/// warning has already been given. Otherwise it plays the warning.
	/// </summary>
	void Warning ()
	{
		if (CheckTargetToAttack ()) {
			SetState (AuditoriumEnemyState.Attack);
		} else {
			if (animationWarning == null
				|| warningOnlyOnce && warningFirstGived) {
				SetState (AuditoriumEnemyState.Run);
			} else {
				SetState (AuditoriumEnemyState.Warning);
			}
		}
	}

	void RunToCurrentTarget ()
	{
		SetState (AuditoriumEnemyState.Run);
	}

	/// <summary>
	/// Picks the next patrol step: one candidate cell per axis direction, within patrolMoveSteps of
	/// the current cell but no farther than MapManager's farthest available cell that way, then one
	/// candidate at random. With no MapManager it returns after clearing the sighting, and the
	/// previous step stays in place.
	/// </summary>
	void StartNewPatrol ()
	{
		targetCurrentLocaliced = false;
		MapManager mapManager = MapManager.Get ();
		if (mapManager == null)
			return;
		int pathsColumnCurrentLeft = mapManager.GetFarthestAvailableCellColumnFromLeft (pathsColumnCurrent, pathsRowCurrent);
		int pathsColumnCurrentRight = mapManager.GetFarthestAvailableCellColumnFromRight (pathsColumnCurrent, pathsRowCurrent);
		int pathsRowCurrentUp = mapManager.GetFarthestAvailableCellRowFromUp (pathsColumnCurrent, pathsRowCurrent);
		int pathsRowCurrentDown = mapManager.GetFarthestAvailableCellRowFromDown (pathsColumnCurrent, pathsRowCurrent);
		if (pathsDebug) {
			paths.TurnOnCellDebug (pathsColumnCurrentLeft, pathsRowCurrent, true);
			paths.TurnOnCellDebug (pathsColumnCurrentRight, pathsRowCurrent, true);
			paths.TurnOnCellDebug (pathsColumnCurrent, pathsRowCurrentUp, true);
			paths.TurnOnCellDebug (pathsColumnCurrent, pathsRowCurrentDown, true);
		}

		PathCell[] pathsAvailable = new PathCell[4];
		int pathsAvailableCount = 0;
		RangeInt rowColumnsValues = new RangeInt ();
		RangeInt restrictedColumnValues = new RangeInt ();

		bool useCurrent = false;
		int pathsColumnCurrentChecked;
		int pathsRowCurrentChecked;
		// Outside the grid, including the initial -1, the clamped edge cell is the only candidate.
		if (pathsColumnCurrent < 0) {
			pathsColumnCurrentChecked = 0;
			useCurrent = true;
		} else if (pathsColumnCurrent >= paths.GetColumnsLength ()) {
			pathsColumnCurrentChecked = paths.GetColumnsLength () - 1;
			useCurrent = true;
		} else {
			pathsColumnCurrentChecked = pathsColumnCurrent;
		}
		if (pathsRowCurrent < 0) {
			pathsRowCurrentChecked = 0;
			useCurrent = true;
		} else if (pathsRowCurrent >= paths.GetRowsLength ()) {
			pathsRowCurrentChecked = paths.GetRowsLength () - 1;
			useCurrent = true;
		} else {
			pathsRowCurrentChecked = pathsRowCurrent;
		}
		if (useCurrent) {
			pathsAvailable [pathsAvailableCount] = paths.GetCell (pathsColumnCurrentChecked, pathsRowCurrentChecked);
			pathsAvailableCount++;
		} else {

			// Example: column 10, farthest left 7 and patrolMoveSteps 2 to 5 give reachable 7..10
			// and allowed 5..8, overlapping in 7..8, from which GetRandomVal picks the column;
			// with no overlap, this direction adds no candidate.
			rowColumnsValues.Set (pathsColumnCurrentLeft, pathsColumnCurrent);
			restrictedColumnValues.Set (
				pathsColumnCurrent - patrolMoveSteps.max,
				pathsColumnCurrent - patrolMoveSteps.min);
			if (GetInterpolatedValue (ref rowColumnsValues, restrictedColumnValues)) {
				pathsAvailable [pathsAvailableCount] = paths.GetCell (rowColumnsValues.GetRandomVal (), pathsRowCurrent);
				pathsAvailableCount++;
			}

			rowColumnsValues.Set (pathsColumnCurrent, pathsColumnCurrentRight);
			restrictedColumnValues.Set (
				pathsColumnCurrent + patrolMoveSteps.min,
				pathsColumnCurrent + patrolMoveSteps.max);
			if (GetInterpolatedValue (ref rowColumnsValues, restrictedColumnValues)) {
				pathsAvailable [pathsAvailableCount] = paths.GetCell (rowColumnsValues.GetRandomVal (), pathsRowCurrent);
				pathsAvailableCount++;
			}

			rowColumnsValues.Set (pathsRowCurrentUp, pathsRowCurrent);
			restrictedColumnValues.Set (
				pathsRowCurrent - patrolMoveSteps.max,
				pathsRowCurrent - patrolMoveSteps.min);
			if (GetInterpolatedValue (ref rowColumnsValues, restrictedColumnValues)) {
				pathsAvailable [pathsAvailableCount] = paths.GetCell (pathsColumnCurrent, rowColumnsValues.GetRandomVal ());
				pathsAvailableCount++;
			}
			rowColumnsValues.Set (pathsRowCurrent, pathsRowCurrentDown);
			restrictedColumnValues.Set (
				pathsRowCurrent + patrolMoveSteps.min,
				pathsRowCurrent + patrolMoveSteps.max);
			if (GetInterpolatedValue (ref rowColumnsValues, restrictedColumnValues)) {
				pathsAvailable [pathsAvailableCount] = paths.GetCell (pathsColumnCurrent, rowColumnsValues.GetRandomVal ());
				pathsAvailableCount++;
			}
		}

		PathCell patrolTarget;
		if (pathsAvailableCount > 0) {
			// Random.Range with int arguments excludes its upper bound, so only filled slots can
			// be picked.
			patrolTarget = pathsAvailable [Random.Range (0, pathsAvailableCount)];
		} else {
			patrolTarget = null;
		}

		bool patrolGotoLocation;
		// Percent roll; a step can walk only when a target cell exists.
		if (SSUtils.PercentChancesAcert (patrolChancesToMove)) {
			patrolGotoLocation = patrolTarget != null;
		} else {
			patrolGotoLocation = false;
		}

		// The step object is reused from one patrol to the next.
		if (patrolCurrentStep == null) {
			patrolCurrentStep = new AuditoriumEnemyPatrolStep ();
		}
		patrolCurrentStep.SetNewRandomValues (patrolTarget, patrolGotoLocation, patrolWaitDuration);
		// Only waiting steps get a duration; walking steps end on arrival or when the stuck check
		// fires.
		if (patrolCurrentStep.useDuration) {
			StartStateTimer (patrolCurrentStep.duration);
		}

		if (patrolCurrentStep.location != null && patrolCurrentStep.gotoLocation) {
			PlayAnimation (animationWalk);
		} else {
			PlayAnimation (animationIdle);
		}
		RestartTravelCheck ();
	}

	/// <summary>
	/// Clamps originalValues to the overlap with restrictingValues; returns false when they do not
	/// overlap. Ranges that only meet at an end overlap in that one value.
	/// </summary>
	bool GetInterpolatedValue (ref RangeInt originalValues, RangeInt restrictingValues)
	{
		if (originalValues.min > restrictingValues.max)
			return false;
		if (originalValues.max < restrictingValues.min)
			return false;
		if (originalValues.min < restrictingValues.min)
			originalValues.min = restrictingValues.min;
		if (originalValues.max > restrictingValues.max)
			originalValues.max = restrictingValues.max;
		return true;
	}

	/// <summary>
	/// Each entry receives the clip time stored on the last frame before that value is replaced
	/// with the current time of the animator's active clip.
	/// </summary>
	void UpdateAnimationSounds ()
	{
		for (int i = 0; i < animationsUpgrades.Length; i++) {
			animationsUpgrades [i].Update (animator, animationTimePrevious, transform, transform);
		}
		animationTimePrevious = animator [animator.clip.name].time;
	}

	#endregion

	#region ACTIONS

	/// <summary>
	/// Leaves Freeze or Idle: a presentation when animationPresentation is set, else the first
	/// circuit when circuits exist, else patrol.
	/// </summary>
	public override void WakeUp ()
	{
		if (animationPresentation == null) {
			if (circuits.Length > 0) {
				SetState (AuditoriumEnemyState.InCircuit);
			} else {
				SetState (AuditoriumEnemyState.Patrol);
			}
		} else {
			SetState (AuditoriumEnemyState.Presenting);
		}
	}

	public override void Sleep ()
	{
		SetState (AuditoriumEnemyState.Idle);
	}

	#endregion
}

/// <summary>
/// Each call to GetNewStep picks one step uniformly at random and returns null when there are none.
/// </summary>
[System.Serializable]
public class AuditoriumEnemyCircuit
{
	public AuditoriumEnemyCircuitStep[] steps;

	public AuditoriumEnemyCircuitStep GetNewStep ()
	{
		if (steps.Length > 0) {
			return steps [Random.Range (0, steps.Length)];
		}
		return null;
	}
}

/// <summary>
/// Data shared by circuit and patrol steps: a target cell, whether to walk to it, and an optional
/// wait drawn from duration when the step starts.
/// </summary>
[System.Serializable]
public class AuditoriumEnemyStep
{
	public bool gotoLocation = true;
	public PathCell location;
	public bool useDuration;
	public RangeFloat duration;
}

/// <summary>
/// When the step ends, whenFinishGotoNextCircuit makes EndCurrentCircuit start
/// circuits[nextCircuitIndex]; otherwise the enemy idles.
/// </summary>
[System.Serializable]
public class AuditoriumEnemyCircuitStep : AuditoriumEnemyStep
{
	public bool whenFinishGotoNextCircuit;
	public int nextCircuitIndex;
}

[System.Serializable]
public class AuditoriumEnemyPatrolStep : AuditoriumEnemyStep
{
	/// <summary>
	/// A walking step with a cell ends on arrival and gets no duration; any other step waits for a
	/// time drawn from newDuration. The duration object is created once and then refilled through
	/// Set.
	/// </summary>
	public void SetNewRandomValues (PathCell newLocation, bool newGotoLocation, RangeFloat newDuration)
	{
		location = newLocation;
		gotoLocation = newGotoLocation;
		if (duration == null) {
			duration = new RangeFloat ();
		}
		if (location != null && gotoLocation) {
			useDuration = false;
		} else {
			useDuration = true;
			duration.Set (newDuration);
		}
	}
}
