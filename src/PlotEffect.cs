/*
 * Plays a short effect between level states and then hands a queued LevelManager.Change back to
 * the manager. LevelManager instantiates it and calls Make. Make either finishes at once or shows
 * its effects and enters Sowing. While in Sowing, Update polls every frame until no effect is
 * working, then calls MakeChange and ResetPlot and destroys or deactivates itself.
 */
using UnityEngine;

public class PlotEffect : BasicObject {
	public enum State {Off, Sowing};

	// Variables can be accesed from inspector
	// Effect.
	public Effect effect;
	public EffectSequence effectSequence;
	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	public bool loaderType;
	public bool destroyWhenFinish = true;
	// Current state
	public State state;
	public LevelManager.Change nextLevelChange;
	/// <summary>
	/// Ticking this in the inspector while Off runs Make once with Change.None, which shows the
	/// effect without changing the level.
	/// </summary>
	public bool test;


	// Mono callbacks
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateBase();
		if (!ApplicationManager.Playing())
			return;
			
		switch (state) {
			case State.Off:
				if (test) {
					Make(LevelManager.Change.None);
					test = false;
				}
				break;
			case State.Sowing:
				// Returning on completion avoids touching state after the object may have been
				// destroyed.
				if (CheckAndSetLevelState())
					return;
				break;
		}
	}
	private void SetState(State stateNew) {
		switch(stateNew) {
			case State.Off:
				break;
			case State.Sowing:
				break;
		}
		state = stateNew;
	}
	private bool EffectIsWorking() {
		// A non-null effect counts as working by itself alone. effectSequence counts only while
		// IsAlive returns true.
		if (effect != null)
			return true;
		if (effectSequence != null && effectSequence.IsAlive())
			return true;
		return false;
	}
	private bool CheckAndSetLevelState() {
		if (EffectIsWorking())
			return false;
		// With Change.None the manager's plot fields are left as they are.
		if (nextLevelChange != LevelManager.Change.None) {
			LevelManager.MakeChange(nextLevelChange);
			LevelManager.ResetPlot();
		}
		if (destroyWhenFinish)
			DestroySelf();
		else
			OwnDeactivate();
		return true;
	}
	private void DestroySelf() {
		Destroy(gameObject);
	}
	// Public functions
	public bool Make(LevelManager.Change nextLevelChangeNew) {
		// Returns false when nothing is working, after the change has already been handed back.
		// Only a true result means the effect is playing.
		nextLevelChange = nextLevelChangeNew;
		if (CheckAndSetLevelState())
			return false;
		if (effect != null)
			effect.Show();
		if (effectSequence != null)
			effectSequence.Show();
		// An unparented effect is placed under the LevelManager.
		if (transform.parent == null) {
			LevelManager levelManager = LevelManager.Get();
			if (levelManager != null)
				transform.parent = levelManager.transform;
		}
		SetState(State.Sowing);
		return true;
	}
	/// <summary>
	/// Hides both effects without changing state or handing back the change.
	/// </summary>
	public void Hide() {
		if (effect != null)
			effect.Hide();
		if (effectSequence != null)
			effectSequence.Hide();
	}
}
