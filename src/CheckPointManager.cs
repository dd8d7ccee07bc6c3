/*
 * Runs checkpoint saves, either at once or behind a full-screen fade. SaveMember stores the
 * checkpoint to save. CheckAndSave then either saves it right away or starts the SaveEffect state
 * machine. That machine is polled in Update and signals when the screen is covered, so the save
 * happens then, while OnGUI paints the fade. The static entry points reach the instance registered
 * in Start and do nothing before it exists.
 */
using UnityEngine;

public class CheckPointManager : MonoBehaviour {

	public static CheckPointManager instance;

	public CheckPoint[] record;

	public CheckPoint savingCheckpoint;
	[System.Serializable]
	public class SaveEffect{
		public ColorTransition fadeBeforeSave;
		public ColorTransition fadeAfterSave;
		public Texture fadeTexture;
		public int fadeGuiDepth = 8;
		public ActionsGroup actionsAtStart;
		public ActionsGroup actionsWhenSave;
		public ActionsGroup actionsAtEnd;
		public State state = State.Off;
		
		public enum State{
			Off, FadingOn, FadingAfterOnWait, FadingBeforeOffWait, FadingOff,
		}
		
		public void Start(){
			actionsAtStart.Make ();
			SetState (State.FadingOn);
		}
		
		public void Stop(){
			SetState (State.Off);
		}
		
		
		/// <summary>
		/// Returns true on the frame the fade-in finishes and again on the next frame, when the
		/// wait state moves on. The manager saves on the first of these and finds nothing pending
		/// on the second, because the save clears savingCheckpoint.
		/// </summary>
		public bool Update(){
			switch (state) {
			case State.FadingOn:
				if(fadeBeforeSave.UpdateForward (false)){
					actionsWhenSave.Make ();
					SetState (State.FadingAfterOnWait);
					return true;
				}
				break;
			case State.FadingAfterOnWait:
				SetState(State.FadingBeforeOffWait);
				return true;
			case State.FadingBeforeOffWait:
				SetState(State.FadingOff);
				break;
			case State.FadingOff:
				if(fadeAfterSave.UpdateForward (false)){
					actionsAtEnd.Make ();
					Stop();
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// The fade-out starts on entering FadingBeforeOffWait, so entering FadingOff later only
		/// changes the state.
		/// </summary>
		void SetState(State newState){
			switch(newState){
			case State.FadingOn:
				fadeBeforeSave.Start();
				break;
			case State.FadingBeforeOffWait:
				fadeAfterSave.Start();
				break;
			}

			state = newState;
		}

		public bool IsWorking(){
			return state != State.Off;
		}

		public void Paint(){
			if(!ApplicationManager.Playing ()){
				return;
			}

			if(!IsWorking ()){
				return;
			}

			// The depth in use is kept and restored at the end, so the fade depth applies only to
			// this drawing.
			int currentGuiDepth = GUI.depth;
			GUI.depth = fadeGuiDepth;

			switch (state) {
			case State.Off:
				break;
			case State.FadingOn:
			case State.FadingAfterOnWait:
				GUI.color = fadeBeforeSave.GetColor (); 
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
				break;
			case State.FadingBeforeOffWait:
			case State.FadingOff:
				GUI.color = fadeAfterSave.GetColor (); 
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
				break;
			}
			
			
			
			GUI.depth = currentGuiDepth;
		}
	}
	public SaveEffect savingCheckpointEffect;

	public static CheckPointManager Get(){
		return instance;
	}

	public static void Save(CheckPoint checkpoint, bool useFadeNew){
		if(instance == null){
			return;
		}

		instance.SaveMember(checkpoint, useFadeNew);
	}

	void Start(){
		instance = this;
	}

	void Update () {
		if(savingCheckpointEffect.Update ()){
			CheckAndSave(false);
		}
	}

	void OnGUI(){
		savingCheckpointEffect.Paint ();
	}

	/// <summary>
	/// With a fade, only the effect starts here, and Update calls back with useFade false once the
	/// screen is covered. Without one, the world is saved now and the pending checkpoint is
	/// cleared.
	/// </summary>
	void CheckAndSave(bool useFade){
		if(savingCheckpoint == null) {
			return;
		}
		
		if(useFade) {
			savingCheckpointEffect.Start ();
		}
		else {
			savingCheckpoint.MakeWorkWhenSave();
			GameController.SaveWorld(savingCheckpoint, savingCheckpoint.transform);
			LevelManager levelManager = LevelManager.Get ();
			if(levelManager != null){
				// The checkpoint's index in record is saved with the scene id: with record [A, B],
				// saving B stores index 1. A checkpoint missing from record saves the world but no
				// index.
				for(int i = 0; i< record.Length; i++){
					if(savingCheckpoint == record[i]){
						GameController.SaveData(false, levelManager.scene.id, i);
						break;
					}
				}
			}
			
			savingCheckpoint = null;
		}
	}

	public void SaveMember(CheckPoint checkpoint, bool useFade){
		savingCheckpoint = checkpoint;

		CheckAndSave (useFade);
	}
}
