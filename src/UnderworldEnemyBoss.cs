/*
 * Moves a boss character through a chain of circuits, linked by index. Each circuit can walk or
 * turn toward a path cell, wait a random duration, play an animation and fire timed actions and
 * shooters. Each frame Update fades the renderers by player distance, advances the circuit timer
 * and ends the circuit when its duration runs out, the boss reaches the arrival area or its
 * animation ends. Ending a circuit starts the one named by its nextCircuitIndex. WakeUp enters
 * InCircuit and Sleep enters Idle, starting or stopping the looping exploring sound.
 */
using UnityEngine;

public class UnderworldEnemyBoss : Character
{
    [System.Serializable]
    public class Circuit
    {
        [System.Serializable]
        public class ActionsOverTime
        {
            public ActionsGroup    actions;
            public Shooter.Group   shooters;

            public float workAt = 1;

            /// <summary>
            /// Fires once, on the frame the circuit timer crosses workAt. With workAt 1, a frame
            /// going from 0.98 to 1.01 fires, and the next frame, starting at 1.01, does not.
            /// </summary>
            public void Check(float timePrevious, float timeCurrent)
            {
                if (timePrevious <= workAt && timeCurrent > workAt)
                {
                    actions.Make();
                    shooters.Shoot();
                }
            }
        }

        public PathCell       location;
        public bool           useDuration;
        /// <summary>
        /// Drawn once per start by StartStateTimer, but only ends the circuit when useDuration is
        /// set.
        /// </summary>
        public RangeFloat     duration;
        public AnimationClip  specificAnimation;
        public bool           checkIfAnimationEnds;
        public ActionsOverTime[] actionsOverTime;
        /// <summary>
        /// Index into the owner's circuits array, started when this circuit ends. It must be a
        /// valid index.
        /// </summary>
        public int            nextCircuitIndex;

        /// <summary>
        /// When false, the boss only turns toward location, but reaching the arrival area still
        /// ends the circuit.
        /// </summary>
        public bool           gotoLocation = true;

        public void Update(float timePrevious, float timeCurrent)
        {
            /// Execute shooters and actions that match this duration
            foreach (var actionsOverTime in actionsOverTime)
                actionsOverTime.Check(timePrevious, timeCurrent);
        }
    }

    public enum State
    {
        Freeze,
        Idle,
        InCircuit
    }

    public Circuit[]      circuits;
    public Sound          exploringSound;

    public Transform      areaWalkArrive;
    public Transform      areaPlayerCollisionMin;
    public Transform      areaPlayerCollisionMax;
    public Transform      areaPlayerClose;

    public AnimationClip  animationFreeze;
    public AnimationClip  animationIdle;
    public AnimationClip  animationWalk;

    public AnimationsWithShooters[] animationsUpgrades;

    /// <summary>
    /// Seconds needed per meter of walking. The default 0.625 makes a 4 m leg take 2.5 s.
    /// </summary>
    public float          timeToMoveOneMeter = 10*0.0625f;

    /// <summary>
    /// Share of the remaining angle turned per second of game-speed time.
    /// </summary>
    public float          turnSpeed = 6;

    public float          areaPlayerCollisionMinOpacy = 0.125f;
    public float          areaPlayerCollisionMaxOpacy = 0.875f;///Setting this to "1" will disabled the use of renderers

    ///State stuff
    public State          state;
    /// <summary>
    /// Timer of the running circuit. It resets to zero at each circuit start, and stateTimePrevious
    /// keeps last frame's value so the timed actions see the crossed interval.
    /// </summary>
    public float          stateTimeCurrent;
    public float          stateTimePrevious;
    public float          stateTimeEnd;
    public int            circuitCurrentIndex;
    public Vector3        circuitPreviousPosition;

    public bool           initialized;
    public bool           circuitDebug;

    ///---
    public Sound          exploringSoundCurrent;

    /// <summary>
    /// Depth of nested skips inside StartCircuit, used to cap how many walk legs are jumped in one
    /// call.
    /// </summary>
    private int           circuitsSkipped;

    private void Start()
    {
        StartCharacter();

        // Start and Update share this guard, so Freeze is set only once, whichever of them runs
        // first.
        if(!initialized)
        {
            SetState(State.Freeze);
            initialized = true;
        }

        ResetVariables();
    }

    private void Update()
    {
        ///Updating is infinite, even if the character exited, so the circuits aren't dependant of the camera scope.
        if(!UpdateCharacter())
            return;

        ///
        ///Check if initialized first time before reset, some weird bug, start function called later
        ///
        if(!initialized)
        {
            SetState(State.Freeze);
            initialized = true;
        }

        ///
        ///Change renders
        ///
        var playerController = PlayerController.Get();
        if(playerController != null)
        {
            var distance = Vector3.Distance(playerController.transform.position, transform.position);

            // Each area's radius is half its biggest XZ scale.
            var areaPlayerCollisionMinMeters = SSUtils.GetBiggestScale2DHalf(areaPlayerCollisionMin.lossyScale);
            var areaPlayerCollisionMaxMeters = SSUtils.GetBiggestScale2DHalf(areaPlayerCollisionMax.lossyScale);

            float newOpacy;
            // Opacity follows the distance between the two radii. With radii 2 and 6, a distance
            // of 4 is halfway across, which linear interpolation turns into 0.5 with the default
            // opacities.
            if(distance >= areaPlayerCollisionMaxMeters)
                newOpacy = areaPlayerCollisionMaxOpacy;
            else if(distance < areaPlayerCollisionMinMeters)
                newOpacy = areaPlayerCollisionMinOpacy;
            else
                newOpacy = Interpolation.GetValue(InterpolationType.Linear, distance - areaPlayerCollisionMinMeters, areaPlayerCollisionMinOpacy, areaPlayerCollisionMaxOpacy, areaPlayerCollisionMaxMeters - areaPlayerCollisionMinMeters);

            Renderers.SetRenderersOpacy(transform, newOpacy);
        }

        ///
        ///Things to update depending in the current state
        ///
        switch(state)
        {
            // Freeze skips animation sounds and the circuit, and also leaves stateTimePrevious
            // unchanged.
            case State.Freeze: 
                return;
        }

        UpdateAnimationSounds();

        switch(state)
        {
            case State.InCircuit:
                // Restarts the exploring sound each frame if it was never started or was cleared
                // by ResetVariables.
                CheckAndPlaySoundEffects();
                ///Check the current circuit
                var circuit = circuits[circuitCurrentIndex];
                // A null entry stops the timer here, so the boss waits on that circuit.
                if(circuit == null)
                    break;
                ///Update circuit timer
                stateTimeCurrent += GameController.GetDT();

                ///Let the circuit update variables
                circuit.Update(stateTimePrevious, stateTimeCurrent);

                // Duration is checked before movement, so a timed circuit ends even while it is
                // still walking.
                if(circuit.useDuration && stateTimeCurrent >= stateTimeEnd)
                {
                    EndCurrentCircuit();
                    break;
                }
                
                if(circuit.location != null)
                {
                     if(circuitDebug)
                        circuit.location.TurnDebug(true);

                    var finalPosition = circuit.location.transform.position;

                    // Arrival is tested before moving, for a leg that starts inside the area, and
                    // again after moving, so the circuit ends on the frame the step lands inside.
                    if(CheckAreaCollision(finalPosition, areaWalkArrive))
                    {
                        EndCurrentCircuit();
                        break;
                    }

                    UpdateTurn(finalPosition, turnSpeed);

                    if(circuit.gotoLocation)
                    {
                        // dist is the leg's duration in seconds, not meters. Movement interpolates
                        // from the start position captured in StartCircuit, giving a straight line
                        // over time. For 4 m at 0.625 s, the boss is halfway at 1.25 s.
                        var dist = Vector3.Distance(circuitPreviousPosition, finalPosition) * timeToMoveOneMeter;
                        transform.position = V3.SetXZ(transform.position,
                            Interpolation.GetValue(InterpolationType.Linear, stateTimeCurrent, circuitPreviousPosition.x, finalPosition.x, dist),
                            Interpolation.GetValue(InterpolationType.Linear, stateTimeCurrent, circuitPreviousPosition.z, finalPosition.z, dist));
                    }

                    if(CheckAreaCollision(finalPosition, areaWalkArrive))
                    {
                        EndCurrentCircuit();
                        break;
                    }

                    if(circuitDebug)
                        circuit.location.TurnDebug(true);
                }

                // Only checked when the circuit asks for it. This ends the circuit when the
                // animation finishes.
                if(circuit.checkIfAnimationEnds && AnimationEnds())
                    EndCurrentCircuit();
            break;
        }

        // Saved last, so the next frame's timed actions test the interval since this frame. After
        // a circuit change this becomes zero.
        stateTimePrevious = stateTimeCurrent;
    }

    private void ResetVariables()
    {
        stateTimePrevious = stateTimeCurrent;

        // Zeroes the inherited gravity value for this character.
        gravity = 0;

        exploringSoundCurrent = null;
    }

    private void SetState(State newState)
    {
        // Entering InCircuit restarts the circuit at circuitCurrentIndex, so waking resumes the
        // same circuit from time zero.
        switch(newState)
        {
            case State.Freeze:
                PlayAnimation(animationFreeze);
                CheckAndStopSoundEffects();
            break;
            case State.Idle:
                PlayAnimation(animationIdle);
                CheckAndStopSoundEffects();
            break;
            case State.InCircuit:
                StartCurrentCircuit();
                CheckAndPlaySoundEffects();
            break;
        }

        state = newState;
    }

    private void CheckAndPlaySoundEffects()
    {
        // The null check keeps repeated calls from stacking sound instances.
        if(exploringSoundCurrent == null && exploringSound != null)
            exploringSoundCurrent = AudioManager.PlaySound(exploringSound, transform, transform);
    }

    private void CheckAndStopSoundEffects()
    {
        if(exploringSoundCurrent != null)
        {
            exploringSoundCurrent.StopWithFade();
            exploringSoundCurrent = null;
        }
    }

    private void StartCircuit(int newCircuitIndex)
    {
        ///
        ///Check if player is nearby to make certain behavior
        ///
        circuitPreviousPosition = V3.Set(transform.position);
        circuitCurrentIndex     = newCircuitIndex;
        var newCircuit          = circuits[circuitCurrentIndex];

        // A plain walk leg has a location, no duration, no animation check and no timed actions.
        // When the player is outside areaPlayerClose, that leg is done at once by snapping to its
        // target, and the next circuit starts right away. This only happens when a player exists.
        // No more legs than there are circuits are skipped in one call, so a loop of plain legs
        // only comes round once and then walks its next leg.
        if(newCircuit.location != null && newCircuit.gotoLocation && !newCircuit.useDuration && !newCircuit.checkIfAnimationEnds && newCircuit.actionsOverTime.Length <= 0 && circuitsSkipped < circuits.Length)
        {
            var playerController = PlayerController.Get();
            if(playerController != null && !CheckAreaCollision(playerController.transform.position, areaPlayerClose))
            {
                var toPosition = newCircuit.location.transform.position;
                transform.position = V3.SetXZ(transform.position, toPosition.x, toPosition.z);

                circuitsSkipped++;
                StartCircuit(newCircuit.nextCircuitIndex);
                circuitsSkipped--;
                return;
            }
        }

        // Every started circuit resets the timer and draws a new end time, even when useDuration
        // is off.
        StartStateTimer(newCircuit.duration);

        // An explicit animation wins. Otherwise a walking leg plays walk, and any other circuit
        // plays idle.
        if(newCircuit.specificAnimation != null)
            PlayAnimation(newCircuit.specificAnimation);
        else if(newCircuit.location != null && newCircuit.gotoLocation)
            PlayAnimation(animationWalk);
        else
            PlayAnimation(animationIdle);
    }

    //Get from array
    private void StartCurrentCircuit()
    {
        StartCircuit(circuitCurrentIndex);
    }

    //Get from array
    private void EndCurrentCircuit()
    {
        // The current circuit picks the next one, so the chain follows nextCircuitIndex links,
        // possibly in a loop.
        StartCircuit(circuits[circuitCurrentIndex].nextCircuitIndex);
    }

    private void StartStateTimer(RangeFloat duration)
    {
         stateTimeCurrent = 0;
         stateTimeEnd     = duration.GetRandomVal();
    }

    private bool CheckAreaCollision(Vector3 checkPosition, Transform area)
    {
        if(area == null) return false;
        // Circle test in the XZ plane against the area's half-scale radius. A missing area never
        // counts as a hit.
        return SSUtils.CheckDistance2D(checkPosition, area.position, SSUtils.GetBiggestScale2DHalf(area.lossyScale));
    }

    private void UpdateTurn(Vector3 toPosition, float speed)
    {
        var actualAngles = transform.eulerAngles;
        var current = SSUtils.GetAngleRestricted360(actualAngles.y);
        var inWant  = SSUtils.GetAngleBetweenObjects(transform, toPosition).y;

        // diff is measured to the equivalent target angle that the helper picks, so the boss turns
        // the short way.
        var diff = SSUtils.GetClosestAngleFinalRestricted360(current, inWant) - current;
        // Eases toward the target. With speed 6 at 60 frames per second, each frame turns about
        // 10% of the remaining angle.
        var addVal = diff * speed * GameController.GetDTWithGameSpeed();

        transform.eulerAngles = V3.SetY(transform.eulerAngles, current + addVal);
    }

    /// <summary>
    /// Clamps originalValues into restrictingValues and returns false when they do not overlap. For
    /// 2..8 against 5..10 it becomes 5..8 and returns true. A min equal to the restricting max is
    /// rejected, while a max equal to the restricting min is accepted.
    /// </summary>
    private bool GetInterpolatedValue(ref RangeInt originalValues, RangeInt restrictingValues)
    {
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

    private void UpdateAnimationSounds()
    {
        for(int i = 0; i < animationsUpgrades.Length; ++i)
        {
            // Each upgrade gets the previous clip time, so it can react to animation times crossed
            // since the last frame.
            animationsUpgrades[i].Update(animator, animationTimePrevious, transform, transform);
        }

        // Reads the time of the clip currently set on the animator, for the next frame's
        // comparison.
        animationTimePrevious = animator[animator.clip.name].time;
    }

    public override void WakeUp()
    {
        // Waking restarts the current circuit rather than the first one.
        SetState(State.InCircuit);
    }

    public override void Sleep()
    {
        SetState(State.Idle);
    }
}
