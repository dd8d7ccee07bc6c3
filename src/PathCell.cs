/*
 * A grid cell with an availability type and a style. If addToManager is set, Start registers the
 * cell with that manager's specific cells and clears the field, so it is added only once.
 * TurnDebug(true) shows the debug renderer, which hides itself after debugShowingDuration seconds
 * of GameController.GetDT() time.
 */
using UnityEngine;

public class PathCell : BasicObject 
{
	public PathCellType cellType;
	public enum PathCellType
	{
		Available, Unavailable
	}

	public PathCellStyle cellStyle;
	public enum PathCellStyle
	{
		Floor, Column, Hole, Frame
	}

	public PathManager addToManager;

	public Renderer debug;
	public bool debugShowing;
	float debugShowingTimeCurrent;
	float debugShowingDuration = 0.5f;

	void Start() 
	{	
		StartBase();

		HideDebug();

		if (addToManager != null)
		{
			addToManager.AddSpecificCell(this);
			addToManager = null;
		}
	}

	void Update() 
	{
		if (!UpdateBase())
			return;

		if (debugShowing)
			if (debugShowingTimeCurrent < debugShowingDuration)
			{
				debugShowingTimeCurrent += GameController.GetDT();
				if (debugShowingTimeCurrent >= debugShowingDuration)
				{
					HideDebug();
					debugShowing = false;
				}
			}
	}

	void ShowDebug()
	{
		if (this.debug == null)
			return;

		// The timer resets only when the renderer was hidden. A cell asked every frame stays lit
		// for 0.5 s, hides, then shows again on the next call.
		if (!this.debug.enabled)
		{
			this.debug.enabled = true;
			this.debugShowing = true;
			this.debugShowingTimeCurrent = 0f;
		}
	}

	void HideDebug()
	{
		if (this.debug == null)
			return;

		if (this.debug.enabled)
		{
			this.debug.enabled = false;
			this.debugShowing = false;
		}
	}

	public void TurnDebug(bool on)
	{
		if (on)
			this.ShowDebug();
		else
			this.HideDebug();
	}
}
