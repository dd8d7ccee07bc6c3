using UnityEngine;

/// <summary>
/// Defines a player cylinder collider area.
/// </summary>

public class AreaPlayerBase : Area 
{
	public CheckType checkType;					// Type of check.
	
	public PlayerController.Modifiers modifiers;	// Modifiers to player controller.
	
	protected void StartAreaPlayerBase()
	{
		StartAreaBase();
	}
	
	protected bool UpdateAreaPlayerBase()
	{
		if(!UpdateAreaBase()) return false;
			
		// Registration is retried every frame until the manager accepts it.
		if(!addedToManager)
		if(AreaManager.AddAreaPlayer(this))
		{
			addedToManager = true;
		}
		
		return true;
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
	public virtual bool Check(PlayerController playerController)
	{
		// Fails first when checking is off, then when the player is missing; subclasses add the
		// shape test.
		if(!CheckAreaBase()) return false;
		
		if(playerController == null) return false;
		
		return true;
	}
	
	/// <summary>
	/// Type of check operation.
	/// </summary>
	public enum CheckType
	{
		/// <summary>
		/// Explicit numbers keep serialized settings meaningful if the entries are reordered.
		/// </summary>
		Base							= 0,
		Eyes							= 1
	}
}
