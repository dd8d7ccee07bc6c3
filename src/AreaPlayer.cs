using UnityEngine;

/// <summary>
/// Defines a cylinder collider area just for player.
/// </summary>

public class AreaPlayer : AreaPlayerBase 
{
	private void Start()
	{
		StartAreaBase();
	}
	
	private void Update()
	{
		if(!UpdateAreaBase()) return;
				
		// Keeps trying to register every frame until a manager exists.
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
		
		if(!Cylinder.CheckCollisionWithCharacterController(transform, playerController.transform, playerController.GetCharacterController())) return false;
		
		// Modifiers run only when the cylinder test passes, and run again on every successful
		// check.
		CheckBaseModifiers();
		
		return true;
	}
}
