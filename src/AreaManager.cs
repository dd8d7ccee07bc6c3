using UnityEngine;

/// <summary>
/// Class responsible to control common functions to all areas. All of them are static to avoid another instance is created when the scene is loaded.
/// </summary>

public class AreaManager : MonoBehaviour 
{
	private static AreaManager instance;		// Reference to this class. Static to avoid another instance is created when the scene is loaded.

	public AreaPlayerBase[] areasPlayer;		// Areas that will be used to search the player's collision.
	
	/// <summary>
	/// Gets an instance of AreaManager.
	/// </summary>
	/// <returns>
	/// The instance of AreaManager.
	/// </returns>
	public static AreaManager Get()
	{
		// Null until some AreaManager's Start has run.
		return instance;
	}
	
	/// <summary>
	/// Adds a new member of type AreaPlayer.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if contains any AreaManager, <c>false</c> otherwise.
	/// </returns>
	/// <param name='newArea'>
	/// New area player.
	/// </param>
	public static bool AddAreaPlayer(AreaPlayerBase newArea)
	{
		// False tells the caller to try again; areas call this every Update until it succeeds.
		if(instance == null) return false;
		
		instance.AddAreaPlayerMember(newArea);
		
		return true;
	}
	
	/// <summary>
	/// Removes the specified Area, regardless of its type.
	/// </summary>
	/// <param name='areaToRemove'>
	/// Area to remove.
	/// </param>
	public static bool Remove(Area areaToRemove)
	{
		if(instance == null) return false;
		
		instance.RemoveMember(areaToRemove);
		
		return true;
	}
	
	/// <summary>
	/// Checks and gets the area player then return.
	/// </summary>
	/// <returns>
	/// The area player.
	/// </returns>
	/// <param name='playerController'>
	/// The Player controller.
	/// </param>
	public static AreaPlayerBase[] CheckAndGetAreaPlayer(PlayerController playerController)
	{
		if(instance == null) return null;
		
		return  instance.CheckAndGetAreasPlayerMember(playerController);
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// Set in Start, so areas that register before it runs get false and retry on a later
		// frame; the last manager to start replaces any earlier one.
		instance = this;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{

	}
	
	/// <summary>
	/// This method is responsible to add a new member of type AreaPlayer.
	/// </summary>
	/// <param name='newArea'>
	/// New area.
	/// </param>
	public void AddAreaPlayerMember(AreaPlayerBase newArea)
	{
		// The old entries are copied into a temporary array, and the method returns early if the
		// area is already listed, so an area is never added twice.
		AreaPlayerBase[] auxAreasPlayer = new AreaPlayerBase[areasPlayer != null ? areasPlayer.Length : 0];
		int i;
		for(i = 0; i < auxAreasPlayer.Length; i++)
		{
			// Checks if already exists in array.
			if(areasPlayer[i] == newArea)
			{
				return;
			}
			
			auxAreasPlayer[i] = areasPlayer[i];
		}
		
		// Sets a new size to AreaPlayer list.
		areasPlayer = new AreaPlayerBase[auxAreasPlayer.Length + 1];
		
		for(i = 0; i < auxAreasPlayer.Length; i++)
		{
			areasPlayer[i] = auxAreasPlayer[i];
		}
		
		// After the loop i equals the old length, which is the new last slot.
		areasPlayer[i] = newArea;
	}
	
	/// <summary>
	/// This method is responsible to remove any type of members, but only if its type match with one of the arrays parameters.
	/// </summary>
	/// <param name='areaToRemove'>
	/// Area to remove.
	/// </param>
	public void RemoveMember(Area areaToRemove)
	{
		Area[] areas = null;
		if(areaToRemove is AreaPlayerBase)
		{
			areas = areasPlayer;
		}
		else
		{
			return;
		}
		if(areas == null) return;		
		if(areas.Length <= 0) return;
		
		Area[] auxAreas = new Area[areas.Length];
		int new_i = 0;
		int i;
		for(i = 0; i < auxAreas.Length; i++)
		{			
			if(areas[i] == areaToRemove) continue;
			
			auxAreas[new_i] = areas[i];
			new_i++;
		}
		
		// Sizes the array that the area was taken from.
		areasPlayer = new AreaPlayerBase[new_i];
		for(i = 0; i < areasPlayer.Length; i++)
		{
			areasPlayer[i] = auxAreas[i] as AreaPlayerBase;
		}
	}
	
	/// <summary>
	/// Checks the collision if it is inside an area. The collision is made with Player's area and the player is inside this area. If other areas and players are added, must to change some code here.
	/// </summary>
	public AreaPlayerBase[] CheckAndGetAreasPlayerMember(PlayerController playerController)
	{
		// Returns null rather than an empty array when there is no player, no area or no hit, so
		// callers must test for null.
		if(playerController == null) return null;
		
		// Search if the main player is inside an area of type AreaPlayer.
		if(areasPlayer == null) return null;
		if(areasPlayer.Length <= 0) return null;
		AreaPlayerBase area;
		AreaPlayerBase[] copyArea = null;
		for(int i = 0; i < areasPlayer.Length; i++)
		{
			area = areasPlayer[i];
			if(area == null) continue;
			// Inactive area objects are skipped even while still registered.
			if(!area.gameObject.activeSelf) continue; // Is not working?
			
			// Check also runs the area's common modifiers on a hit, so this scan changes game
			// state.
			if(!area.Check(playerController)) continue;
			
			int iCopyArea;
			// The result grows by one per hit in the order found; two hits give an array of length
			// 2.
			AreaPlayerBase[] auxCopyArea = new AreaPlayerBase[copyArea != null ? copyArea.Length : 0];
			for(iCopyArea = 0; iCopyArea < auxCopyArea.Length; iCopyArea++)
			{
				// Checks if already exists in array.
				if(copyArea[iCopyArea] == area) continue;
				
				auxCopyArea[iCopyArea] = copyArea[iCopyArea];
			}
			
			// Sets a new size to AreaPlayer list.
			copyArea = new AreaPlayerBase[auxCopyArea.Length + 1];
			
			for(iCopyArea = 0; iCopyArea < auxCopyArea.Length; iCopyArea++)
			{
				copyArea[iCopyArea] = auxCopyArea[iCopyArea];
			}
			
			// iCopyArea equals the old length here, so the hit goes into the last slot.
			copyArea[iCopyArea] = area;
		}
		
		return copyArea;
	}
}
