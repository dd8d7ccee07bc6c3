using UnityEngine;

/// <summary>
/// Builds Vector3 values; each helper returns a new vector and leaves its argument as it was.
/// </summary>
public static class V3
{
	/// <summary>
	/// A copy of v, so a stored vector is never shared with its source.
	/// </summary>
	public static Vector3 Set(Vector3 v)
	{
		return new Vector3(v.x, v.y, v.z);
	}

	public static Vector3 Reset()
	{
		return new Vector3(0f, 0f, 0f);
	}

	public static Vector3 ResetX(Vector3 v)
	{
		return new Vector3(0f, v.y, v.z);
	}

	public static Vector3 ResetY(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	public static Vector3 ResetZ(Vector3 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	/// <summary>
	/// Keeps only y; on euler angles that keeps the yaw and clears pitch and roll.
	/// </summary>
	public static Vector3 ResetXZ(Vector3 v)
	{
		return new Vector3(0f, v.y, 0f);
	}

	public static Vector3 ResetYZ(Vector3 v)
	{
		return new Vector3(v.x, 0f, 0f);
	}

	public static Vector3 SetX(Vector3 v, float x)
	{
		return new Vector3(x, v.y, v.z);
	}

	/// <summary>
	/// Also called as an extension: v.SetY(y).
	/// </summary>
	public static Vector3 SetY(this Vector3 v, float y)
	{
		return new Vector3(v.x, y, v.z);
	}

	public static Vector3 SetZ(Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 SetXY(Vector3 v, float x, float y)
	{
		return new Vector3(x, y, v.z);
	}

	/// <summary>
	/// Also called as an extension: v.SetXZ(x, z).
	/// </summary>
	public static Vector3 SetXZ(this Vector3 v, float x, float z)
	{
		return new Vector3(x, v.y, z);
	}

	public static Vector3 SetXYZ(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}

	public static Vector3 SetXResetYZ(float x)
	{
		return new Vector3(x, 0f, 0f);
	}

	public static Vector3 SetYResetXZ(float y)
	{
		return new Vector3(0f, y, 0f);
	}

	public static Vector3 SetZResetXY(float z)
	{
		return new Vector3(0f, 0f, z);
	}

	public static Vector3 SetXYResetZ(float x, float y)
	{
		return new Vector3(x, y, 0f);
	}

	public static Vector3 SetXZResetY(float x, float z)
	{
		return new Vector3(x, 0f, z);
	}

	public static Vector3 SetYZResetX(float y, float z)
	{
		return new Vector3(0f, y, z);
	}

	public static Vector3 Add(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static Vector3 AddX(Vector3 v, float x)
	{
		return new Vector3(v.x + x, v.y, v.z);
	}

	public static Vector3 AddY(Vector3 v, float y)
	{
		return new Vector3(v.x, v.y + y, v.z);
	}

	public static Vector3 AddZ(Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, v.z + z);
	}

	public static Vector3 AddXYZ(Vector3 v, float x, float y, float z)
	{
		return new Vector3(v.x + x, v.y + y, v.z + z);
	}
}
