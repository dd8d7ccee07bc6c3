/// <summary>
/// A set of conditions that a trigger can require. Check tests them in groups and returns false at
/// the first group that fails: whether the player is grounded or in the air, items held or in use,
/// item groups, switch states, other triggers and camera state. Unset flags and empty arrays pass.
/// In the item and item-group groups only the first non-empty array is tested and the rest are
/// ignored.
/// </summary>
[System.Serializable]
public class TriggerConditionIndividual {
	
	public enum CheckCameraState {
		None,
		FollowingPlayer,
		Moving,
		Idle,
	}
	
	public bool playerIsGrounded;
	public bool playerIsOnTheAir;
	public Item.Type[] playerHasItemTypes;
	public Item.Type[] playerHasNotItemTypes;
	public Item.Type[] playerIsUsingItemTypes;
	public Item.Type[] playerIsNotUsingItemTypes;
	
	public ItemGroup.Type[] playerHasItemGroupTypes;
	public ItemGroup.Type[] playerHasNotItemGroupTypes;
	
	public Switch[] switchesOn;
	public Switch[] switchesOff;
	
	public Trigger[] triggering;
	
	public CheckCameraState checkCameraState;
	
	
	public TriggerConditionIndividual () {
	}
	
	
	public bool Check () {
		
		if (! CheckPlayerLocation()) {
			return false;
		}
		
		if (! CheckPlayerItems()) {
			return false;
		}
		
		if (! CheckPlayerItemGroups()) {
			return false;
		}
		
		if (! CheckSwitches()) {
			return false;
		}
		
		if (! CheckTriggers()) {
			return false;
		}
		
		if (! CheckCamerasState()) {
			return false;
		}
		
		return true;
	}
	
	
	bool CheckPlayerLocation () {
		
		PlayerController playerController = PlayerController.Get();
		
		
		// Grounded is tested first when both flags are set; with neither set the check passes even
		// when there is no player.
		if (playerIsGrounded) {
			
			if (playerController == null) {
				return false;
			}
			
			return playerController.IsGrounded();
		}
		else
		if (playerIsOnTheAir) {
			
			if (playerController == null) {
				return false;
			}
			
			return ! playerController.IsGrounded();
		}
		
		return true;
	}
	
	
	bool CheckPlayerItems () {
		
		PlayerController playerController = PlayerController.Get();
		
		
		// The arrays are tried in order and the first non-empty one decides; for example, with
		// both playerHasItemTypes and playerHasNotItemTypes filled, only the first is checked.
		if (playerHasItemTypes.Length > 0) {
			
			if (playerController == null) {
				return false;
			}
			
			return playerController.HasItemTypes(playerHasItemTypes);
		}
		else
		if (playerHasNotItemTypes.Length > 0) {
			
			if (playerController == null) {
				return false;
			}
			
			return ! playerController.HasItemTypes(playerHasNotItemTypes);
		}
		else
		if (playerIsUsingItemTypes.Length > 0) {
			
			if (playerController == null) {
				return false;
			}
			
			// Counting as using a type needs a current item that is available to use and whose
			// type is in the list.
			Item itemCurrent = playerController.inventory.itemCurrent;
			
			if (itemCurrent == null) {
				return false;
			}
			
			if (itemCurrent.IsAvailableToUse() == false) {
				return false;
			}
			
			for (int i = 0; i < playerIsUsingItemTypes.Length; i ++) {
				
				if (itemCurrent.itemType == playerIsUsingItemTypes[i]) {
					return true;
				}
			}
			
			return false;
		}
		else
		if (playerIsNotUsingItemTypes.Length > 0) {
			
			if (playerController == null) {
				return false;
			}
			
			Item itemCurrent = playerController.inventory.itemCurrent;
			
			// No current item, or one not available to use, counts as using none of the listed
			// types.
			if (itemCurrent == null) {
				return true;
			}
			
			if (itemCurrent.IsAvailableToUse() == false) {
				return true;
			}
			
			for (int i = 0; i < playerIsNotUsingItemTypes.Length; i ++) {
				
				if (itemCurrent.itemType == playerIsNotUsingItemTypes[i]) {
					return false;
				}
			}
			
			return true;
		}
		
		return true;
	}
	
	
	bool CheckPlayerItemGroups () {
		
		PlayerController playerController = PlayerController.Get();
		
		
		// As with items, only the first non-empty array is checked.
		if (playerHasItemGroupTypes.Length > 0) {
			
			if (playerController == null) {
				return false;
			}
			
			return playerController.HasItemGroupTypes(playerHasItemGroupTypes);
		}
		else
		if (playerHasNotItemGroupTypes.Length > 0) {
			
			if (playerController == null) {
				return false;
			}
			
			return ! playerController.HasItemGroupTypes(playerHasNotItemGroupTypes);
		}
		
		return true;
	}
	
	
	bool CheckSwitches () {
		
		// Every switch in switchesOn must be on and every one in switchesOff off; empty lists
		// pass.
		foreach (Switch switchValue in switchesOn) {
			if (! switchValue.on) {
				return false;
			}
		}
		
		foreach (Switch switchValue in switchesOff) {
			if (switchValue.on) {
				return false;
			}
		}
		
		return true;
	}
	
	bool CheckTriggers () {
		
		// Every referenced trigger's Check must return true; an empty array passes.
		for (int i = 0; i < triggering.Length; i ++) {
			
			if (! triggering[i].Check()) {
				return false;
			}
		}
		
		return true;
	}
	
	
	bool CheckCamerasState () {
		
		if (checkCameraState == CheckCameraState.None) {
			return true;
		}
		
		
		Cameras cameras = Cameras.Get();
		
		// With no Cameras instance, any camera requirement fails.
		if (cameras == null) {
			return false;
		}
		
		
		
		bool state;
		
		switch (checkCameraState) {
			case CheckCameraState.FollowingPlayer:
				state = cameras.IsFollowingPlayer();
				break;
			case CheckCameraState.Moving:
				state = cameras.IsMoving();
				break;
			case CheckCameraState.Idle:
				state = cameras.IsIdle();
				break;
			
			default:
				state = false;
				break;
		}
		
		
		if (! state) {
			return false;
		}
		
		return true;
	}
	
	
}
