/*
 * Runs a grid-path enemy as a state machine. WakeUp leaves Freeze or Idle, either by presenting or
 * by going straight to a circuit, and circuit steps then walk it around until the player is
 * located. On each active frame, UpdatePaths scans nearby path cells. CheckCell sets
 * targetCurrentLocaliced and targetCurrentPosition when the player stands in a scanned cell, and
 * those shared fields drive InCircuit into Warning, Run or Attack. Run ends in Attack when the
 * player enters areaAttack, or falls back to the nearest circuit step when the target is lost or
 * stops moving too long. One state timer is shared by every timed state, and SetState restarts it
 * on entry.
 */
using UnityEngine;
using System;

public class UnderworldEnemySearcher : Character
{
    /// <summary>
    /// Update returns early in Freeze and Idle, so neither leaves by itself; WakeUp moves the enemy
    /// out of them.
    /// </summary>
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

    [Serializable]
    public class Circuit
    {
        public CircuitStep[] steps;

        /// <summary>
        /// The int overload of Random.Range excludes its max, so the index always lands inside
        /// steps; an empty array gives null, and InCircuit then only performs its target checks.
        /// </summary>
        public CircuitStep GetNewStep()
        {
            if (steps.Length <= 0)
                return null;

            return steps[UnityEngine.Random.Range(0, steps.Length)];
        }
    }

    [Serializable]
    public class Step
    {
        public PathCell location;
        public bool useDuration;
        public RangeFloat duration;
        public bool gotoLocation = true;
        public bool availableWhenLost = true;
    }

    [Serializable]
    public class CircuitStep : Step
    {
        public bool whenFinishGotoNextCircuit;
        public int nextCircuitIndex;
    }

    public Circuit[] circuits;

    /// <summary>
    /// Replaced by MapManager's pathCurrent on each active frame whenever a map exists.
    /// </summary>
    public PathManager paths;
    public bool pathsDebug;
    public Sound exploringSound;

    public Action presentationEffectAtStart;
    public Action presentationEffectAtSpecificDuration;
    public Action presentationEffectAtEnd;
    /// <summary>
    /// Counts with GameController.GetDT rather than the game-speed delta used by the state timer;
    /// past presentationTimeToStartLookingAtTarget the enemy turns toward a located target.
    /// </summary>
    public float presentationTimer;

    public Action warningEffectAtStart;
    public Action warningEffectAtSpecificDuration;

    public Action attackEffectStart;
    public Action attackResult;

    public Transform areaWalkArrive;
    public Transform areaRunArrive;
    public Transform areaAttack;

    public AnimationClip animationFreeze;
    public AnimationClip animationPresentation;
    public AnimationClip animationIdle;
    public AnimationClip animationWalk;
    public AnimationClip animationWarning;
    public AnimationClip animationRun;
    public AnimationClip[] animationsAttack;
    public AnimationsWithShooters[] animationsUpgrades;

    public float normalSpeedMove = 3.0f;
    public float normalSpeedTurn = 2.0f;
    /// <summary>
    /// Turn rate used during both Presenting and Warning.
    /// </summary>
    public float warningSpeedTurn = 6.0f;
    /// <summary>
    /// When true, only the first sighting plays Warning and later ones go straight to Run;
    /// warningFirstGived is reset only in Start, so this spans Sleep and WakeUp cycles.
    /// </summary>
    public bool warningOnlyOnce = true;
    public float activeSpeedMove = 18.0f;
    public float activeSpeedTurn = 8.0f;
    /// <summary>
    /// Lets InCircuit attack a player already inside areaAttack even when no scanned cell located
    /// them.
    /// </summary>
    public bool checkTargetOutOfPath = true;
    /// <summary>
    /// Passed to the map's cell lookup; when false, CheckTargetToAttack also refuses attacks while
    /// the player is outside an available map cell.
    /// </summary>
    public bool checkTargetInsideNotAvailableCells = true;
    /// <summary>
    /// Reach of the UpdatePaths scan in cells; the diagonal walk goes half as far, rounded: 6 gives
    /// 3, and 5 gives 2 because Mathf.RoundToInt rounds .5 to even.
    /// </summary>
    public int wakeUpRadiusCells = 6;
    public float presentationTimeToDropSpecificEffect = 1.75f;
    public float presentationTimeToStartLookingAtTarget = 4.0f;
    public float presentationWaitAfterDuration = 2.5f;
    public float warningTimeToDropSpecificEffect = 0.5f;
    /// <summary>
    /// Run gives up after this many seconds during which targetCurrentPosition did not change; any
    /// change restarts the count.
    /// </summary>
    public float runToSameLocationTimeMax = 2.0f;
    /// <summary>
    /// Seconds into Attack before attackResult fires.
    /// </summary>
    public float attackDurationToMakeResult = 0.5f;

    public State state;
    public float stateTimeCurrent;
    /// <summary>
    /// After PresentingWait with no target: true picks the nearest usable step, false takes a
    /// random step from circuits[circuitCurrentIndex].
    /// </summary>
    public bool lookForCircuitAtStart;
    /// <summary>
    /// Set to -1 by LookForCircuit when no step qualifies.
    /// </summary>
    public int circuitCurrentIndex;
    public CircuitStep circuitCurrentStep;
    /// <summary>
    /// Serialized; when already true, neither Start nor Update applies Freeze.
    /// </summary>
    public bool initialized;
    /// <summary>
    /// Optional marker moved to the target's X and Z while running.
    /// </summary>
    public Transform debugTargetCurrent;

    /// <summary>
    /// Holds a duration, not an absolute time, because stateTimeCurrent counts up from 0.
    /// </summary>
    float stateTimeEnd;
    Sound exploringSoundCurrent;
    bool presentationEffectAtSpecificDurationDone;
    bool warningFirstGived;
    bool warningEffectAtSpecificDurationDone;
    /// <summary>
    /// Set by CheckCell or CheckTargetOutOfRange; cleared on entering Idle or InCircuit and when
    /// the attack result fires.
    /// </summary>
    bool targetCurrentLocaliced;
    Vector3 targetCurrentPosition;
    /// <summary>
    /// Copied at the end of each active frame so Run can tell whether the target moved.
    /// </summary>
    Vector3 targetPreviousPosition;
    bool attackGived;
    /// <summary>
    /// -1 until SetCollidingCell first fills these in by ref.
    /// </summary>
    int pathsColumnCurrent = -1;
    int pathsRowCurrent = -1;

    void Start()
    {
        StartCharacter();

        // Freeze is applied once, either here or in Update, guarded by initialized.
        if (!initialized)
        {
            SetState(State.Freeze);
            initialized = true;
        }

        // Among other resets, the inherited gravity is zeroed for this enemy.
        ResetVariables();
    }

    void Update()
    {
        // When Character's update declines the frame, nothing below runs, including the
        // targetPreviousPosition copy.
        if (!UpdateCharacter())
            return;

        if (!initialized)
        {
            SetState(State.Freeze);
            initialized = true;
        }

        // Freeze and Idle skip the path scan, so no target can be found until the state changes.
        if (state == State.Freeze || state == State.Idle)
        {
            CheckAndStopSoundEffects();
            return;
        }

        // The scan runs before the switch, so this frame's states read a target position found on
        // this frame.
        UpdatePaths();
        UpdateAnimationSounds();

        switch (state)
        {
            case State.Presenting:
                CheckAndStopSoundEffects();

                // With the defaults, the 1.75 s effect fires from the state timer, while turning
                // toward a located target starts at 4.0 s on this separate counter.
                presentationTimer += GameController.GetDT();
                if (presentationTimer >= presentationTimeToStartLookingAtTarget)
                {
                    UpdateTurnToTarget(warningSpeedTurn);
                }

                // The done flag makes the mid-presentation effect fire once, since
                // UpdateStateTimer keeps returning true after expiry.
                if (!presentationEffectAtSpecificDurationDone && UpdateStateTimer())
                {
                    if (presentationEffectAtSpecificDuration != null)
                        presentationEffectAtSpecificDuration.Make();
                    presentationEffectAtSpecificDurationDone = true;
                }
                // A target seen during the presentation is chased as soon as the clip ends;
                // otherwise PresentingWait idles for presentationWaitAfterDuration.
                if (AnimationEnds())
                {
                    if (presentationEffectAtEnd != null)
                        presentationEffectAtEnd.Make();
                    if (targetCurrentLocaliced)
                    {
                        RunToCurrentTarget();
                    }
                    else
                    {
                        SetState(State.PresentingWait);
                    }
                }
                break;

            case State.PresentingWait:
                CheckAndPlaySoundEffects();

                if (UpdateStateTimer())
                {
                    if (targetCurrentLocaliced)
                    {
                        RunToCurrentTarget();
                    }
                    else if (lookForCircuitAtStart)
                    {
                        LookForCircuit();
                    }
                    else
                    {
                        SetCurrentCircuit();
                    }
                }
                break;

            case State.InCircuit:
                // A target from the path scan has priority; Warning() may still choose Attack, Run
                // or Warning.
                if (targetCurrentLocaliced)
                {
                    Warning();
                }
                else if (CheckTargetOutOfRange())
                {
                    SetState(State.Attack);
                }
                else
                {
                    CheckAndPlaySoundEffects();
                    
                    // A null step comes from an empty circuit or a finished step with no
                    // follow-up; the enemy stays here reacting only to targets.
                    if (circuitCurrentStep == null)
                        break;

                    // Because of the short-circuit, the timer only advances for useDuration steps;
                    // while it is still running, the location branch below runs too.
                    if (circuitCurrentStep.useDuration && UpdateStateTimer())
                    {
                        EndCurrentCircuit();
                    }
                    else if (circuitCurrentStep.location != null)
                    {
                        if (pathsDebug)
                        {
                            circuitCurrentStep.location.TurnDebug(true);
                        }

                        Vector3 locationPosition = circuitCurrentStep.location.transform.position;
                        // Arrival means the step location lies inside the areaWalkArrive circle;
                        // it is tested before and after moving so a step reached by this frame's
                        // move ends at once.
                        if (CheckAreaCollision(locationPosition, areaWalkArrive))
                        {
                            EndCurrentCircuit();
                            break;
                        }

                        UpdateTurn(locationPosition, normalSpeedTurn);
                        // Movement is always along the current yaw, so the route comes from
                        // UpdateTurn's heading rather than a direct line to the cell.
                        if (circuitCurrentStep.gotoLocation)
                            Move(Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up)*(V3.SetZResetXY(normalSpeedMove) * GameController.GetDTWithGameSpeed()));

                        if (CheckAreaCollision(locationPosition, areaWalkArrive))
                        {
                            EndCurrentCircuit();
                            break;
                        }

                        if (pathsDebug)
                        {
                            circuitCurrentStep.location.TurnDebug(true);
                        }
                    }
                }
                break;

            case State.Warning:
                // The warning clip plays to its end even if the target is lost meanwhile; the
                // enemy then either chases or returns to the nearest circuit step.
                UpdateTurnToTarget(warningSpeedTurn);
                CheckAndStopSoundEffects();

                if (!warningEffectAtSpecificDurationDone && UpdateStateTimer())
                {
                    if (warningEffectAtSpecificDuration != null)
                        warningEffectAtSpecificDuration.Make();
                    warningEffectAtSpecificDurationDone = true;
                }
                if (AnimationEnds())
                {
                    if (targetCurrentLocaliced)
                    {
                        RunToCurrentTarget();
                    }
                    else
                    {
                        LookForCircuit();
                    }
                }
                break;

            case State.Run:
                UpdateTurnToTarget(activeSpeedTurn);

                // Attack is tested before any give-up condition on every running frame.
                if (CheckTargetToAttack())
                {
                    SetState(State.Attack);
                }
                else if (!targetCurrentLocaliced || CheckAreaCollision(targetCurrentPosition, areaRunArrive) || UpdateStateTimer())
                {
                    LookForCircuit();
                }
                else
                {
                    // Any movement of the known position since last frame grants another
                    // runToSameLocationTimeMax seconds.
                    if (targetPreviousPosition != targetCurrentPosition)
                    {
                        ResetStateTimer();
                    }

                    if (debugTargetCurrent != null)
                    {
                        debugTargetCurrent.transform.position = V3.SetXZ(debugTargetCurrent.transform.position,
                            targetCurrentPosition.x, targetCurrentPosition.z);
                    }

                    CheckAndPlaySoundEffects();

                    Move(Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up) * (V3.SetZResetXY(activeSpeedMove) * GameController.GetDTWithGameSpeed()));
                }
                break;

            case State.Attack:
                UpdateTurnToTarget(activeSpeedTurn);

                CheckAndStopSoundEffects();

                // attackResult fires once per attack; clearing the target then also stops the
                // turning at the top of this case.
                if (!attackGived && UpdateStateTimer())
                {
                    if (attackResult != null)
                    {
                        attackResult.Make();
                    }
                    targetCurrentLocaliced = false;

                    attackGived = true;
                }

                // After the attack clip the enemy idles until WakeUp is called again.
                if (AnimationEnds())
                {
                    SetState(State.Idle);
                }
                break;

            default:
                break;
        }

        // Copied only on active frames; Run compares against it on the next one.
        targetPreviousPosition = V3.Set(targetCurrentPosition);
    }

    /// <summary>
    /// Called only from Start, so these flags are not reset by later Sleep or WakeUp calls.
    /// </summary>
    void ResetVariables()
    {
        gravity = 0;
        targetCurrentLocaliced = false;
        targetPreviousPosition = V3.Set(targetCurrentPosition);
        warningFirstGived = false;
        warningEffectAtSpecificDurationDone = false;
        exploringSoundCurrent = null;
        attackGived = false;
    }

    /// <summary>
    /// Entry actions run before state is assigned, and nothing prevents re-entering the current
    /// state, which replays its effects, animation and timer.
    /// </summary>
    void SetState(State newState)
    {
        switch (newState)
        {
            case State.Freeze:
                PlayAnimation(animationFreeze);
                CheckAndStopSoundEffects();
                break;
            case State.Idle:
                targetCurrentLocaliced = false;
                PlayAnimation(animationIdle);
                CheckAndStopSoundEffects();
                break;
            case State.Presenting:
                if (presentationEffectAtStart != null)
                    presentationEffectAtStart.Make();
                presentationEffectAtSpecificDurationDone = false;
                presentationTimer = 0;
                StartStateTimer(presentationTimeToDropSpecificEffect);
                PlayAnimation(animationPresentation);
                CheckAndStopSoundEffects();
                break;
            case State.PresentingWait:
                StartStateTimer(presentationWaitAfterDuration);
                PlayAnimation(animationIdle);
                CheckAndPlaySoundEffects();
                break;
            case State.InCircuit:
                // Entering InCircuit forgets the target and starts whatever circuitCurrentIndex
                // and circuitCurrentStep already hold, so callers set those first.
                targetCurrentLocaliced = false;
                StartCurrentCircuit();
                CheckAndPlaySoundEffects();
                break;
            case State.Warning:
                if (!warningFirstGived)
                {
                    warningFirstGived = true;
                }
                if (warningEffectAtStart != null)
                    warningEffectAtStart.Make();
                warningEffectAtSpecificDurationDone = false;
                StartStateTimer(warningTimeToDropSpecificEffect);
                PlayAnimation(animationWarning);
                CheckAndStopSoundEffects();
                break;
            case State.Run:
                // Restarted from any state that enters Run, giving a fresh
                // runToSameLocationTimeMax.
                StartStateTimer(runToSameLocationTimeMax);
                PlayAnimation(animationRun);
                CheckAndStopSoundEffects();
                break;
            case State.Attack:
                StartStateTimer(attackDurationToMakeResult);
                if (attackEffectStart != null)
                    attackEffectStart.Make();
                // Re-armed so the next UpdateStateTimer expiry in Attack fires attackResult again.
                attackGived = false;
                PlayAnimation(animationsAttack);
                CheckAndStopSoundEffects();
                break;

            default:
                break;
        }
        state = newState;
    }

    /// <summary>
    /// Chooses, across all circuits, the step with the smallest 2D distance that is
    /// availableWhenLost, has a location and has gotoLocation set; ties keep the first found. Steps
    /// at 5 and 3 units away pick the 3-unit one. When none qualifies it logs and returns without
    /// changing state.
    /// </summary>
    void LookForCircuit()
    {
        circuitCurrentIndex = -1;
        circuitCurrentStep = null;
        float distanceCurrent = 0;
        for (int c = 0; c < circuits.Length; c++)
        {
            Circuit circuit = circuits[c];
            for (int s = 0; s < circuit.steps.Length; s++)
            {
                CircuitStep step = circuit.steps[s];

                if (!step.availableWhenLost)
                    continue;
                if (step.location == null || !step.gotoLocation)
                    continue;

                float distance = SSUtils.GetDistance2D(transform.position, step.location.transform.position);
                // The -1 test marks the first candidate, so the starting distanceCurrent of 0 is
                // never compared.
                if (circuitCurrentIndex == -1 || distance < distanceCurrent)
                {
                    circuitCurrentIndex = c;
                    circuitCurrentStep = step;
                    distanceCurrent = distance;
                }
            }
        }

        if (circuitCurrentIndex == -1)
        {
            Debug.Log("Warning! No circuit found.");
            return;
        }

        SetState(State.InCircuit);
    }

    void SetCurrentCircuit()
    {
        // circuitCurrentIndex here is whatever it already holds, the serialized value on the first
        // run.
        circuitCurrentStep = circuits[circuitCurrentIndex].GetNewStep();
        SetState(State.InCircuit);
    }

    void CheckAndPlaySoundEffects()
    {
        // Starts the exploring sound only when none is held, so states can call this every frame
        // without stacking sounds.
        if (exploringSoundCurrent == null && exploringSound != null)
        {
            exploringSoundCurrent = AudioManager.PlaySound(exploringSound, transform, transform);
        }
    }

    void CheckAndStopSoundEffects()
    {
        // Does nothing when no sound is held, which lets silent states call it every frame.
        if (exploringSoundCurrent != null)
        {
            exploringSoundCurrent.StopWithFade();
            exploringSoundCurrent = null;
        }
    }

    void StartCircuit(int newCircuitIndex, CircuitStep newStep)
    {
        circuitCurrentIndex = newCircuitIndex;
        circuitCurrentStep = newStep;
        // Only useDuration steps restart the timer; other steps leave it as it was, and InCircuit
        // never reads it for them.
        if (circuitCurrentStep != null && circuitCurrentStep.useDuration)
            StartStateTimer(circuitCurrentStep.duration);

        // The walk clip plays only when there is a location to walk to; every other step idles.
        if (circuitCurrentStep != null && circuitCurrentStep.location != null && circuitCurrentStep.gotoLocation)
        {
            PlayAnimation(animationWalk);
        }
        else
        {
            PlayAnimation(animationIdle);
        }
    }

    void StartCurrentCircuit()
    {
        StartCircuit(circuitCurrentIndex, circuitCurrentStep);
    }

    void EndCurrentCircuit()
    {
        // circuitCurrentStep is non-null here because InCircuit returns before reaching this on a
        // null step.
        if (circuitCurrentStep.whenFinishGotoNextCircuit)
        {
            // nextCircuitIndex is used unchecked; a next circuit with no steps gives a null step,
            // which stands still.
            StartCircuit(circuitCurrentStep.nextCircuitIndex, circuits[circuitCurrentStep.nextCircuitIndex].GetNewStep());
        }
        else
        {
            // With no step left, the enemy stays in InCircuit idling, still reacting to targets.
            circuitCurrentStep = null;
            PlayAnimation(animationIdle);
        }
    }

    void StartStateTimer(RangeFloat duration)
    {
        // Draws one random length from the range for this run of the timer.
        StartStateTimer(duration.GetRandomVal());
    }

    void StartStateTimer(float duration)
    {
        stateTimeEnd = duration;
        ResetStateTimer();
    }

    void ResetStateTimer()
    {
        stateTimeCurrent = 0;
    }

    /// <summary>
    /// Returns true from the frame the count reaches stateTimeEnd onward, without counting further.
    /// With an end of 0.5 and 0.2 s frames, the calls return false, false, then true (0.2, 0.4,
    /// 0.6); a duration of 0 or less is true on the first call.
    /// </summary>
    bool UpdateStateTimer()
    {
        if (stateTimeCurrent >= stateTimeEnd)
            return true;
        stateTimeCurrent += GameController.GetDTWithGameSpeed();
        if (stateTimeCurrent >= stateTimeEnd)
            return true;
        return false;
    }

    /// <summary>
    /// Treats area as a circle in 2D around its position, sized from its lossyScale; a missing area
    /// never collides.
    /// </summary>
    bool CheckAreaCollision(Vector3 checkPosition, Transform area)
    {
        if (area == null)
            return false;
        return SSUtils.CheckDistance2D(checkPosition, area.position, SSUtils.GetBiggestScale2DHalf(area.lossyScale));
    }

    /// <summary>
    /// True when the player is inside areaAttack; with checkTargetInsideNotAvailableCells off, a
    /// player outside available map cells is never attackable.
    /// </summary>
    bool CheckTargetToAttack()
    {
        PlayerController player = PlayerController.Get();
        if (player == null)
            return false;

        if (!checkTargetInsideNotAvailableCells)
        {
            MapManager map = MapManager.Get();
            if (map != null && !map.PlayerIsInAvailableCell())
                return false;
        }

        if(!CheckAreaCollision(player.transform.position, areaAttack))
            return false;
        
        return true;
    }

    /// <summary>
    /// Besides answering, it marks the player as located and copies their position.
    /// </summary>
    bool CheckTargetOutOfRange()
    {
        if (!checkTargetOutOfPath)
            return false;

        if (!CheckTargetToAttack())
            return false;

        PlayerController player = PlayerController.Get();
        if (player == null)
            return false;

        targetCurrentLocaliced = true;
        targetCurrentPosition = V3.Set(player.transform.position);
        return true;
    }

    /// <summary>
    /// Each frame the yaw moves by the remaining angle difference times speed times frame time, so
    /// turning slows as it aligns: 90 degrees left, speed 2 and 0.1 s turn 18 degrees this frame.
    /// </summary>
    void UpdateTurn(Vector3 toPosition, float speed)
    {
        float angle360ToUse;
        float angleToTurn;
        float anglesToTurn;
        float anglesToTurnFinal;

        Vector3 rotation = transform.eulerAngles;

        angle360ToUse = SSUtils.GetAngleRestricted360(rotation.y);
        angleToTurn = SSUtils.GetAngleBetweenObjects(transform, toPosition).y;

        anglesToTurn = SSUtils.GetClosestAngleFinalRestricted360(angle360ToUse, angleToTurn) - angle360ToUse;
        anglesToTurnFinal = anglesToTurn * speed * GameController.GetDTWithGameSpeed();

        transform.eulerAngles = V3.SetY(transform.eulerAngles, angle360ToUse + anglesToTurnFinal);
    }

    void UpdateTurnToTarget(float speed)
    {
        // Without a located target, the enemy keeps its heading.
        if (!targetCurrentLocaliced)
            return;

        UpdateTurn(targetCurrentPosition, speed);
    }

    /// <summary>
    /// Rebuilds the grid reference and the enemy's cell, then scans four quadrants around that
    /// cell. In each quadrant it walks diagonally while cells are available, and from each diagonal
    /// cell casts a run along the column axis and one along the row axis. Every CheckCell both
    /// tests a cell and records the player if they stand in it.
    /// </summary>
    void UpdatePaths()
    {
        MapManager map = MapManager.Get();
        if (map == null)
            return;

        paths = map.pathCurrent;
        if (paths == null)
            return;

        // Updates pathsColumnCurrent and pathsRowCurrent by ref from the enemy's position.
        paths.SetCollidingCell(transform.position, ref pathsColumnCurrent, ref pathsRowCurrent, pathsDebug);

        int columnCurrent;
        int rowCurrent;
        int columnMin;
        int rowMin;
        int columnMax;
        int rowMax;
        int numHorizontalCellsMax;
        int numVerticalCellsMax;

        {
            // First quadrant: columns and rows decreasing. The diagonal goes out to half the
            // radius, and runs start at the full radius.
            int wakeUpRadiusCellsHalf = Mathf.RoundToInt(wakeUpRadiusCells * 0.5f);

            columnMin = pathsColumnCurrent - wakeUpRadiusCellsHalf;
            columnMax = pathsColumnCurrent - wakeUpRadiusCells;
            rowMin = pathsRowCurrent - wakeUpRadiusCells;
            numHorizontalCellsMax = wakeUpRadiusCells;
            numVerticalCellsMax = wakeUpRadiusCells;

            columnCurrent = pathsColumnCurrent;
            rowCurrent = pathsRowCurrent;
            // An unavailable diagonal cell ends this quadrant; nothing beyond it is scanned.
            while (columnCurrent >= columnMin)
            {
                if (!CheckCell(columnCurrent, rowCurrent))
                    break;

                int index = columnCurrent - 1;
                int checkedCount = 0;
                // A blocked cell caps every later run in this quadrant at the count reached, so
                // runs cannot pass beyond a wall's length.
                while (index >= columnMax && checkedCount < numHorizontalCellsMax)
                {
                    if (!CheckCell(index, rowCurrent))
                    {
                        numHorizontalCellsMax = checkedCount;
                        break;
                    }
                    index--;
                    checkedCount++;
                }
                // Each diagonal step pulls the run limit in by one while the start moves out by
                // one. With radius 6 on an open grid, runs from diagonal offsets 0 to 3 cover 6,
                // 4, 2 and 0 cells.
                columnMax++;

                index = rowCurrent - 1;
                checkedCount = 0;
                while (index >= rowMin && checkedCount < numVerticalCellsMax)
                {
                    if (!CheckCell(columnCurrent, index))
                    {
                        numVerticalCellsMax = checkedCount;
                        break;
                    }
                    index--;
                    checkedCount++;
                }
                rowMin++;

                columnCurrent--;
                rowCurrent--;
            }
        }

        {
            // Second quadrant: columns decreasing, rows increasing; same limits as the first.
            int wakeUpRadiusCellsHalf = Mathf.RoundToInt(wakeUpRadiusCells * 0.5f);

            columnMin = pathsColumnCurrent - wakeUpRadiusCellsHalf;
            columnMax = pathsColumnCurrent - wakeUpRadiusCells;
            rowMax = pathsRowCurrent + wakeUpRadiusCells;
            numHorizontalCellsMax = wakeUpRadiusCells;
            numVerticalCellsMax = wakeUpRadiusCells;

            columnCurrent = pathsColumnCurrent;
            rowCurrent = pathsRowCurrent;
            while (columnCurrent >= columnMin)
            {
                if (!CheckCell(columnCurrent, rowCurrent))
                    break;

                int index = columnCurrent - 1;
                int checkedCount = 0;
                while (index >= columnMax && checkedCount < numHorizontalCellsMax)
                {
                    if (!CheckCell(index, rowCurrent))
                    {
                        numHorizontalCellsMax = checkedCount;
                        break;
                    }
                    index--;
                    checkedCount++;
                }
                columnMax++;

                index = rowCurrent + 1;
                checkedCount = 0;
                while (index <= rowMax && checkedCount < numVerticalCellsMax)
                {
                    if (!CheckCell(columnCurrent, index))
                    {
                        numVerticalCellsMax = checkedCount;
                        break;
                    }
                    index++;
                    checkedCount++;
                }
                rowMax--;

                columnCurrent--;
                rowCurrent++;
            }
        }

        {
            // Third quadrant: columns increasing, rows decreasing; the bounds are mirrored, with
            // columnMin acting as the diagonal's upper column.
            int wakeUpRadiusCellsHalf = Mathf.RoundToInt(wakeUpRadiusCells * 0.5f);

            columnMin = pathsColumnCurrent + wakeUpRadiusCellsHalf;
            columnMax = pathsColumnCurrent + wakeUpRadiusCells;
            rowMin = pathsRowCurrent - wakeUpRadiusCells;
            numHorizontalCellsMax = wakeUpRadiusCells;
            numVerticalCellsMax = wakeUpRadiusCells;

            columnCurrent = pathsColumnCurrent;
            rowCurrent = pathsRowCurrent;
            while (columnCurrent <= columnMin)
            {
                if (!CheckCell(columnCurrent, rowCurrent))
                    break;

                int index = columnCurrent + 1;
                int checkedCount = 0;
                while (index <= columnMax && checkedCount < numHorizontalCellsMax)
                {
                    if (!CheckCell(index, rowCurrent))
                    {
                        numHorizontalCellsMax = checkedCount;
                        break;
                    }
                    index++;
                    checkedCount++;
                }
                columnMax--;

                index = rowCurrent - 1;
                checkedCount = 0;
                while (index >= rowMin && checkedCount < numVerticalCellsMax)
                {
                    if (!CheckCell(columnCurrent, index))
                    {
                        numVerticalCellsMax = checkedCount;
                        break;
                    }
                    index--;
                    checkedCount++;
                }
                rowMin++;

                columnCurrent++;
                rowCurrent--;
            }
        }

        {
            // Fourth quadrant: columns and rows increasing.
            int wakeUpRadiusCellsHalf = Mathf.RoundToInt(wakeUpRadiusCells * 0.5f);

            columnMin = pathsColumnCurrent + wakeUpRadiusCellsHalf;
            columnMax = pathsColumnCurrent + wakeUpRadiusCells;
            rowMax = pathsRowCurrent + wakeUpRadiusCells;
            numHorizontalCellsMax = wakeUpRadiusCells;
            numVerticalCellsMax = wakeUpRadiusCells;

            columnCurrent = pathsColumnCurrent;
            rowCurrent = pathsRowCurrent;
            while (columnCurrent <= columnMin)
            {
                if (!CheckCell(columnCurrent, rowCurrent))
                    break;

                int index = columnCurrent + 1;
                int checkedCount = 0;
                while (index <= columnMax && checkedCount < numHorizontalCellsMax)
                {
                    if (!CheckCell(index, rowCurrent))
                    {
                        numHorizontalCellsMax = checkedCount;
                        break;
                    }
                    index++;
                    checkedCount++;
                }
                columnMax--;

                index = rowCurrent + 1;
                checkedCount = 0;
                while (index <= rowMax && checkedCount < numVerticalCellsMax)
                {
                    if (!CheckCell(columnCurrent, index))
                    {
                        numVerticalCellsMax = checkedCount;
                        break;
                    }
                    index++;
                    checkedCount++;
                }
                rowMax--;

                columnCurrent++;
                rowCurrent++;
            }
        }
    }

    /// <summary>
    /// Returns whether the cell is available on the current grid; as a side effect it locates the
    /// player when the map reports them in that cell. Unavailable cells are never searched for the
    /// player, and a missing map stops the scan.
    /// </summary>
    bool CheckCell(int column, int row)
    {
        if (paths == null)
            return false;

        if (!paths.CellIsAvailable(column, row))
            return false;

        MapManager map = MapManager.Get();
        if (map == null)
            return false;

        Transform targetLocationForCheck = map.GetPlayerLocationIfIsInCell(column, row, checkTargetInsideNotAvailableCells);
        if (targetLocationForCheck != null)
        {
            targetCurrentPosition = V3.Set(targetLocationForCheck.transform.position);
            if (!targetCurrentLocaliced)
                targetCurrentLocaliced = true;
        }

        if (pathsDebug)
        {
            paths.TurnOnCellDebug(column, row, true);
        }

        return true;
    }

    /// <summary>
    /// Reacts to a newly located target: attack if already in range; otherwise warn, unless there
    /// is no warning clip or the single allowed warning was already given, in which case run at
    /// once.
    /// </summary>
    void Warning()
    {
        if (CheckTargetToAttack())
        {
            SetState(State.Attack);
            return;
        }

        if (animationWarning == null || (warningOnlyOnce && warningFirstGived))
            SetState(State.Run);
        else
            SetState(State.Warning);
    }

    void RunToCurrentTarget()
    {
        SetState(State.Run);
    }

    bool GetInterpolatedValue(ref RangeInt originalValues, RangeInt restrictingValues)
    {
        if (originalValues.min >= restrictingValues.max)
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
    /// Gives each AnimationsWithShooters the previous frame's clip time, then stores the current
    /// time for the next call.
    /// </summary>
    void UpdateAnimationSounds()
    {
        for (int u = 0; u < animationsUpgrades.Length; u++)
        {
            animationsUpgrades[u].Update(animator, animationTimePrevious, transform, transform);
        }
        animationTimePrevious = animator[animator.clip.name].time;
    }

    /// <summary>
    /// Without a presentation clip the enemy goes straight to the nearest circuit step.
    /// </summary>
    public override void WakeUp()
    {
        if (animationPresentation == null)
        {
            LookForCircuit();
        }
        else
        {
            SetState(State.Presenting);
        }
    }

    /// <summary>
    /// Idle clears the target and stops the sound; Update then stays inert until WakeUp.
    /// </summary>
    public override void Sleep()
    {
        SetState(State.Idle);
    }
}
