/*
 * Tests a Unity object treated as an upright cylinder against a character controller or a sphere,
 * working only with world-space (lossy) scale. The cylinder's height is its lossy Y scale, and its
 * radius is SSUtils.GetBiggestScale2DHalf of that scale. Each test first rejects when the vertical
 * spans do not overlap. It then requires SSUtils.CheckDistance2D to pass for the sum of both
 * horizontal radii.
 */
using UnityEngine;

class Cylinder
{
	#region Static Methods

	public static float GetBiggestScale2D( Transform cylinderTransform)
	{
		return SSUtils.GetBiggestScale2DHalf( cylinderTransform.lossyScale);
	}

	public static float GetHeight( Transform cylinderTransform)
	{
		return cylinderTransform.lossyScale.y;
	}

	public static float GetHeightHalf( Transform cylinderTransform)
	{
		return GetHeight( cylinderTransform) * 0.5f;
	}

	#endregion

	#region Collision Methods

	/// <summary>
	/// Treats the character as a column starting at its transform position and rising by controller
	/// height times its lossy Y scale. For example, a cylinder at y=0 with Y scale 2 spans -1 to 1,
	/// so a character whose feet are at y=1.5 is rejected by the first test. A null controller
	/// returns false before any transform is read.
	/// </summary>
	public static bool CheckCollisionWithCharacterController( Transform cylinderTransform, Transform chracterTransform, CharacterController chracterController)
	{
		if ( chracterController == null) return false;
		
		Vector3 cylinderPosition = cylinderTransform.position;
		float positionY = GetHeightHalf( cylinderTransform);
		Vector3 characterPosition = chracterTransform.position;
		if ( characterPosition.y > cylinderPosition.y + positionY) return false;
		// Rejects when even the top of the character column lies below the cylinder's bottom.
		if ( characterPosition.y + (chracterController.height * chracterTransform.lossyScale.y) < cylinderPosition.y - positionY) return false;
		// The horizontal reach is the cylinder radius plus the controller radius scaled by the
		// character's largest horizontal lossy scale.
		if ( !SSUtils.CheckDistance2D( cylinderPosition, characterPosition, GetBiggestScale2D( cylinderTransform) + (chracterController.radius * SSUtils.GetBiggestScale2D( chracterTransform.lossyScale))))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Uses the controller's own transform as the character transform.
	/// </summary>
	public static bool CheckCollisionWithCharacterController( Transform cylinderTransform, CharacterController chracterController)
	{
		return CheckCollisionWithCharacterController( cylinderTransform, chracterController.transform, chracterController);
	}

	/// <summary>
	/// Uses the sphere's largest horizontal half-scale as its radius both vertically and
	/// horizontally. The comparisons are strict, so touching counts as a hit: with radius 0.5 at
	/// y=1.5 and a cylinder top at y=1, the test 1.0 &gt; 1 is false, so the sphere is not
	/// rejected. A null sphere transform returns false.
	/// </summary>
	public static bool CheckCollisionWithSphere( Transform cylinderTransform, Transform sphereTransform)
	{
		if ( sphereTransform == null) return false;
		
		Vector3 cylinderPosition = cylinderTransform.position;
		float cylinderSacleX = GetBiggestScale2D( cylinderTransform);
		float cylinderSacleY = GetHeightHalf( cylinderTransform);
		Vector3 spherePosition = sphereTransform.position;
		float sphereSacleX = SSUtils.GetBiggestScale2DHalf( sphereTransform.lossyScale);
		if ( spherePosition.y - sphereSacleX > cylinderPosition.y + cylinderSacleY) return false;
		if ( spherePosition.y + sphereSacleX < cylinderPosition.y - cylinderSacleY) return false;
		if ( !SSUtils.CheckDistance2D( cylinderPosition, spherePosition, cylinderSacleX + sphereSacleX)) return false;
		
		return true;
	}

	#endregion
}
