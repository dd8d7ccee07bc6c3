using UnityEngine;

/// <summary>
/// Check point.
/// </summary>
/// 

public class CheckPoint : BasicObject 
{
	public int framesToWaitAfterCallToSaveCurrent	= 0;	// Frames left to wait before saving, counting down.
	public ActionsGroup actionsWhenIsFirstStart;			// Actions that can occur when this checkpoint is started for first time.
	public Shooter.Group shootersWhenIsFirstStart;			// Shooters that can occur when this checkpoint is started for first time.
	public ActionsGroup actionsWhenIsStart;					// Actions that can occur when this checkpoint is started at every start.
	public Shooter.Group shootersWhenIsStart;				// Shooters that can occur when this checkpoint is started at every start.
	public ActionsGroup actionsWhenSave;					// Actions that can occur when this checkpoint is saved.
	public Shooter.Group shootersWhenSave;					// Shooters that can occur when this checkpoint is saved.
	public bool saveUsingEffect;							// Use effects when save.
	public int framesToWaitAfterCallToSave					= 6;	// Frames to wait to save the character after the save function is called.

	private void Start()
	{
		StartBase();
	}
	
	private void Update()
	{
		if(!UpdateBase()) return;
		
		// Check the save operation is ok.
		if(framesToWaitAfterCallToSaveCurrent > 0)
		{
			// Counts down before trying, so with the default of 6 the save happens on the sixth
			// Update after Save.
			framesToWaitAfterCallToSaveCurrent--;
			
			CheckAndSave();
		}
	}
	
	/// <summary>
	/// Checks the status of player and saves this checkpoint.
	/// </summary>
	private void CheckAndSave()
	{
		PlayerController player = PlayerController.Get();
		// Saves only when a player exists, its inventory is idle and the wait is over; otherwise
		// the counter is held at 1 at least, so the save is retried every frame.
		if(player != null && !player.inventory.IsWorking() && framesToWaitAfterCallToSaveCurrent <= 0)
		{
			CheckPointManager.Save(this, saveUsingEffect);
			
			// Reset after save.
			if(saveUsingEffect)
			{			
				saveUsingEffect = false;
			}
		}
		else
		{
			if(framesToWaitAfterCallToSaveCurrent <= 0) framesToWaitAfterCallToSaveCurrent = 1;
		}
	}
	
	/// <summary>
	/// Call all events when loaded.
	/// </summary>
	public void Load(bool isFirstLoad)
	{
		// First-start actions and shooters run before the every-start ones.
		if(isFirstLoad)
		{
			actionsWhenIsFirstStart.Make();
			shootersWhenIsFirstStart.Shoot();
		}
		
		actionsWhenIsStart.Make();
		shootersWhenIsStart.Shoot();
		
		// Rearrange the location of the player to avoid a lost outside the terrain.
		PlayerController playerController = PlayerController.Get();
		if(playerController != null)
		{
			// Runs after the start actions, so the location is fixed after any moves they make.
			playerController.FixLocation();
		}
	}
	
	/// <summary>
	/// Save this checkpoint, so the character will sinalize it as saved.
	/// </summary>
	public void Save(bool useEffect)
	{
		// Restarts the wait even when a save is already pending; with a wait of 0 the save is
		// tried at once.
		framesToWaitAfterCallToSaveCurrent = framesToWaitAfterCallToSave;
		saveUsingEffect = useEffect;
		
		CheckAndSave();
	}
	
	/// <summary>
	/// Save the checkpoint without effect.
	/// </summary>
	public void Save()
	{
		Save(false);
	}
	
	/// <summary>
	/// Makes the work when the character is on this checkpoint, when the inputs are locked.
	/// </summary>
	public void MakeWorkWhenSave()
	{
		actionsWhenSave.Make();
		shootersWhenSave.Shoot();
	}
}
