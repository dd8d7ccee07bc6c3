using UnityEngine;

/// <summary>
/// Fades the renderers under this object in and out through the alpha of their materials'
/// colour. They are switched off once fully hidden and on again when they start to appear.
/// </summary>
public class RenderersWithFade : MonoBehaviour
{
	public float appearDuration = 1f;
	public float disappearDuration = 1f;

	/// <summary>
	/// Set in the inspector to Visible or Hidden for the state at start.
	/// </summary>
	public State state = State.Hidden;
	public float opacity;

	public enum State
	{
		Hidden,
		Appearing,
		Visible,
		Disappearing
	}

	/// <summary>
	/// Awake, so a copy made by Instantiate has its opacity before an Appear or Disappear called
	/// right after; an Appear or Disappear called before Awake keeps its fade.
	/// </summary>
	void Awake()
	{
		if (this.state == State.Visible)
		{
			this.opacity = 1f;
			SetRenderersEnabled(true);
		}
		else if (this.state == State.Hidden)
		{
			this.opacity = 0f;
			SetRenderersEnabled(false);
		}

		SetRenderersOpacity();
	}

	void Update()
	{
		switch (this.state)
		{
			case State.Appearing:
				this.opacity += GameController.GetDT() / this.appearDuration;

				if (this.opacity >= 1f)
				{
					this.opacity = 1f;
					this.state = State.Visible;
				}

				SetRenderersOpacity();
				break;

			case State.Disappearing:
				this.opacity -= GameController.GetDT() / this.disappearDuration;

				if (this.opacity <= 0f)
				{
					this.opacity = 0f;
					this.state = State.Hidden;
					SetRenderersEnabled(false);
				}

				SetRenderersOpacity();
				break;
		}
	}

	/// <summary>
	/// Fades in from the current opacity; does nothing when already fully visible.
	/// </summary>
	public void Appear()
	{
		if (this.state == State.Visible)
		{
			return;
		}

		SetRenderersEnabled(true);
		this.state = State.Appearing;
	}

	/// <summary>
	/// Fades out from the current opacity; does nothing when already hidden.
	/// </summary>
	public void Disappear()
	{
		if (this.state == State.Hidden)
		{
			return;
		}

		this.state = State.Disappearing;
	}

	/// <summary>
	/// False only once fully hidden.
	/// </summary>
	public bool IsAlive()
	{
		return this.state != State.Hidden;
	}

	public bool IsAppearing()
	{
		return this.state == State.Appearing;
	}

	public bool IsDeappearing()
	{
		return this.state == State.Disappearing;
	}

	/// <summary>
	/// Includes inactive children.
	/// </summary>
	private Renderer[] GetRenderers()
	{
		return GetComponentsInChildren<Renderer>(true);
	}

	private void SetRenderersEnabled(bool on)
	{
		foreach (Renderer renderer in GetRenderers())
		{
			renderer.enabled = on;
		}
	}

	private void SetRenderersOpacity()
	{
		Renderers.SetRenderersOpacy(GetRenderers(), this.opacity);
	}
}
