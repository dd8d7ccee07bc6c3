using UnityEngine;

/// <summary>
/// Controls actions of save checkpoint.
/// </summary>

[System.Serializable]
public class ActionSaveCheckpoint
{
	public CheckPoint checkpoint;										// Checkpoint to save.
	public bool useEffect;												// Should use the function MakeWorkWhenSave of the checkpoint.
	
	public ActionSaveCheckpoint()
	{}
	
	/// <summary>
	/// Saves the checkpoint.
	/// </summary>
	public void Make()
	{
		if(checkpoint == null) return;
		
		// The checkpoint may wait several frames before saving, so this call does not save at
		// once.
		checkpoint.Save(useEffect);
	}
}
