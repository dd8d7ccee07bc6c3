/*
 * Drives a grid-based searching enemy through a state machine of freeze, idle, presentation,
 * patrol, warning, chase and attack. While active, each frame first scans the path grid in four
 * diagonal fans around the enemy's own cell; any scanned cell holding the player sets the located
 * flag and the player's position. The state branch in Update then reads that flag to move between
 * patrol circuits, warning, running and attacking. SetState runs each state's entry work, such as
 * clips, effects, timer length and sound, and one shared state timer counts toward the length it
 * sets.
 */
using UnityEngine;

public class AbyssEnemySearcher : Character
{
	////////////////////////////////////////////////////////////////////////
	/// VARIABLES
	////////////////////////////////////////////////////////////////////////

	public AbyssEnemySearcher.Circuit[] circuits;

	/// <summary>
	/// Replaced every active frame by the map's current path grid in UpdatePaths, so a value set
	/// here does not persist.
	/// </summary>
	public PathManager paths;
	public bool pathsDebug;

	public Sound exploringSound;

	public Action presentationEffectAtStart;
	public Action presentationEffectAtSpecificDuration;
	public Action presentationEffectAtEnd;
	public float presentationTimer;

	public Action warningEffectAtStart;
	public Action warningEffectAtSpecificDuration;

	public Action attackEffectStart;
	public Action attackResult;

	public float normalSpeedMove = 3.0f;
	public float normalSpeedTurn = 2.0f;

	public float warningSpeedTurn = 6.0f;
	public bool warningOnlyOnce = true;

	public float activeSpeedMove = 18.0f;
	public float activeSpeedTurn = 8.0f;

	public bool checkTargetOutOfPath = true;
	public bool checkTargetInsideNotAvailableCells = true;

	public Transform areaWalkArrive;
	public Transform areaRunArrive;
	public Transform areaAttack;

	/// <summary>
	/// Radius in cells of the diagonal grid scan. Half of it, rounded, limits how many diagonal
	/// steps each fan takes; the full value limits the side scans.
	/// </summary>
	public int wakeUpRadiusCells = 6;

	public float presentationTimeToDropSpecificEffect = 1.75f;
	public float presentationTimeToStartLookingAtTarget = 4.0f;
	public float presentationWaitAfterDuration = 2.5f;

	public float warningTimeToDropSpecificEffect = 0.5f;
	/// <summary>
	/// Seconds of game-speed time the chase may go on while the located position does not change
	/// before the enemy gives up and returns to a circuit.
	/// </summary>
	public float runToSameLocationTimeMax = 2.0f;
	public float attackDurationToMakeResult = 0.5f;

	public AnimationClip animationFreeze;
	public AnimationClip animationPresentation;
	public AnimationClip animationIdle;
	public AnimationClip animationWalk;
	public AnimationClip animationWarning;
	public AnimationClip animationRun;
	public AnimationClip[] animationsAttack;
	public AnimationsWithShooters[] animationsUpgrades;

	/// <summary>
	/// Stay -1 until the first UpdatePaths call, when SetCollidingCell writes the enemy's cell into
	/// them through ref.
	/// </summary>
	private int pathsColumnCurrent = -1;
	private int pathsRowCurrent = -1;

	////////////////////////////////////////////////////////////////////////
	/// CURRENT VARIABLES
	////////////////////////////////////////////////////////////////////////

	public State state;

	/// <summary>
	/// Elapsed time that UpdateStateTimer counts toward stateTimeEnd. It is shared by every state,
	/// so each state entry that uses it calls StartStateTimer again.
	/// </summary>
	public float stateTimeCurrent;
	private float stateTimeEnd;

	/// <summary>
	/// Read only when the post-presentation wait ends: true picks the nearest usable step of any
	/// circuit, false takes a random step of circuitCurrentIndex.
	/// </summary>
	public bool lookForCircuitAtStart;

	public int circuitCurrentIndex;
	public CircuitStep circuitCurrentStep;

	private Sound exploringSoundCurrent;

	private bool presentationEffectAtSpecificDurationDone;

	/// <summary>
	/// Set on each entry into Warning; with warningOnlyOnce, Warning() then skips the warning clip
	/// and goes straight to Run.
	/// </summary>
	private bool warningFirstGived;

	private bool warningEffectAtSpecificDurationDone;

	public bool initialized;

	/// <summary>
	/// Set by CheckCell during the grid scan or by CheckTargetOutOfRange; cleared on entering Idle
	/// or InCircuit, when the attack result fires, and in ResetVariables.
	/// </summary>
	private bool targetCurrentLocaliced;
    public UnityEngine.Transform debugTargetCurrent;
	private Vector3 targetCurrentPosition;

	/// <summary>
	/// Copied from targetCurrentPosition at the end of every active Update, so the Run branch can
	/// tell whether the scan moved the target this frame.
	/// </summary>
	private Vector3 targetPreviousPosition;

	private bool attackGived;

	////////////////////////////////////////////////////////////////////////
	/// CLASSES
	////////////////////////////////////////////////////////////////////////

	[System.Serializable]
	public class Circuit
	{
		public CircuitStep[] steps;

		/// <summary>
		/// Returns a random step, or null when the circuit has none; a null step leaves InCircuit
		/// idling until the player is found.
		/// </summary>
		public CircuitStep GetNewStep()
		{
			if(steps.Length <= 0)
				return null;
			
			// Random.Range with int arguments excludes the upper bound, so any index from 0 to
			// Length - 1 can come out.
			return steps[Random.Range(0, steps.Length)];
		}
	}

	[System.Serializable]
	public class Step
	{
		public PathCell location;

		public bool useDuration;
		public RangeFloat duration;

		public bool gotoLocation = true;
		/// <summary>
		/// When false, LookForCircuit ignores this step; it can still be reached through
		/// SetCurrentCircuit or a nextCircuitIndex jump.
		/// </summary>
		public bool availableWhenLost = true;
	}

	[System.Serializable]
	public class CircuitStep : Step
	{
		/// <summary>
		/// When the step ends, true starts a random step of circuits[nextCircuitIndex] without
		/// leaving InCircuit; false clears the step and idles in place.
		/// </summary>
		public bool whenFinishGotoNextCircuit;
		public int nextCircuitIndex;
	}

	////////////////////////////////////////////////////////////////////////
	/// ENUM VARIABLES
	////////////////////////////////////////////////////////////////////////

	#region enumerators

	public enum State
	{
		Freeze,
		Idle,

		Presenting,
		PresentingWait,

		InCircuit,

		Warning,
		Run,

		Attack
	}

	#endregion

	////////////////////////////////////////////////////////////////////////
	/// MONOBEHAVIOUR METHODS
	////////////////////////////////////////////////////////////////////////

	private void Start()
	{
		// Base setup comes first so the freeze clip and the reset below act on a prepared
		// character.
		StartCharacter();

		// A true value already set on the component skips the freeze entry; Update holds the same
		// guard in case this has not run.
		if(initialized == false)
		{
			SetState(AbyssEnemySearcher.State.Freeze);
			initialized = true;
		}

		// Sets gravity to zero and clears targeting, warning, sound and attack flags.
		ResetVariables();
	}

	private void Update()
	{
		if(UpdateCharacter() == false)
			return;

		if(initialized == false)
		{
			SetState(AbyssEnemySearcher.State.Freeze);
			initialized = true;
		}

		// Frozen or idle enemies neither scan the grid nor update targetPreviousPosition; only
		// WakeUp in the shown code moves them out of these states.
		if(state == State.Freeze || state == State.Idle)
		{
			CheckAndStopSoundEffects();
			return;
		}

		// Runs before the switch so every branch below sees this frame's scan result in
		// targetCurrentLocaliced and targetCurrentPosition.
		UpdatePaths();

		UpdateAnimationSounds();

		switch(state)
		{
			case State.Presenting:
			{
				CheckAndStopSoundEffects();

				// Unlike the state timer, this counter uses GameController.GetDT rather than the
				// game-speed delta.
				presentationTimer += GameController.GetDT();
				if(presentationTimer >= presentationTimeToStartLookingAtTarget)
					UpdateTurnToTarget(warningSpeedTurn);

				// The state timer here times the one mid-presentation effect; the done flag makes
				// it fire once, since the timer keeps returning true after expiry.
				if(presentationEffectAtSpecificDurationDone == false && UpdateStateTimer() == true)
				{
					if(presentationEffectAtSpecificDuration != null)
						presentationEffectAtSpecificDuration.Make();

					presentationEffectAtSpecificDurationDone = true;
				}

				if(AnimationEnds() == true)
				{
					if(presentationEffectAtEnd != null)
						presentationEffectAtEnd.Make();

					// The scan during the presentation may already have found the player. In that
					// case the enemy chases at once instead of waiting to patrol.
					if(targetCurrentLocaliced == true)
						RunToCurrentTarget();
					else
						SetState(AbyssEnemySearcher.State.PresentingWait);
				}

				break;
			}
			case State.PresentingWait:
			{
				CheckAndPlaySoundEffects();

				// Waits presentationWaitAfterDuration, then chases, searches the nearest circuit,
				// or takes a random step of the configured circuit, in that priority.
				if(UpdateStateTimer() == true)
				{
					if(targetCurrentLocaliced == true)
						RunToCurrentTarget();
					else if(lookForCircuitAtStart == true)
						LookForCircuit();
					else
						SetCurrentCircuit();
				}

				break;
			}
			case State.InCircuit:
			{
				if(targetCurrentLocaliced == true)
				{
					Warning();
				}
				else if(CheckTargetOutOfRange() == true)
				{
					// CheckTargetOutOfRange is true only when the player stands inside the attack
					// area, and it also marks the target as located.
					SetState(State.Attack);
				}
				else
				{
					CheckAndPlaySoundEffects();

					// A cleared or empty step means standing still with the idle clip until the
					// scan or the attack area finds the player.
					if(circuitCurrentStep == null)
						break;

					// A timed step ends on timeout even if its location was not reached; while
					// time remains it falls through to walking toward the location.
					if(circuitCurrentStep.useDuration == true && UpdateStateTimer() == true)
					{
						EndCurrentCircuit();
					}
					else if(circuitCurrentStep.location != null)
					{
						if(pathsDebug == true)
							circuitCurrentStep.location.TurnDebug(true);

						Vector3 positionCurrent = circuitCurrentStep.location.transform.position;

						// Arrival is tested before and after moving, so a step already reached
						// ends without a move and one reached by this frame's move ends in the
						// same frame.
						if(CheckAreaCollision(positionCurrent, areaWalkArrive))
						{
							EndCurrentCircuit();
							break;
						}

						UpdateTurn(positionCurrent, normalSpeedTurn);

						// The speed vector is rotated about the up axis by the current yaw, so the
						// walk follows the facing that UpdateTurn is easing toward the step.
						if(circuitCurrentStep.gotoLocation == true)
							Move(Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up) * (V3.SetZResetXY(normalSpeedMove) * GameController.GetDTWithGameSpeed()));

						if(CheckAreaCollision(positionCurrent, areaWalkArrive))
						{
							EndCurrentCircuit();
							break;
						}
						else
						{
							if(pathsDebug == true)
								circuitCurrentStep.location.TurnDebug(true);
						}
					}
				}

				break;
			}
			case State.Warning:
			{
				UpdateTurnToTarget(warningSpeedTurn);
				CheckAndStopSoundEffects();

				// Same once-only pattern as the presentation effect, timed by
				// warningTimeToDropSpecificEffect.
				if(warningEffectAtSpecificDurationDone == false && UpdateStateTimer() == true)
				{
					if(warningEffectAtSpecificDuration != null)
						warningEffectAtSpecificDuration.Make();

					warningEffectAtSpecificDurationDone = true;
				}

				// At the end of the warning clip the enemy chases if the target is still located,
				// otherwise it returns to the nearest usable circuit step.
				if(AnimationEnds() == true)
				{
					if(targetCurrentLocaliced == true)
						RunToCurrentTarget();
					else
						LookForCircuit();
				}

				break;
			}
			case State.Run:
			{
				UpdateTurnToTarget(activeSpeedTurn);

				// Attack takes priority; otherwise the chase ends when the target is lost, when
				// the enemy is within areaRunArrive of the last seen position, or when the timer
				// runs out.
				if(CheckTargetToAttack() == true)
				{
					SetState(State.Attack);
				}
				else if(targetCurrentLocaliced == false || CheckAreaCollision(targetCurrentPosition, areaRunArrive) || UpdateStateTimer() == true)
				{
					LookForCircuit();
				}
				else
				{
					// Each frame the scanned position changes, the give-up timer restarts, so it
					// only expires after the target stays put for runToSameLocationTimeMax, 2
					// seconds by default.
					if(targetPreviousPosition != targetCurrentPosition)
						ResetStateTimer();

                    if(this.debugTargetCurrent != null)
					    this.debugTargetCurrent.position = this.debugTargetCurrent.position.SetXZ(targetCurrentPosition.x, targetCurrentPosition.z);

					CheckAndPlaySoundEffects();

					Move(Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up) * (V3.SetZResetXY(activeSpeedMove) * GameController.GetDTWithGameSpeed()));
				}

				break;
			}
			case State.Attack:
			{
				UpdateTurnToTarget(activeSpeedTurn);
				CheckAndStopSoundEffects();

				// After attackDurationToMakeResult the result fires once and the target is
				// forgotten; the clip keeps playing until AnimationEnds turns the enemy Idle.
				if(attackGived == false && UpdateStateTimer() == true)
				{
					if(attackResult != null)
						attackResult.Make();

					targetCurrentLocaliced = false;
					attackGived = true;
				}

				if(AnimationEnds() == true)
					SetState(State.Idle);

				break;
			}
		}
	
		// Recorded after the branches so the next frame's Run check compares against this frame's
		// position.
		targetPreviousPosition = V3.Set(targetCurrentPosition);
	}

	private void ResetVariables()
	{
		gravity = 0.0f;

		targetCurrentLocaliced = false;
		// Aligning previous with current stops a stale difference from resetting the chase timer
		// on the first Run frame.
		targetPreviousPosition = V3.Set(targetCurrentPosition);

		warningFirstGived = false;
		warningEffectAtSpecificDurationDone = false;

		exploringSoundCurrent = null;

		attackGived = false;
	}

	////////////////////////////////////////////////////////////////////////
	/// SET
	////////////////////////////////////////////////////////////////////////

	private void SetState(State newState)
	{
		// Entry work runs while state still holds the old value; the new value is assigned only
		// after the switch.
		switch(newState)
		{
			case State.Freeze:
			{
				PlayAnimation(animationFreeze);
				CheckAndStopSoundEffects();

				break;
			}

			case State.Idle:
			{
				// Dropping the target here stops a later wake-up from chasing a stale sighting.
				targetCurrentLocaliced = false;

				PlayAnimation(animationIdle);
				CheckAndStopSoundEffects();

				break;
			}

			case State.Presenting:
			{
				if(presentationEffectAtStart != null)
					presentationEffectAtStart.Make();

				// Clears the once-only flag and the look-at counter so a repeated presentation
				// replays fully.
				presentationEffectAtSpecificDurationDone = false;
				presentationTimer = 0.0f;

				StartStateTimer(presentationTimeToDropSpecificEffect);
				PlayAnimation(animationPresentation);

				CheckAndStopSoundEffects();

				break;
			}

			case State.PresentingWait:
			{
				StartStateTimer(presentationWaitAfterDuration);
				PlayAnimation(animationIdle);

				CheckAndPlaySoundEffects();

				break;
			}

			case State.InCircuit:
			{
				// Cleared before entering the circuit; the next UpdatePaths call can set it again
				// before the InCircuit branch reads it.
				targetCurrentLocaliced = false;

				// Uses circuitCurrentIndex and circuitCurrentStep already chosen by LookForCircuit
				// or SetCurrentCircuit.
				StartCurrentCircuit();

				CheckAndPlaySoundEffects();

				break;
			}

			case State.Warning:
			{
				if(warningFirstGived == false)
					warningFirstGived = true;

				if(warningEffectAtStart != null)
					warningEffectAtStart.Make();

				warningEffectAtSpecificDurationDone = false;

				StartStateTimer(warningTimeToDropSpecificEffect);
				PlayAnimation(animationWarning);

				CheckAndStopSoundEffects();

				break;
			}

			case State.Run:
			{
				// The chase timer starts at zero; the Run branch restarts it whenever the target
				// moves.
				StartStateTimer(runToSameLocationTimeMax);
				PlayAnimation(animationRun);

				CheckAndStopSoundEffects();

				break;
			}

			case State.Attack:
			{
				StartStateTimer(attackDurationToMakeResult);
				if(attackEffectStart != null)
					attackEffectStart.Make();

				// Reset so the result can fire again for this attack.
				attackGived = false;

				PlayAnimation(animationsAttack);

				CheckAndStopSoundEffects();

				break;
			}
		}

		state = newState;
	}

	////////////////////////////////////////////////////////////////////////
	/// CIRCUITS
	////////////////////////////////////////////////////////////////////////

	private void LookForCircuit()
	{
		// The -1 index doubles as a not-found marker and as the signal that the first candidate
		// wins outright.
		circuitCurrentIndex = -1;
		circuitCurrentStep = null;

		float distanceClosest = 0.0f;

		for(int c = 0; c < circuits.Length; c++)
		{
			Circuit circuitCurrent = circuits[c];

			for(int s = 0; s < circuitCurrent.steps.Length; s++)
			{
				CircuitStep stepCurrent = circuitCurrent.steps[s];

				if(stepCurrent.availableWhenLost == false)
					continue;

				// Steps without a location or that don't walk are skipped, so only walkable
				// targets are chosen.
				if(stepCurrent.location == null || stepCurrent.gotoLocation == false)
					continue;

				// Distance is measured in the horizontal plane by SSUtils; with equal distances,
				// the first candidate found in circuit then step order is kept.
				float distance = SSUtils.GetDistance2D(transform.position, stepCurrent.location.transform.position);

				if(circuitCurrentIndex == -1 || distance < distanceClosest)
				{
					circuitCurrentIndex = c;
					circuitCurrentStep = stepCurrent;

					distanceClosest = distance;
				}
			}
		}

		// With no candidate the state is left unchanged, and circuitCurrentIndex stays -1.
		if(circuitCurrentIndex == -1)
		{
			Debug.Log("Warning! No circuit found.");
			return;
		}

		SetState(AbyssEnemySearcher.State.InCircuit);
	}

	private void SetCurrentCircuit()
	{
		// circuitCurrentIndex is used as it stands, so it must be a valid index into circuits when
		// the presentation wait ends.
		circuitCurrentStep = circuits[circuitCurrentIndex].GetNewStep();

		SetState(AbyssEnemySearcher.State.InCircuit);
	}

	////////////////////////////////////////////////////////////////////////
	/// SOUNDS
	////////////////////////////////////////////////////////////////////////

	private void CheckAndPlaySoundEffects()
	{
		// Guarded by the stored handle, so calling this every frame starts the exploring loop only
		// once.
		if(exploringSoundCurrent == null && exploringSound != null)
			exploringSoundCurrent = AudioManager.PlaySound(exploringSound, transform, transform);
	}

	private void CheckAndStopSoundEffects()
	{
		if(exploringSoundCurrent != null)
		{
			// Clearing the handle lets CheckAndPlaySoundEffects start a new instance later.
			exploringSoundCurrent.StopWithFade();
			exploringSoundCurrent = null;
		}
	}

	////////////////////////////////////////////////////////////////////////
	/// STATES
	////////////////////////////////////////////////////////////////////////

	private void StartCircuit(int newCircuitIndex, AbyssEnemySearcher.CircuitStep newStep)
	{
		circuitCurrentIndex = newCircuitIndex;
		circuitCurrentStep = newStep;

		// Only timed steps restart the state timer; an untimed step leaves the timer as the
		// previous state set it, and the InCircuit branch ignores it.
		if(circuitCurrentStep != null && circuitCurrentStep.useDuration == true)
			StartStateTimer(circuitCurrentStep.duration);

		// The walk clip plays only when the step both has a location and is meant to be walked to.
		if(circuitCurrentStep != null && circuitCurrentStep.location != null && circuitCurrentStep.gotoLocation == true)
			PlayAnimation(animationWalk);
		else
			PlayAnimation(animationIdle);
	}

	private void StartCurrentCircuit()
	{
		StartCircuit(circuitCurrentIndex, circuitCurrentStep);
	}

	private void EndCurrentCircuit()
	{
		// The next circuit starts directly through StartCircuit, so no state entry happens and the
		// exploring sound keeps playing.
		if(circuitCurrentStep.whenFinishGotoNextCircuit == true)
			StartCircuit(circuitCurrentStep.nextCircuitIndex, circuits[circuitCurrentStep.nextCircuitIndex].GetNewStep());
		else
		{
			circuitCurrentStep = null;

			PlayAnimation(animationIdle);
		}
	}

	////////////////////////////////////////////////////////////////////////
	/// STATE TIMER
	////////////////////////////////////////////////////////////////////////

	private void StartStateTimer(RangeFloat duration)
	{
		// Draws one random length from the range when the timer starts.
		StartStateTimer(duration.GetRandomVal());
	}

	private void StartStateTimer(float duration)
	{
		stateTimeEnd = duration;
		ResetStateTimer();
	}

	private void ResetStateTimer()
	{
		stateTimeCurrent = 0.0f;
	}

	private bool UpdateStateTimer()
	{
		// Once expired, the timer keeps returning true without counting further until a restart.
		if(stateTimeCurrent >= stateTimeEnd)
			return true;

		// Counts game-speed-scaled time, so states slow down or speed up with the game speed.
		stateTimeCurrent += GameController.GetDTWithGameSpeed();

		if(stateTimeCurrent >= stateTimeEnd)
			return true;

		return false;
	}

	////////////////////////////////////////////////////////////////////////
	/// CHECK ARES
	////////////////////////////////////////////////////////////////////////

	private bool CheckAreaCollision(Vector3 checkPosition, Transform area)
	{
		if(area == null)
			return false;

		// The area acts as a horizontal circle around the transform, with a radius SSUtils derives
		// from its lossy scale; scaling the area object resizes the zone.
		return SSUtils.CheckDistance2D(checkPosition, area.position, SSUtils.GetBiggestScale2DHalf(area.lossyScale));
	}

	private bool CheckTargetToAttack()
	{
		PlayerController player = PlayerController.Get();
		if(player == null)
			return false;

		// Only when the option is off is the map asked whether the player stands in an available
		// cell; outside one, no attack is possible.
		if(checkTargetInsideNotAvailableCells == false)
		{
			MapManager map = MapManager.Get();
			if(map != null && map.PlayerIsInAvailableCell() == false)
				return false;
		}

		if(CheckAreaCollision(player.transform.position, areaAttack) == false)
		{
			return false;
		}

		return true;
	}

	private bool CheckTargetOutOfRange()
	{
		// Lets a patrolling enemy notice a player inside the attack area even when the grid scan
		// did not find them.
		if(checkTargetOutOfPath == false)
			return false;

		if(CheckTargetToAttack() == false)
			return false;

		PlayerController player = PlayerController.Get();
		if(player == null)
			return false;

		targetCurrentLocaliced = true;
		targetCurrentPosition = V3.Set(player.transform.position);

		return true;
	}

	private void UpdateTurn(Vector3 toPosition, float speed)
	{
		// Get rotation.
			Vector3 angles = transform.eulerAngles;

			float currentAngle = SSUtils.GetAngleRestricted360(angles.y);
			float targetAngle = SSUtils.GetAngleBetweenObjects(transform, toPosition).y;

			// Scaling the angle gap by speed and frame time eases the turn: with current 10,
			// adjusted target 90, speed 2 and delta 0.1, the yaw becomes 10 + 80 × 2 × 0.1 = 26.
			float newYAngle = SSUtils.GetClosestAngleFinalRestricted360(currentAngle, targetAngle) - currentAngle;

			float addToAngle = newYAngle * speed * GameController.GetDTWithGameSpeed();

		// Set rotation.
			transform.eulerAngles = transform.eulerAngles.SetY(currentAngle + addToAngle);
	}

	private void UpdateTurnToTarget(float speed)
	{
		// Without a located target there is nothing to face, so the enemy keeps its current yaw.
		if(targetCurrentLocaliced == false)
			return;

		UpdateTurn(targetCurrentPosition, speed);
	}

	private void UpdatePaths()
	{
		MapManager map = MapManager.Get();
		if(map == null)
			return;

		paths = map.pathCurrent;
		if(paths == null)
			return;

		// Stores the enemy's current column and row through ref; the scan below is built around
		// them.
		paths.SetCollidingCell(transform.position, ref pathsColumnCurrent, ref pathsRowCurrent, pathsDebug);

		///////////////////////////////////////
		/////////////////// Update.

			int newRangeCellsMax = Mathf.RoundToInt((float)wakeUpRadiusCells * 0.5f);

			// A.
			RangeInt rangeXCellsA = new RangeInt(pathsColumnCurrent - newRangeCellsMax, pathsColumnCurrent - wakeUpRadiusCells);
			// Bounds for quadrant A, toward lower columns and rows: the side scans may not pass
			// column or row current - 6 when wakeUpRadiusCells is 6. Each diagonal step pulls both
			// bounds in by one.
			RangeInt rangeZCellsA = new RangeInt(pathsRowCurrent - wakeUpRadiusCells, pathsRowCurrent - wakeUpRadiusCells);
			// Per-fan length limits for the side scans; min limits the column scan, max the row
			// scan. A blocked cell cuts them to the cells reached so far.
			RangeInt rangeZCellsNewMaxA = new RangeInt(wakeUpRadiusCells, wakeUpRadiusCells);

			// B.
			RangeInt rangeXCellsB = new RangeInt(pathsColumnCurrent - newRangeCellsMax, pathsColumnCurrent - wakeUpRadiusCells);
			RangeInt rangeZCellsB = new RangeInt(pathsRowCurrent + wakeUpRadiusCells, pathsRowCurrent + wakeUpRadiusCells);
			RangeInt rangeZCellsNewMaxB = new RangeInt(wakeUpRadiusCells, wakeUpRadiusCells);

			// C.
			RangeInt rangeXCellsC = new RangeInt(pathsColumnCurrent + newRangeCellsMax, pathsColumnCurrent + wakeUpRadiusCells);
			RangeInt rangeZCellsC = new RangeInt(pathsRowCurrent - wakeUpRadiusCells, pathsRowCurrent - wakeUpRadiusCells);
			RangeInt rangeZCellsNewMaxC = new RangeInt(wakeUpRadiusCells, wakeUpRadiusCells);

			// D.
			RangeInt rangeXCellsD = new RangeInt(pathsColumnCurrent + newRangeCellsMax, pathsColumnCurrent + wakeUpRadiusCells);
			RangeInt rangeZCellsD = new RangeInt(pathsRowCurrent + wakeUpRadiusCells, pathsRowCurrent + wakeUpRadiusCells);
			RangeInt rangeZCellsNewMaxD = new RangeInt(wakeUpRadiusCells, wakeUpRadiusCells);

		int column;
		int row;
	
		int secondColumn;
		int secondRow;

		int checkPos;

		/////////////////// Check.
			// A.
			{
				// Each fan starts on the enemy's own cell, so the enemy's cell is checked once per
				// fan.
				column = pathsColumnCurrent;
				row = pathsRowCurrent;

				// With wakeUpRadiusCells 6 and current column 10, newRangeCellsMax rounds to 3, so
				// this loop visits columns 10 down to 7 along the diagonal.
				while(column >= rangeXCellsA.min)
				{
					// A blocked or unavailable diagonal cell ends the whole fan.
					if(CheckCell(column, row) == false)
						break;

					secondColumn = column - 1;

					checkPos = 0;
					// At column 10 with bound 4 this checks columns 9 to 4, six cells; the bound
					// then becomes 5, so the next diagonal cell checks 8 to 5.
					while(secondColumn >= rangeXCellsA.max && checkPos < rangeZCellsNewMaxA.min)
					{
						if(CheckCell(secondColumn, row) == false)
						{
							// Later diagonal cells scan no farther sideways than this one reached,
							// so a wall shadows the cells behind it.
							rangeZCellsNewMaxA.min = checkPos;
							break;
						}

						secondColumn--;
						checkPos++;
					}

					rangeXCellsA.max++;

					secondRow = row - 1;

					checkPos = 0;
					// The same narrowing scan runs downward in rows from the diagonal cell.
					while(secondRow >= rangeZCellsA.min && checkPos < rangeZCellsNewMaxA.max)
					{
						if(CheckCell(column, secondRow) == false)
						{
							rangeZCellsNewMaxA.max = checkPos;
							break;
						}

						secondRow--;
						checkPos++;
					}

					rangeZCellsA.min++;

					// Moving one column and one row at once walks the diagonal of the quadrant.
					column--;
					row--;
				}
			}

			// B.
			{
				column = pathsColumnCurrent;
				row = pathsRowCurrent;

				while(column >= rangeXCellsB.min)
				{
					if(CheckCell(column, row) == false)
						break;

					secondColumn = column - 1;

					checkPos = 0;
					while(secondColumn >= rangeXCellsB.max && checkPos < rangeZCellsNewMaxB.min)
					{
						if(CheckCell(secondColumn, row) == false)
						{
							rangeZCellsNewMaxB.min = checkPos;
							break;
						}

						secondColumn--;
						checkPos++;
					}

					rangeXCellsB.max++;

					secondRow = row + 1;

					checkPos = 0;
					// Quadrant B mirrors A toward higher rows, so the row bound starts above the
					// enemy and shrinks downward.
					while(secondRow <= rangeZCellsB.max && checkPos < rangeZCellsNewMaxB.max)
					{
						if(CheckCell(column, secondRow) == false)
						{
							rangeZCellsNewMaxB.max = checkPos;
							break;
						}

						secondRow++;
						checkPos++;
					}

					rangeZCellsB.max--;

					column--;
					row++;
				}
			}

			// C.
			{
				column = pathsColumnCurrent;
				row = pathsRowCurrent;

				// Quadrants C and D walk toward higher columns, so their loops compare with <= and
				// shrink their column bound downward.
				while(column <= rangeXCellsC.min)
				{
					if(CheckCell(column, row) == false)
						break;

					secondColumn = column + 1;

					checkPos = 0;
					while(secondColumn <= rangeXCellsC.max && checkPos < rangeZCellsNewMaxC.min)
					{
						if(CheckCell(secondColumn, row) == false)
						{
							rangeZCellsNewMaxC.min = checkPos;
							break;
						}

						secondColumn++;
						checkPos++;
					}

					rangeXCellsC.max--;

					secondRow = row - 1;

					checkPos = 0;
					while(secondRow >= rangeZCellsC.min && checkPos < rangeZCellsNewMaxC.max)
					{
						if(CheckCell(column, secondRow) == false)
						{
							rangeZCellsNewMaxC.max = checkPos;
							break;
						}

						secondRow--;
						checkPos++;
					}

					rangeZCellsC.min++;

					column++;
					row--;
				}
			}

			// D.
			{
				column = pathsColumnCurrent;
				row = pathsRowCurrent;

				// Toward higher columns and higher rows; otherwise the same narrowing scan as A.
				while(column <= rangeXCellsD.min)
				{
					if(CheckCell(column, row) == false)
						break;

					secondColumn = column + 1;

					checkPos = 0;
					while(secondColumn <= rangeXCellsD.max && checkPos < rangeZCellsNewMaxD.min)
					{
						if(CheckCell(secondColumn, row) == false)
						{
							rangeZCellsNewMaxD.min = checkPos;
							break;
						}

						secondColumn++;
						checkPos++;
					}

					rangeXCellsD.max--;

					secondRow = row + 1;

					checkPos = 0;
					while(secondRow <= rangeZCellsD.max && checkPos < rangeZCellsNewMaxD.max)
					{
						if(CheckCell(column, secondRow) == false)
						{
							rangeZCellsNewMaxD.max = checkPos;
							break;
						}

						secondRow++;
						checkPos++;
					}

					rangeZCellsD.max--;

					column++;
					row++;
				}
			}
	}

	private bool CheckCell(int column, int row)
	{
		// Returning false for missing data or unavailable cells also stops the calling scan at
		// that cell.
		if(paths == null)
			return false;
		
		if(paths.CellIsAvailable(column, row) == false)
			return false;

		MapManager map = MapManager.Get();
		if(map == null)
			return false;

		// A found player updates the target position; the cell still counts as open, so the scan
		// continues and a later hit overwrites the position.
		Transform player = map.GetPlayerLocationIfIsInCell(column, row, checkTargetInsideNotAvailableCells);
		if(player != null)
		{
			targetCurrentPosition = V3.Set(player.transform.position);

			if(targetCurrentLocaliced == false)
				targetCurrentLocaliced = true;
		}

		// Debug marking shows every cell the scan reached.
		if(pathsDebug == true)
			paths.TurnOnCellDebug(column, row, true);

		return true;
	}

	private void Warning()
	{
		// Attack wins when the player is already in range; otherwise a missing warning clip, or a
		// warning already given with warningOnlyOnce, sends the enemy straight to Run.
		if(CheckTargetToAttack() == true)
		{
			SetState(AbyssEnemySearcher.State.Attack);
		}
		else if(animationWarning == null || (warningOnlyOnce == true && warningFirstGived == true))
		{
			SetState(AbyssEnemySearcher.State.Run);
		}
		else
		{
			SetState(AbyssEnemySearcher.State.Warning);
		}
	}

	private void RunToCurrentTarget()
	{
		SetState(AbyssEnemySearcher.State.Run);
	}

	////////////////////////////////////////////////////////////////////////
	/// MATH
	////////////////////////////////////////////////////////////////////////

	private bool GetInterpolatedValue(ref RangeInt originalValues, RangeInt restrictingValues)
	{
		// Clips originalValues into restrictingValues: (2, 8) against (4, 6) becomes (4, 6) and
		// returns true, while (6, 9) against (4, 6) returns false because 6 is not below 6.
		if(originalValues.min >= restrictingValues.max)
			return false;

		if(originalValues.max < restrictingValues.min)
			return false;

		if(originalValues.min < restrictingValues.min)
			originalValues.min = restrictingValues.min;

		if(originalValues.max > restrictingValues.max)
			originalValues.max = restrictingValues.max;

		return true;
	}

	////////////////////////////////////////////////////////////////////////
	/// ANIMATIONS
	////////////////////////////////////////////////////////////////////////

	private void UpdateAnimationSounds()
	{
		// Each entry receives last frame's clip time, so it can tell which part of the clip passed
		// this frame.
		for(int r = 0; r < animationsUpgrades.Length; r++)
			animationsUpgrades[r].Update(animator, animationTimePrevious, transform, transform);

		// Stored after the loop so the next frame's comparisons start from this frame's time.
		animationTimePrevious = animator[animator.clip.name].time;
	}

	////////////////////////////////////////////////////////////////////////
	/// EXTERNAL PUBLICS
	////////////////////////////////////////////////////////////////////////

	public override void WakeUp()
	{
		// Without a presentation clip the enemy skips presenting and goes to the nearest usable
		// circuit step.
		if(animationPresentation == null)
			LookForCircuit();
		else
			SetState(AbyssEnemySearcher.State.Presenting);
	}

	public override void Sleep()
	{
		// Idle also drops the located target, and Update then does nothing but stop the exploring
		// sound.
		SetState(AbyssEnemySearcher.State.Idle);
	}
}
