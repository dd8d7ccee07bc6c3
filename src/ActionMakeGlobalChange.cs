using UnityEngine;

/// <summary>
/// Controls actions of plot and change.
/// </summary>

[System.Serializable]
public class ActionMakeGlobalChange 
{
	public Action.Plot plotType;								// Type of change.
	public PlotEffect[] plotEffects;							// Visual/sound effects of the change. Will use a random one to the change.
	public LoaderSceneToLoad nextSceneToLoadIfChange;			// What will be loaded if the scene is changed.
	public Scene nextSceneIfChange;									// What scene will be loaded if the scene is changed.
	
	public ActionMakeGlobalChange()
	{}
	
	public void Make()
	{
		// Quitting returns right away, so effects and the scene field are ignored for QuitNow.
		if(plotType == Action.Plot.QuitNow)
		{
			ApplicationManager.Quit();
			
			Debug.Log("Quit!");
			return;
		}
		
		PlotEffect plotEffectToUse;
		// An empty effect list sends null; otherwise one is picked at random, the int upper bound
		// being exclusive so every entry can be chosen.
		if(plotEffects.Length > 0)
		{
			plotEffectToUse = plotEffects[Random.Range(0, plotEffects.Length)];
		}
		else
		{
			plotEffectToUse = null;
		}
		
		// Send the plot for the level manager.
		LevelManager.MakePlot(plotType, plotEffectToUse, nextSceneIfChange);
	}
}
