using UnityEngine;

/// <summary>
/// Picks the SSUtils tween named by an InterpolationType.
/// </summary>
public static class Interpolation
{
	public static float GetValue(InterpolationType type, float time, float start, float end, float duration)
	{
		switch (type)
		{
			case InterpolationType.Acceleration:
				return SSUtils.AccelerationTween(time, start, end, duration);
			case InterpolationType.Decceleration:
				return SSUtils.DeccelerationTween(time, start, end, duration);
		}

		return SSUtils.LinearTween(time, start, end, duration);
	}

	/// <summary>
	/// Each axis is tweened on its own with the same style.
	/// </summary>
	public static Vector3 GetValue(InterpolationType type, float time, Vector3 start, Vector3 end, float duration)
	{
		return V3.SetXYZ(
			GetValue(type, time, start.x, end.x, duration),
			GetValue(type, time, start.y, end.y, duration),
			GetValue(type, time, start.z, end.z, duration));
	}
}
