/*
 * Draws a full-screen texture tinted with the level manager's current fade color while the level
 * is in its transition state. Start publishes this component as the shared instance that Get
 * returns.
 */
using UnityEngine;

public class Fades : MonoBehaviour
{
	public static Fades instance;
	
	public Texture fadeTexture = null;
	
	private int guiDepth = 1;
	
	public static Fades Get ()
	{
		return instance;
	}
	
	void Start ()
	{
		instance = this;
	}
	
	void OnGUI ()
	{
		if (!ApplicationManager.Playing ())
			return;
		
		LevelManager levelManager = LevelManager.Get ();
		if (levelManager == null)
			return;
		
		// Idle and plot-effect states end the pass before the GUI depth is touched.
		if (levelManager.InIdleState ())
			return;
		
		if (levelManager.InPlotEffectState ())
			return;
		
		// The earlier GUI depth is saved so it can be put back after the fade is drawn.
		int defaultGuiDepth = GUI.depth;
		
		GUI.depth = guiDepth;
		
		if (levelManager.InTransitionState ())
		{
			GUI.color = levelManager.GetCurrentFadeColor ();
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), fadeTexture);
		}
		
		GUI.depth = defaultGuiDepth;
	}
}
