/*
 * Keeps the scene's registry of interactives and picks the one the player has selected. Start
 * stores the single instance, and the static wrappers forward to it, returning false, null or
 * nothing while it is missing. Each check scores the registered interactives by distance to an
 * external checker transform, activates the nearest valid one and deactivates the rest. Picked-up
 * items are tracked as bool flags per pickup group, and every update during play destroys
 * registered items whose group and id are flagged.
 */
using UnityEngine;

public class InteractiveManager : MonoBehaviour 
{
	[System.Serializable]
	public class InteractiveItemsPickuped
	{
		public InteractiveItem.PickupType.Group group;
		public bool[] ids;
		
		/// <summary>
		/// Rejects other groups and ids outside the flag array. Example: with four flags, id 3 is
		/// valid and id 4 is not.
		/// </summary>
		private bool CheckInteractiveItem(InteractiveItem.PickupType.Group checkGroup, int checkId)
		{
			if (checkGroup != this.group) 
			{
				return false;
			}
			if (checkId < 0 || checkId >= ids.Length) 
			{
				return false;
			}
			return true;
		}

		public void Pickup(int checkId)
		{
			ids[checkId] = true;
		}

		public void Pickup(InteractiveItem.PickupType.Group checkGroup, int checkId)
		{
			if (!CheckInteractiveItem(checkGroup, checkId)) 
			{
				return;
			}

			Pickup(checkId);
		}

		/// <summary>
		/// True only for a valid group and id whose flag is set.
		/// </summary>
		public bool CheckToDelete(InteractiveItem.PickupType.Group checkGroup, int checkId)
		{
			if (!CheckInteractiveItem(checkGroup, checkId)) 
			{
				return false;
			}

			return ids[checkId];
		}
	}

	private static InteractiveManager instance;

	public Interactive[] interactives;

	public InteractiveManager.InteractiveItemsPickuped[] interactiveItemsPickuped;
	public InteractiveMovable[] interactiveMovables;
	public Interactive selected;

	public static InteractiveManager Get()
	{
		return instance;
	}

	public static bool Add(Interactive newInteractive)
	{
		// A false result here makes Interactive retry registration on its next update.
		if (instance == null) 
		{
			return false;
		}
		
		instance.AddMember(newInteractive); 
		return true;
	}

	public static bool Remove(Interactive interactiveToRemove)
	{
		if (instance == null) 
		{
			return false;
		}
		
		instance.RemoveMember(interactiveToRemove); 
		return true;
	}

	public static Interactive CheckAndGetInteractive(PlayerController player, Transform externalChecker)
	{
		if (instance == null) 
		{
			return null;
		}
		
		return instance.CheckAndGetInteractiveMember(player, externalChecker);
	}

	public static void DeactivateAllInteractives()
	{
		if (instance == null) 
		{
			return;
		}
		
		instance.DeactivateAllInteractivesMember();
	}

	public static Interactive GetSelected()
	{
		if (instance == null) 
		{
			return null;
		}
		
		return instance.selected;
	}

	public static void RemovePickupedInteractiveItem(int groupIndex, int idIndex)
	{
		if (instance == null) 
		{
			return;
		}
		
		instance.RemovePickupedInteractiveItemMember(groupIndex, idIndex);
	}

	public static bool DeletePickupedInteractiveItem(InteractiveItem interactiveItem)
	{
		if (instance == null) 
		{
			return false;
		}
		
		return instance.DeletePickupedInteractiveItemMember(interactiveItem);
	}

	public static void SetMovablesAttributes(int id, Vector3 position, Vector3 angle)
	{
		if (instance == null) 
		{
			return;
		}
		
		instance.SetMovablesAttributesMember(id, position, angle);
	}

	// Use this for initialization
	void Start () 
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!GameController.IsPlaying()) 
		{
			return;
		}

		CheckDeletedInteractiveItems();
	}

	/// <summary>
	/// Within each flag group, only objects whose exact type is InteractiveItem are checked.
	/// Matches are destroyed and their slot is set to null, leaving holes that the other loops
	/// skip.
	/// </summary>
	private void CheckDeletedInteractiveItems()
	{
		if (interactiveItemsPickuped == null) 
		{
			return;
		}
		
		Interactive interactive;
		InteractiveItem interactiveItem;
		
		foreach(InteractiveManager.InteractiveItemsPickuped ip in interactiveItemsPickuped)
		{
			for(int i=0 ; i < interactives.Length; i++)
			{
				interactive = interactives[i];
				if (interactive == null) 
				{
					continue;
				}
				
				if (interactive.GetType() != typeof(InteractiveItem)) 
				{
					continue;
				}
				interactiveItem = interactive as InteractiveItem;
				
				if (ip.CheckToDelete(interactiveItem.pickupType.group, interactiveItem.pickupType.id)) 
				{
					interactiveItem.DestroyBasicObject();
					interactives[i] = null;
				}	
			}
		}
	}

	public void AddMember(Interactive newInteractive)
	{
		// Copies the current members while scanning for the new one, and returns early on a
		// duplicate. It then rebuilds the array one larger; after the second loop, i equals the
		// old length, which is the new last index.
		Interactive[] newInteractives = new Interactive[(interactives != null) ? interactives.Length : 0];
		int i;
		for(i=0; i < newInteractives.Length; i++)
		{
			if (interactives[i] == newInteractive) 
			{
				return;
			}
			newInteractives[i] = interactives[i];
		}
		
		interactives = new Interactive[newInteractives.Length+1];
		for(i=0; i < newInteractives.Length; i++)
		{
			interactives[i] = newInteractives[i];
		}
		
		interactives[i] = newInteractive;
	}

	public void RemoveMember(Interactive interactiveToRemove)
	{
		if (interactives == null) 
		{
			return;
		}
		
		if (interactives.Length <= 0)
		{
			return;
		}
		
		// Compacts into a buffer of the same size, dropping every reference equal to the one
		// removed, then trims to j entries. Example: removing A from [A, B, A] gives [B].
		Interactive[] tempInteractives = new Interactive[interactives.Length];
		int j = 0;
		
		for(int i=0; i < tempInteractives.Length; i++)
		{
			if (interactives[i] == interactiveToRemove) 
			{
				continue;
			}
			
			tempInteractives[j] = interactives[i];
			j++;
		}
		
		interactives = new Interactive[j];
		for(int i=0; i < interactives.Length; i++)
		{
			interactives[i] = tempInteractives[i];
		}
	}

	public Interactive CheckAndGetInteractiveMember(PlayerController player, Transform externalChecker)
	{
		if (player == null) 
		{
			return null;
		}
		
		Transform playerTransform = player.transform;
		
		if (externalChecker == null) 
		{
			return null;
		}
		
		if (interactives == null) 
		{
			return null;
		}
		
		if (interactives.Length <= 0) 
		{
			return null;
		}

		Vector3 externalCenter = externalChecker.position;
		float radiusExternalChecker = SSUtils.GetBiggestScale3DHalf(externalChecker.lossyScale);
		
		// The selection is rebuilt from scratch on each call.
		selected = null;
		
		Interactive interactive;
		GameObject interactiveGameObject;
		Transform checker;
		float distance;
		float distanceToSelected = 0f;
		
		for(int i=0; i < interactives.Length; i++)
		{
			interactive = interactives[i];
			if (interactive == null) 
			{
				continue;
			}
			
			interactiveGameObject = interactive.gameObject;
			if (interactiveGameObject == null)
			{
				continue;
			}
			
			if (!interactiveGameObject.activeSelf) 
			{
				continue;
			}
			
			// A candidate must pass its select conditions, have checking on and a checker, and be
			// within the external checker's half-scale plus its own half-scale. It must also be
			// nearer than the current pick and pass the height and player-state checks.
			if (interactive.CheckConditionsToSelect()) 
			{	
				if (interactive.checking) 
				{	
					checker = interactive.checker;
					
					if (checker == null) 
					{
						continue;
					}
					
					distance = SSUtils.GetDistance3D (externalCenter, checker.position);
					
					if (SSUtils.CheckDistance(distance, radiusExternalChecker + interactive.GetCheckerScaleHalf())) 
					{
						// Example: A in range at distance 1.0 and then B at 0.6. A is picked
						// first, then B replaces it and A is deactivated.
						if ((selected == null) || ((selected != null) && (distance < distanceToSelected))) 
						{
							if (interactive.CheckMinCharacterBasePosition(playerTransform) && interactive.CheckMaxCharacterTopPosition(playerTransform) && interactive.CheckPlayerState(player)) 
							{
								distanceToSelected = distance;
								
								if (selected != interactive) 
								{
									if (selected != null) 
									{
										selected.Deactivate(true);
									}
								}
								
								selected = interactive;
								// This continue skips the Deactivate below. Every interactive that
								// does not become the current pick at its turn is deactivated.
								continue;
							
							}
						}		
					}
				}
			}
			interactive.Deactivate(true);
		}
		
		if (selected != null) 
		{
			// A held interactive is still returned as selected, but it shows as deactivated.
			if (selected.holding) 
			{
				selected.Deactivate(true);
			}
			else 
			{
				selected.Activate();
			}
		}
		
		return selected;
	}

	public void DeactivateAllInteractivesMember()
	{
		Interactive interactive;
		GameObject interactiveGameObject;
		
		for(int i=0; i < interactives.Length; i++)
		{
			interactive = interactives[i];
			if (interactive == null) 
			{
				continue;
			}
			
			interactiveGameObject = interactive.gameObject;
			if (interactiveGameObject == null)
			{
				continue;
			}
			
			if (!interactiveGameObject.activeSelf) 
			{
				continue;
			}

			interactive.Deactivate(true);
		}
	}

	/// <summary>
	/// Sets the flag by group and id index, then runs the deletion sweep at once instead of waiting
	/// for Update.
	/// </summary>
	public void RemovePickupedInteractiveItemMember(int groupIndex, int idIndex)
	{
		if (groupIndex < 0 || groupIndex >= interactiveItemsPickuped.Length) 
		{
			return;
		}
		interactiveItemsPickuped[groupIndex].Pickup(idIndex);
		CheckDeletedInteractiveItems();
	}

	public bool DeletePickupedInteractiveItemMember(InteractiveItem interactiveItem)
	{
		if (interactiveItemsPickuped == null) 
		{
			return false;
		}
		
		// Each group ignores the call unless its group matches, so only the item's own group gets
		// the flag. The sweep then destroys every registered item that shares that group and id.
		foreach(InteractiveManager.InteractiveItemsPickuped ip in interactiveItemsPickuped)
		{
			ip.Pickup(interactiveItem.pickupType.group, interactiveItem.pickupType.id);
		}
		CheckDeletedInteractiveItems();

		// Returns whether the reference compares equal to null after the sweep. False sends
		// InteractiveItem on to destroy itself directly.
		return (interactiveItem == null);
	}

	public void SetMovablesAttributesMember(int id, Vector3 position, Vector3 angle)
	{
		// id indexes interactiveMovables; an id at or beyond its length is ignored.
		if (id >= interactiveMovables.Length) 
		{
			return;
		}
		interactiveMovables[id].transform.position = V3.Set(position);
		interactiveMovables[id].transform.eulerAngles = V3.Set(angle);
	}
}
