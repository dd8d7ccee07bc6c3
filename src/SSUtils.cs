using UnityEngine;

/// <summary>
/// Math helpers. 2D means the horizontal XZ plane with y ignored, Half means half the value,
/// angles are in degrees, and tweens take (time, start, end, duration) without clamping time.
/// </summary>
public static class SSUtils
{
	//tweens

	/// <summary>
	/// Example: time 1 of duration 2 from 0 to 1 gives 0.5.
	/// </summary>
	public static float LinearTween(float time, float start, float end, float duration)
	{
		return start + (end - start) * time / duration;
	}

	/// <summary>
	/// Starts slow and speeds up: time 1 of duration 2 from 0 to 1 gives 0.25.
	/// </summary>
	public static float AccelerationTween(float time, float start, float end, float duration)
	{
		float t = time / duration;
		return start + (end - start) * t * t;
	}

	/// <summary>
	/// Starts fast and slows down: time 1 of duration 2 from 0 to 1 gives 0.75.
	/// </summary>
	public static float DeccelerationTween(float time, float start, float end, float duration)
	{
		float t = time / duration;
		return start - (end - start) * t * (t - 2f);
	}

	//distances

	public static float GetDistance2D(Vector3 a, Vector3 b)
	{
		float x = a.x - b.x;
		float z = a.z - b.z;
		return (float)System.Math.Sqrt(x * x + z * z);
	}

	public static float GetDistance3D(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(a, b);
	}

	/// <summary>
	/// True when distance is within maxDistance, the limit included.
	/// </summary>
	public static bool CheckDistance(float distance, float maxDistance)
	{
		return distance <= maxDistance;
	}

	/// <summary>
	/// True when b lies within distance of a on the XZ plane: a point inside a horizontal circle.
	/// </summary>
	public static bool CheckDistance2D(Vector3 a, Vector3 b, float distance)
	{
		return CheckDistance(GetDistance2D(a, b), distance);
	}

	public static bool CheckDistance3D(Vector3 a, Vector3 b, float distance)
	{
		return CheckDistance(GetDistance3D(a, b), distance);
	}

	/// <summary>
	/// Two horizontal circles, each of radius half its transform's larger XZ lossy scale, overlap.
	/// </summary>
	public static bool CheckCollision2D(Transform a, Transform b)
	{
		return CheckDistance2D(a.position, b.position, GetBiggestScale2DHalf(a.lossyScale) + GetBiggestScale2DHalf(b.lossyScale));
	}

	/// <summary>
	/// The area is a horizontal plane at its position, as wide as its XZ lossy scale and turned by
	/// its yaw; the character's position (its feet) must lie over or under it. The controller goes
	/// up from its feet by height times its Y lossy scale, as in Cylinder. checkBottom also needs
	/// the whole controller at or below the plane, checkTop the whole controller above it.
	/// </summary>
	public static bool CheckAreaWithCharacterController(Transform area, CharacterController controller, bool checkBottom, bool checkTop)
	{
		Vector3 characterPosition = controller.transform.position;
		Vector3 areaPosition = area.position;
		Vector3 areaScale = area.lossyScale;

		Vector3 offset = Quaternion.AngleAxis(-area.eulerAngles.y, Vector3.up) * (characterPosition - areaPosition);
		if (System.Math.Abs(offset.x) > areaScale.x * 0.5f) return false;
		if (System.Math.Abs(offset.z) > areaScale.z * 0.5f) return false;

		float characterTop = characterPosition.y + controller.height * controller.transform.lossyScale.y;
		if (checkBottom && characterTop > areaPosition.y) return false;
		if (checkTop && characterPosition.y <= areaPosition.y) return false;

		return true;
	}

	/// <summary>
	/// Only the plane's footprint is tested, at any height.
	/// </summary>
	public static bool CheckAreaWithCharacterController(Transform area, CharacterController controller)
	{
		return CheckAreaWithCharacterController(area, controller, false, false);
	}

	//scales and values

	public static float GetBiggestScale2D(Vector3 scale)
	{
		return scale.x > scale.z ? scale.x : scale.z;
	}

	public static float GetBiggestScale2DHalf(Vector3 scale)
	{
		return GetBiggestScale2D(scale) * 0.5f;
	}

	public static float GetBiggestScale3D(Vector3 scale)
	{
		float biggest = GetBiggestScale2D(scale);
		return scale.y > biggest ? scale.y : biggest;
	}

	public static float GetBiggestScale3DHalf(Vector3 scale)
	{
		return GetBiggestScale3D(scale) * 0.5f;
	}

	public static float GetAverageValue(Vector3 v)
	{
		return (v.x + v.y + v.z) / 3f;
	}

	/// <summary>
	/// The range squared: a range of 3 gives 9.
	/// </summary>
	public static float GetRangeQuad(float range)
	{
		return range * range;
	}

	/// <summary>
	/// min + (max - min) at percent out of 100: 50 from 0 to 0.8 gives 0.4.
	/// </summary>
	public static float GetPercentValue(float percent, float min, float max)
	{
		return min + (max - min) * percent / 100f;
	}

	/// <summary>
	/// True with percent chances out of 100: 50 is true half of the time, 0 never, 100 always.
	/// </summary>
	public static bool PercentChancesAcert(int percent)
	{
		return Random.Range(0, 100) < percent;
	}

	//angles

	/// <summary>
	/// Into 0 to 360, 360 excluded: -10 becomes 350 and 370 becomes 10.
	/// </summary>
	public static float GetAngleRestricted360(float angle)
	{
		angle = angle % 360f;
		if (angle < 0f)
		{
			angle += 360f;
		}
		if (angle >= 360f)
		{
			angle -= 360f;
		}
		return angle;
	}

	public static Vector2 GetAngleRestricted360(Vector2 angles)
	{
		return new Vector2(GetAngleRestricted360(angles.x), GetAngleRestricted360(angles.y));
	}

	/// <summary>
	/// Into -180 to 180, -180 excluded: 350 becomes -10.
	/// </summary>
	public static float GetAngleRestricted180Sides(float angle)
	{
		angle = GetAngleRestricted360(angle);
		if (angle > 180f)
		{
			angle -= 360f;
		}
		return angle;
	}

	public static Vector2 GetAngleRestricted180Sides(Vector2 angles)
	{
		return new Vector2(GetAngleRestricted180Sides(angles.x), GetAngleRestricted180Sides(angles.y));
	}

	/// <summary>
	/// The turn of target nearest to current, so (result - current) is the shortest signed turn:
	/// from 350 to 10 it gives 370.
	/// </summary>
	public static float GetClosestAngleFinalRestricted360(float current, float target)
	{
		return current + GetAngleRestricted180Sides(target - current);
	}

	/// <summary>
	/// The turn of angle nearest to reference: 350 near 0 gives -10.
	/// </summary>
	public static float GetClosestAngleStartRestricted360(float angle, float reference)
	{
		return reference + GetAngleRestricted180Sides(angle - reference);
	}

	/// <summary>
	/// Euler angles, in 0 to 360, of a look from the transform's position to toPosition: x the
	/// pitch (positive looks down), y the yaw, z no roll.
	/// </summary>
	public static Vector3 GetAngleBetweenObjects(Transform from, Vector3 toPosition)
	{
		Vector3 direction = toPosition - from.position;
		double horizontal = System.Math.Sqrt(direction.x * direction.x + direction.z * direction.z);
		float yaw = (float)(System.Math.Atan2(direction.x, direction.z) * 180.0 / System.Math.PI);
		float pitch = (float)(-System.Math.Atan2(direction.y, horizontal) * 180.0 / System.Math.PI);
		return new Vector3(GetAngleRestricted360(pitch), GetAngleRestricted360(yaw), 0f);
	}

	/// <summary>
	/// The shortest signed turn on each axis between two sets of euler angles: 350 and 10 are 20
	/// apart.
	/// </summary>
	public static Vector3 GetAngleDistance(Vector3 a, Vector3 b)
	{
		return new Vector3(GetAngleRestricted180Sides(b.x - a.x), GetAngleRestricted180Sides(b.y - a.y), GetAngleRestricted180Sides(b.z - a.z));
	}
}

// The author's helper namespace, named by PlayerController's using; the helpers themselves live
// in the global namespace.
namespace SS
{
}
