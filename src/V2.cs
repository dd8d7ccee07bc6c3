using UnityEngine;

/// <summary>
/// Builds Vector2 values; each helper returns a new vector and leaves its argument as it was.
/// </summary>
public static class V2
{
	/// <summary>
	/// A copy of v, so a stored vector is never shared with its source.
	/// </summary>
	public static Vector2 Set(Vector2 v)
	{
		return new Vector2(v.x, v.y);
	}

	public static Vector2 Reset()
	{
		return new Vector2(0f, 0f);
	}

	public static Vector2 SetXY(float x, float y)
	{
		return new Vector2(x, y);
	}

	public static Vector2 AddY(Vector2 v, float y)
	{
		return new Vector2(v.x, v.y + y);
	}
}
