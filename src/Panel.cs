/*
 * Switches between RenderersWithFade pages. ChangeContentTo starts the current page disappearing
 * and records the target in contentIndexNext. Each frame, UpdateContent waits until the current
 * page is no longer disappearing. It then makes the next page appear if it is not alive, and once
 * that page is alive and no longer appearing, makes it current.
 */
using UnityEngine;

public class Panel : BasicObject 
{
	public RenderersWithFade[] content;
	public int contentIndexCurrent;
	public int contentIndexNext;

	void Start() 
	{	
		StartBase();
	}

	void Update() 
	{
		if (!UpdateBase())
			return;

		UpdateContent();
	}

	bool CheckContentIndex(int index)
	{
		if (index < 0)
			return false;
		if (index >= this.content.Length)
			return false;

		return true;
	}

	bool CheckContentIndex()
	{
		return CheckContentIndex(this.contentIndexCurrent);
	}

	void UpdateContent()
	{
		if (!CheckContentIndex())
			return;

		if (this.contentIndexCurrent == this.contentIndexNext)
			return;

		if (!CheckContentIndex(this.contentIndexNext))
			return;

		// Example: switching from page 0 to page 2 waits here while page 0 fades out. Page 2 is
		// told to appear, and becomes current only on a later frame when it is alive and no longer
		// appearing.
		if (this.content[this.contentIndexCurrent].IsDeappearing())
			return;

		if (!this.content[this.contentIndexNext].IsAppearing())
		{
			if (!this.content[this.contentIndexNext].IsAlive())
				this.content[this.contentIndexNext].Appear();
			else
				this.contentIndexCurrent = this.contentIndexNext;
		}
	}

	public void ChangeContentCurrentState(bool on)
	{
		if (!CheckContentIndex())
			return;

		// Acts on contentIndexNext, the page the panel shows or is changing to, so it is checked
		// too, as UpdateContent checks it.
		if (!CheckContentIndex(this.contentIndexNext))
			return;

		if (on)
		{
			this.content[this.contentIndexNext].Appear();
		}
		else
		{
			this.content[this.contentIndexNext].Disappear();
		}
	}

	public void ChangeContentTo(int index)
	{
		if (!CheckContentIndex(index))
			return;

		// Asking for the current page returns here even while a different page is pending, so that
		// switch still goes on.
		if (index == this.contentIndexCurrent)
			return;
		
		this.content[this.contentIndexCurrent].Disappear();
		this.contentIndexNext = index;
		
		// If the current page has already gone, the target appears at once instead of waiting for
		// UpdateContent.
		if (!this.content[this.contentIndexCurrent].IsAlive())
			this.content[this.contentIndexNext].Appear();
	}
}
