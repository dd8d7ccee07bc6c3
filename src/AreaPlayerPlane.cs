using UnityEngine;

/// <summary>
/// Defines a plane area just for player.
/// </summary>

public class AreaPlayerPlane : AreaPlayerBase 
{
	public Side side;						// Defines what side will the character's collider will cross when all player collider cross the area's plane.
	
	private void Start()
	{
		StartAreaPlayerBase();
	}
	
	private void Update()
	{
		if(!UpdateAreaPlayerBase()) return;
				
		if(!addedToManager)
		if(AreaManager.AddAreaPlayer(this))
		{
			addedToManager = true;
		}
	}
	
	/// <summary>
	/// Check the specified player controller.
	/// </summary>
	/// <returns>
	/// The check.
	/// </returns>
	/// <param name='playerController'>
	/// Player controller.
	/// </param>
	public override bool Check(PlayerController playerController)
	{
		if(!base.Check(playerController)) return false;
		
		switch(checkType)
		{
		
		case CheckType.Base:
			
			// Base mode tests the controller against the plane and says whether only the bottom or
			// only the top side counts; Both passes neither flag.
			if(!SSUtils.CheckAreaWithCharacterController(transform, playerController.controller, side == Side.Bottom, side == Side.Top)) return false;
		
			break;
			
		case CheckType.Eyes:
			
			Cameras cameras = Cameras.Get();
			if(cameras == null) return false;
			
			if(!SSUtils.CheckAreaWithCharacterController(transform, playerController.controller)) return false;
			
			// Eyes mode compares camera height with the plane: Bottom needs the camera at or below
			// it, Top strictly above, and Both accepts either.
			if(side == Side.Bottom)
			{
				if(cameras.transform.position.y > transform.position.y) return false;
			}
			else if(side == Side.Top)
			{
				if(cameras.transform.position.y <= transform.position.y) return false;
			}
			
			break;
			
			// Unknown check types never match.
			default: return false;
		}

		// Modifiers run only when the side test passes.
		CheckBaseModifiers();
		
		return true;
	}

	/// <summary>
	/// Side of plane. It sets if will execute the code on a determinate side of plane. (if target position is below, above or both of the his plane).
	/// </summary>
	public enum Side
	{
		Bottom						= 0,
		Top							= 1,
		Both						= 2
	}
}
