using UnityEngine;

/// <summary>
/// Moves a colour from colorStart to colorEnd over duration, once forward or back and forth, and
/// writes it into the _Color of each material in materials; GetColor gives it to callers that
/// paint with it themselves.
/// </summary>
[System.Serializable]
public class ColorTransition
{
	public Color colorStart;
	public Color colorEnd;
	public float duration = 1f;
	public Material[] materials;

	private float timeCurrent;
	private bool pingPongForward = true;

	/// <summary>
	/// Back to colorStart, going forward.
	/// </summary>
	public void Start()
	{
		this.timeCurrent = 0f;
		this.pingPongForward = true;

		SetMaterialsColor();
	}

	/// <summary>
	/// Advances one frame towards colorEnd and returns true once it is there.
	/// </summary>
	public bool UpdateForward(bool useGameSpeed)
	{
		this.timeCurrent += GameController.GetDT(useGameSpeed);

		if (this.timeCurrent > this.duration)
		{
			this.timeCurrent = this.duration;
		}

		SetMaterialsColor();

		return this.timeCurrent >= this.duration;
	}

	/// <summary>
	/// While on, goes to colorEnd and back again and again; while off, goes back to colorStart and
	/// stays there.
	/// </summary>
	public void UpdatePingPong(bool on)
	{
		float dt = GameController.GetDT();

		if (on && this.pingPongForward)
		{
			this.timeCurrent += dt;

			if (this.timeCurrent >= this.duration)
			{
				this.timeCurrent = this.duration;
				this.pingPongForward = false;
			}
		}
		else
		{
			this.timeCurrent -= dt;

			if (this.timeCurrent <= 0f)
			{
				this.timeCurrent = 0f;
				this.pingPongForward = true;
			}
		}

		SetMaterialsColor();
	}

	public Color GetColor()
	{
		return new Color(
			SSUtils.LinearTween(this.timeCurrent, this.colorStart.r, this.colorEnd.r, this.duration),
			SSUtils.LinearTween(this.timeCurrent, this.colorStart.g, this.colorEnd.g, this.duration),
			SSUtils.LinearTween(this.timeCurrent, this.colorStart.b, this.colorEnd.b, this.duration),
			SSUtils.LinearTween(this.timeCurrent, this.colorStart.a, this.colorEnd.a, this.duration));
	}

	private void SetMaterialsColor()
	{
		Color color = GetColor();

		foreach (Material material in this.materials)
		{
			material.SetColor("_Color", color);
		}
	}
}
