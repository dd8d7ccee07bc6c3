/*
 * Turns a world object into a pickup source. PickupItem spawns a copy of the item prefab linked
 * back to this interactive, may unregister the interactive, destroys linked objects and stops
 * checking. DestroyInteractiveItem records the pickup in InteractiveManager by group and id.
 */
using UnityEngine;

public class InteractiveItem : Interactive 
{
	[System.Serializable]
	public class PickupType
	{
		public enum Group
		{
			Menus,
			Notes,
			Tools,
			Collectibles
		}

		public Group group;
		public int id;
	}
	
	public ItemBase item;
	public InteractiveItem.PickupType pickupType;
	public GameObject[] objectsToDestroyWhenPickup;
	public Action whenSaveOnInventory;
	public ActionsGroup whenSaveOnInventoryActions;
	public Shooter.Group whenSaveOnInventoryShooters;
	public bool stayAliveAfterPickup;
	public bool stayCheckingAfterPickup;

	// Use this for initialization
	void Start () 
	{
		StartInteractiveBase();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (UpdateInteractiveBase()) 
		{

		}

	}

	public ItemBase PickupItem()
	{
		if (item == null) 
		{
			return null;
		}

		ItemBase newItem = Instantiate(item, transform.position, transform.rotation) as ItemBase;
		newItem.originalInteractive = this;
		
		if (!stayAliveAfterPickup) 
		{
			InteractiveManager.Remove(this);
		}
	
		for(int i=0; i < objectsToDestroyWhenPickup.Length; i++)
		{
			if (objectsToDestroyWhenPickup[i] == null) 
			{
				continue;
			}
				
			Destroy(objectsToDestroyWhenPickup[i]);
			// Slots are nulled so that a later pickup skips objects already destroyed.
			objectsToDestroyWhenPickup[i] = null;
		}

		if (!stayCheckingAfterPickup) 
		{
			checking = false;
		}

		return newItem;
	}

	public void SaveOnInventory()
	{
		whenSaveOnInventory.Make();
		whenSaveOnInventoryActions.Make();
		whenSaveOnInventoryShooters.Shoot();
	}

	public void DestroyInteractiveItem()
	{
		// Destroys the object directly when the manager is missing or reports that the item did
		// not end up null.
		if (!InteractiveManager.DeletePickupedInteractiveItem(this)) 
		{
			DestroyBasicObject();
		}
	}
}
