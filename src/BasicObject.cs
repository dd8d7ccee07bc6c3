/*
 * Base class for the grid and panel components. Each subclass calls StartBase from Start and
 * UpdateBase from Update, and does its own work only when UpdateBase returns true. ownActivated
 * holds the wanted active state, and CheckOwnActiveState brings the GameObject's activeSelf into
 * line with it. When reference is set, activate, deactivate and destroy requests are passed on to
 * that object instead of acting here.
 */
using UnityEngine;

public class BasicObject : MonoBehaviour 
{
	public ShowRenders showRender;

	public DebugRender debugRender;

	public BasicObject reference;

	public bool ownActivated = true;
	public bool ownUpdate = true;
	public bool updateOnlyWhenGameIsPlaying = true;

	void CheckOwnActiveState()
	{
		if (this.ownActivated)
		{
			if (!this.gameObject.activeSelf)
			{
				GameObjectTools.SetActive(this.gameObject, true);

				// Deactivates, once more, any active child flagged off. GetComponentsInChildren
				// skips inactive objects by default and includes this object's own component,
				// which is skipped because its flag is true.
				BasicObject[] childrenComponents = this.gameObject.GetComponentsInChildren<BasicObject>();
				foreach (BasicObject childComponent in childrenComponents)
				{
					if (!childComponent.ownActivated)
					{
						childComponent.OwnDeactivate();
					}
				}
			}
		}
		else if (this.gameObject.activeSelf)
		{
			GameObjectTools.SetActive(this.gameObject, false);
		}
	}

	protected void StartBase()
	{
		this.showRender.Start();
		this.debugRender.Start();
	}

	/// <summary>
	/// Returns false while the game is not playing, if the object is limited to play time. It also
	/// returns false when the object ends up inactive after syncing its flag. Otherwise it returns
	/// ownUpdate.
	/// </summary>
	protected bool UpdateBase()
	{
		if (!GameController.IsPlaying() && this.updateOnlyWhenGameIsPlaying)
		{
			return false;
		}

		// Syncs before reading activeSelf, so a cleared ownActivated stops the subclass update in
		// the same frame.
		CheckOwnActiveState();

		// false check activated; else check ownUpdate
		if (!this.gameObject.activeSelf)
			return false;

		return this.ownUpdate;
	}

	public void OwnActivate()
	{
		if (this.reference != null)
		{
			this.reference.OwnActivate();
		}
		else
		{
			this.ownActivated = true;
			CheckOwnActiveState();
		}
	}

	public void OwnDeactivate()
	{
		if (this.reference != null)
		{
			this.reference.OwnDeactivate();
		}
		else
		{
			this.ownActivated = false;
			CheckOwnActiveState();
		}
	}

	public void DestroyBasicObject()
	{
		if (this.reference != null)
		{
			this.reference.DestroyBasicObject();
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
}
