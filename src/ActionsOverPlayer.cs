/*
 * Bundles many player actions and runs them from Check in a fixed order. Following, turning,
 * location and parent come first, then the control locks, then the four external factors, the
 * attribute modifiers, health, abilities and finally the item actions. Everything is skipped when
 * no PlayerController exists. Each lock is a three-way choice where None keeps the player's
 * current flag, and a setAllControls other than None overrides every individual lock setting.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionsOverPlayer
{
	public ActionPlayerFollow follow;
	public ActionPlayerTurnTo turnTo;
	public ActionPlayerSetLocation setLocation;
	public ActionPlayerChangeParent changeParent;
	/// <summary>
	/// Acts as a master switch: any value but None replaces every per-control setting below for the
	/// whole call.
	/// </summary>
	public ActionPlayerControls setAllControls;
	public ActionPlayerControls setLookX;
	public ActionPlayerControls setLookY;
	public ActionPlayerControls setDisplacement;
	public ActionPlayerControls setGravity;
	public ActionPlayerControls setOriginalSpeed;
	public ActionPlayerControls setSpeedChanger;
	public ActionPlayerControls setJump;
	public ActionPlayerControls setCrouch;
	public ActionPlayerControls setInteractions;
	public ActionPlayerControls setInventory;
	public ActionPlayerControls setBread;
	public ActionPlayerSetExternalStrengthFactor setExternalStrengthFactor;
	public ActionPlayerSetExternalLookSpeedFactor setExternalLookSpeedFactor;
	public ActionPlayerSetExternalMoveSpeedFactor setExternalMoveSpeedFactor;
	public ActionPlayerSetExternalJumpPowerFactor setExternalJumpPowerFactor;
	/// <summary>
	/// Applied through CheckAndSetToPlayer, after the four external factor actions have run.
	/// </summary>
	public PlayerController.Modifiers attributes;
	public ActionPlayerMakeHealthChange healthChange;
	public ActionPlayerAbilities abilities;
	public ActionPlayerGiveItemGroups giveItemGroups;
	public ActionPlayerGiveItems giveItems;
	public ActionPlayerRemoveItems removeItems;
	public ActionPlayerHideUsingItem hideUsingItem;
	public ActionPlayerModifyCurrentItem modifyCurrentItem;

	/// <summary>
	/// Writes straight into the player's field through ref. Lock sets it true, Unlock sets it
	/// false, and None leaves the current value alone.
	/// </summary>
	private void SetControlsChange(ref bool original, ActionPlayerControls actionControls)
	{
		if (actionControls == ActionPlayerControls.Lock)
		{
			original = true;
		}
		else if (actionControls == ActionPlayerControls.Unlock)
		{
			original = false;
		}
	}

	public void Check()
	{
		PlayerController play = PlayerController.Get();

		if (play == null)
		{
			return;
		}

		if (follow != null)
		{
			follow.CheckAndWork();
		}

		// Each of these three returns early on its own when its target Transform is null.
		turnTo.CheckAndWork();
		setLocation.CheckAndWork();
		changeParent.CheckAndWork();

		// The settings are resolved into locals on each call, so the master switch can override
		// them without changing the serialized fields.
		ActionPlayerControls lookInX, lookInY, displacement, gravity, originalSpeed, speedChanger, jump, crouch, resetParent, interactions, inventory, bread;

		// For example, setAllControls Lock with setJump Unlock still locks jumping, because the
		// else branch ignores every individual field.
		if (setAllControls == ActionPlayerControls.None)
		{
			lookInX = setLookX;
			lookInY = setLookY;
			displacement = setDisplacement;
			gravity = setGravity;
			originalSpeed = setOriginalSpeed;
			speedChanger = setSpeedChanger;
			jump = setJump;
			crouch = setCrouch;
			resetParent = setCrouch;
			interactions = setInteractions;
			inventory = setInventory;
			bread = setBread;
		}
		else
		{
			lookInX = setAllControls;
			lookInY = setAllControls;
			displacement = setAllControls;
			gravity = setAllControls;
			originalSpeed = setAllControls;
			speedChanger = setAllControls;
			jump = setAllControls;
			crouch = setAllControls;
			resetParent = setAllControls;
			interactions = setAllControls;
			inventory = setAllControls;
			bread = setAllControls;
		}

		// Each call changes play.attributes in place, and since each one touches a different lock
		// field, their order among themselves does not matter.
		SetControlsChange(ref play.attributes.lockLookInX, lookInX);
		SetControlsChange(ref play.attributes.lockLookInY, lookInY);
		SetControlsChange(ref play.attributes.lockDisplacement, displacement);
		SetControlsChange(ref play.attributes.lockGravity, gravity);
		SetControlsChange(ref play.attributes.lockOriginalSpeed, originalSpeed);
		SetControlsChange(ref play.attributes.lockSpeedChanger, speedChanger);
		SetControlsChange(ref play.attributes.lockJump, jump);
		SetControlsChange(ref play.attributes.lockCrouch, crouch);
		SetControlsChange(ref play.attributes.lockParentReset, resetParent);
		SetControlsChange(ref play.attributes.lockInteractions, interactions);
		SetControlsChange(ref play.attributes.lockInventory, inventory);
		SetControlsChange(ref play.attributes.lockBread, bread);

		// Each factor action checks its own on flag, and when that flag is off the player's factor
		// keeps its earlier value.
		if (setExternalStrengthFactor != null)
		{
			setExternalStrengthFactor.CheckAndWork();
		}

		if (setExternalLookSpeedFactor != null)
		{
			setExternalLookSpeedFactor.CheckAndWork();
		}

		if (setExternalMoveSpeedFactor != null)
		{
			setExternalMoveSpeedFactor.CheckAndWork();
		}

		if (setExternalJumpPowerFactor != null)
		{
			setExternalJumpPowerFactor.CheckAndWork();
		}

		attributes.CheckAndSetToPlayer(play);

		// The health, ability and item actions each check their own on flag and fetch the player
		// again themselves.
		if (healthChange != null)
		{
			healthChange.CheckAndWork();
		}

		if (abilities != null)
		{
			abilities.CheckAndWork();
		}

		if (giveItemGroups != null)
		{
			giveItemGroups.CheckAndWork();
		}

		if (giveItems != null)
		{
			giveItems.CheckAndWork();
		}

		if (removeItems != null)
		{
			removeItems.CheckAndWork();
		}

		if (hideUsingItem != null)
		{
			hideUsingItem.CheckAndWork();
		}

		if (modifyCurrentItem != null)
		{
			modifyCurrentItem.CheckAndWork();
		}
	}
	
	// - - -

	public enum ActionPlayerControls { None, Lock, Unlock }
}
