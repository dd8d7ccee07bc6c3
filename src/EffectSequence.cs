/*
 * Drives a sequence of effect steps alongside an animation. Show runs start actions and, after an
 * optional timed wait, plays the animation. Each rising edge of startNewStep then shows the next
 * step's effects, until end is set or the animation stops. An optional timed wait follows, then
 * every step is hidden. The sequence ends, running its end actions, once no step has a live
 * effect.
 */
using UnityEngine;

public class EffectSequence : BasicObject {

	[System.Serializable]
	public class Step{
		public Effect[] effects;
		
		public void Show(){
			foreach(Effect e in effects){
				e.OwnActivate ();
				e.Show ();
			}
		}
		
		public void Hide(){
			foreach(Effect e in effects){
				e.Hide ();
			}
		}
		
		/// <summary>
		/// True while any listed effect reference still compares unequal to null; an empty step is
		/// never alive.
		/// </summary>
		public bool IsAlive(){
			foreach(Effect e in effects){
				if(e != null){
					return true;
				}
			}
			
			return false;
		}
	}
	public Animation animator;
	public Step[] steps;
	public float timeDurationBeforeEffects = 1;
	public float timeDurationBetweenEffects = 0.5f;
	public float timeDurationAfterEffects = 1;
	public ActionsGroup actionsAtStart;
	public ActionsGroup actionsAtEnd;
	public bool startNewStep=false;
	public bool end = false;

	public enum State{
		OffStart, OnBeforeEffects, OnEffects, OnBetweenEffects, OnAfterEffects, OffDisappearing, OffEnd
	}
	public State state = State.OffStart;
	
	public bool timeUseGameSpeed = false;

	public float timeCurrent;
	public float timeEnd;

	public int stepCurrentIndex = -1;

	public bool startNewStepPrevious = false;

	// Use this for initialization
	void Start () {
		StartBase ();
	}
	
	// Update is called once per frame
	void Update () {
		if(!UpdateBase ()){
			return;
		}

		switch (state) {
		case State.OnBeforeEffects:
			if(UpdateTimer()){
				SetState(State.OnEffects);
			}
			break;
		case State.OnEffects:
			// stepCurrentIndex starts at -1, so the first rise of startNewStep shows step 0.
			// Holding the flag true shows nothing more until it goes false and rises again.
			if(startNewStep && !startNewStepPrevious){
				stepCurrentIndex ++;
				if(stepCurrentIndex >=0 && stepCurrentIndex < steps.Length){
					steps[stepCurrentIndex].Show ();
				}
			}
			startNewStepPrevious = startNewStep;

			if(end || !animator.isPlaying){
				SetState(State.OnAfterEffects);
			}
			break;
		case State.OnAfterEffects:
			if(UpdateTimer()){
				SetState(State.OffDisappearing);
			}
			break;
		case State.OffDisappearing:
			bool someStepIstStillAlive = false;
			foreach(Step s in steps){
				if(s.IsAlive ()){
					someStepIstStillAlive = true;
					break;
				}
			}
			if(!someStepIstStillAlive){
				SetState(State.OffEnd);
			}

			break;
		}
	}

	void SetState(State newState){
		switch(newState){
		case State.OnBeforeEffects:
			StartTimer (timeDurationBeforeEffects);
			break;
		case State.OnEffects:
			animator.Play ();
			startNewStepPrevious = false;
			break;
		case State.OnAfterEffects:
			StartTimer(timeDurationAfterEffects);
			break;
		case State.OffDisappearing:
			foreach(Step s in steps){
				s.Hide ();
			}
			break;
		case State.OffEnd:
			actionsAtEnd.Make ();
			break;
		}
		
		state = newState;
	}
	
	void StartTimer(float newDuration){
		timeCurrent = 0;
		timeEnd = newDuration;
	}
	
	bool CheckTime(){
		return (timeCurrent >= timeEnd);
	}
	
	/// <summary>
	/// The time is checked before advancing, so a zero or negative duration passes on the first
	/// call. A 1 second wait with frame steps of 0.4 ends on the third call.
	/// </summary>
	bool UpdateTimer(){
		if(CheckTime ()){
			return true;
		}
		timeCurrent += GameController.GetDT (timeUseGameSpeed);
		return CheckTime ();
	}
	
	public void Show(){
		actionsAtStart.Make ();
		if(timeDurationBeforeEffects > 0){
			SetState (State.OnBeforeEffects);
		}
		else{
			SetState (State.OnEffects);
		}
	}

	/// <summary>
	/// With no after-effects wait this jumps straight to OffEnd, so the steps are not hidden.
	/// </summary>
	public void Hide(){
		if(timeDurationAfterEffects > 0){
			SetState (State.OnAfterEffects);
		}
		else{
			SetState (State.OffEnd);
		}
	}
	
	public bool IsAlive(){
		return (state != State.OffEnd);
	}
}
