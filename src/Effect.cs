/*
 * Plays a timed visual effect built from steps. Each EffectStep, when worked, shows and hides
 * renderers, handles particle systems, runs actions and fires shooters. Its Stop ends what it
 * started, and IsAlive reports whether any part is still active. Effect works a start step on Show
 * and fires each timed step once as its time is crossed. On Hide it works the end step, stops
 * every step and destroys itself once no step is alive, polling each frame until then.
 */
using UnityEngine;

[System.Serializable]
public class EffectStep{
	public float timeToWork;
	public RenderersWithFade renderersToShow;
	public RenderersWithFade renderersToHide;
	public bool hideRenderersToShowWhenFinish = true;
	public ParticleSystemManagerDrop particleSystemsDrop;
	public bool checkParticleSystemsDropToFinish = true;
	public ParticleSystemManagerShow particleSystemsStartShowing;
	public bool checkParticleSystemsStartToFinish = true;
	public bool stopParticleSystemsStartWhenFinish = true;
	public ParticleSystemManagerShow particleSystemsStopShowing;
	public bool checkParticleSystemsStopToFinish = true;
	public ActionsGroup actions;
	public Shooter.Group shooters;

	public void Work(){

		if(renderersToShow != null){
			renderersToShow.Appear ();	
		}
		if(renderersToHide != null){
			renderersToHide.Disappear ();
		}
		
		particleSystemsDrop.Drop ();
		
		particleSystemsStartShowing.Start ();
		particleSystemsStopShowing.Stop ();

		actions.Make ();

		shooters.Shoot ();
	}

	public void Stop(){
		if(hideRenderersToShowWhenFinish){
			if(renderersToShow != null){
				renderersToShow.Disappear ();	
			}
		}

		if(stopParticleSystemsStartWhenFinish){
			particleSystemsStartShowing.Stop ();
		}
	}

	/// <summary>
	/// The fade groups are tested by conversion to bool, so an unset one is skipped. Particle
	/// groups count only when their check flag is on.
	/// </summary>
	public bool IsAlive(){
		if(renderersToShow && renderersToShow.IsAlive ()){
			return true;
		}

		if(renderersToHide && renderersToHide.IsAlive ()){
			return true;
		}
		if(checkParticleSystemsDropToFinish && particleSystemsDrop.IsAlive ()){
			return true;
		}

		if(checkParticleSystemsStartToFinish && particleSystemsStartShowing.IsAlive ()){
			return true;
		}
			
		if(checkParticleSystemsStopToFinish && particleSystemsStopShowing.IsAlive ()){
			return true;
		}
		
		return false;
	}
}

public class Effect : BasicObject {

	public EffectStep effectAtStart;
	public EffectStep[] effects;
	public EffectStep effectAtEnd;
	public Inputs.Updater.Group inputs;

	public bool inGameType = true;

	public bool useDuration = true;
	public float duration = 5;

	public ActionsGroup actionsWhenFinish;
	public bool timeUseGameSpeed = false;

	public enum State{
		Off, Showing, Disappearing,
	}

	public State state;

	public float timeCurrent;
	public float timePrevious;

	void Start () {
		StartBase ();
	}

	void Update () {

		// Effects with inGameType off keep running when the base update declines the frame; the
		// playing check still applies.
		if(!UpdateBase () && inGameType){
			return;
		}

		if(!ApplicationManager.Playing ()){
			return;
		}

		switch(state){
		case State.Showing:
			inputs.Update (timeCurrent);
			
			timeCurrent += GameController.GetDT(timeUseGameSpeed);

			// A step fires on the frame its time is crossed: timePrevious 0.9 and timeCurrent 1.1
			// fire a step at 1.0. Steps at or below 0 are fired in Show, and the timePrevious test
			// keeps a step at 0 from firing again.
			for(int i = 0; i < effects.Length; i ++){
				if(timeCurrent >= effects[i].timeToWork && timePrevious < effects[i].timeToWork){
					effects[i].Work ();	
				}
			}
			
			timePrevious = timeCurrent;

			if(useDuration){
				if(timeCurrent >= duration){
					Hide ();
				}
			}
			break;
		case State.Disappearing:
			if(!CheckIfIsAliveAndDestroyIfNot ()){
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Returns false when already in that state, which makes Show and Hide ignore repeats.
	/// </summary>
	bool CheckAndSetState(State newState){
		if(state == newState){
			return false;
		}
		else{
			state = newState;
			return true;
		}
	}

	bool IsAlive(){
		if(effectAtStart.IsAlive ()){
			return true;
		}
		
		if(effectAtEnd.IsAlive ()){
			return true;
		}
		
		for(int i = 0; i < effects.Length; i++){
			if(effects[i].IsAlive ()){
				return true;
			}
		}

		return false;
	}

	bool CheckIfIsAliveAndDestroyIfNot(){
		if(!IsAlive()){
			if(actionsWhenFinish != null){
				actionsWhenFinish.Make ();
			}
			DestroyBasicObject ();

			return false;
		}

		return true;
	}
	
	public void Show(){
		if(!CheckAndSetState(State.Showing)){
			return;
		}

		timeCurrent = 0;

		effectAtStart.Work ();

		for(int i = 0; i < effects.Length; i ++){
			if(effects[i].timeToWork <= 0){
				effects[i].Work ();	
			}
		}

		timePrevious = timeCurrent;
	}

	/// <summary>
	/// Returns false only when the effect was destroyed during this call. Calling it again while
	/// disappearing does nothing and returns true. The end step is worked and then stopped at once,
	/// along with every other step.
	/// </summary>
	public bool Hide(){
		if(!CheckAndSetState(State.Disappearing)){
			return true;
		}
		effectAtEnd.Work ();
		
		effectAtStart.Stop ();
		for(int i = 0; i < effects.Length; i++){
			effects[i].Stop ();
		}
		effectAtEnd.Stop ();
		
		if(!CheckIfIsAliveAndDestroyIfNot ()){
			return false;
		}

		return true;
	}

	public bool IsHidding(){
		return state == State.Disappearing;
	}
}
