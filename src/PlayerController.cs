/*
 * Drives a first-person player through a Unity CharacterController, running one fixed chain of
 * steps per frame in Update: area modifiers go on, then health, abilities, inventory, look,
 * vertical and horizontal movement, jumping, step sounds, interactions, highlight colours and view
 * offsets run, and the area modifiers come off again. The nested serializable classes hold the
 * tunable Attributes, the transforms the steps move, the Inventory state machine that presents
 * groups and items in front of the camera, and the Modifiers that areas write into the attributes.
 * Look state lives in two shared vectors in Variables, and the automatic neck fields hold mouse
 * look back while a scripted LookAt runs. Gravity, crouch time, air time and axis speeds are plain
 * fields that the steps read and write in Update's order, so reordering those calls changes
 * behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;
using SS;
using System;
using System.Collections.Generic;

/// <summary>
/// Derives from BasicObject; a false UpdateBase in Update turns the frame into a gravity-only
/// frame.
/// </summary>
public class PlayerController: BasicObject
{
	/// <summary>
	/// Set in Start and never cleared here, so Get returns null until the first Start has run.
	/// </summary>
	private static PlayerController instance = null;
	
	[SerializeField][FormerlySerializedAs("debugs")] public Debugs debugs;
    [SerializeField][FormerlySerializedAs("references")] public References references;
    [SerializeField][FormerlySerializedAs("structure")] public Structure structure;
	[SerializeField][FormerlySerializedAs("keyCodes")] public KeyCodes keyCodes;
	[SerializeField][FormerlySerializedAs("controller")] public CharacterController controller;
	[SerializeField][FormerlySerializedAs("variables")] public Variables variables;
	[SerializeField][FormerlySerializedAs("attributes")] public Attributes attributes;
	[SerializeField][FormerlySerializedAs("abilities")] public Abilities abilities;
	[SerializeField][FormerlySerializedAs("inventory")] public Inventory inventory;
	[SerializeField][FormerlySerializedAs("interactingItems")] public InteractingItems interactingItems;
	/// <summary>
	/// Start sets this false again, and CheckInitialize sets it true only once both a
	/// GameController and a start checkpoint exist.
	/// </summary>
	[SerializeField][FormerlySerializedAs("initialized")] public bool initialized;
	
	/// <summary>
	/// Only Alive lets input through to look, movement, inventory and view; SetState is its only
	/// writer.
	/// </summary>
	private PlayerState state;
	/// <summary>
	/// Copies of the attributes taken before and after the areas' modifiers each frame.
	/// attributesModified is set to null on a frame with no area, which makes UpdateAttributesEnd
	/// do nothing.
	/// </summary>
	private Attributes attributesPrevious;
	private Attributes attributesModified;
	/// <summary>
	/// Counts down in UpdateHealth; while it is above zero, MakeHealthChange with
	/// respectCurrentBlink ignores further changes.
	/// </summary>
	private float healthBlinkTimeCurrent;
	/// <summary>
	/// Signed percentages of each axis' top speed rather than world speeds; UpdateAndGetMoveSpeed
	/// turns them into units per second.
	/// </summary>
	private float moveSpeedForwardCurrent;
	private float moveSpeedSideStepsCurrent;
	/// <summary>
	/// The larger absolute axis speed of the last frame that moved, in units per second; step
	/// sounds and the bread offsets read it.
	/// </summary>
	private float moveForceLast;
	/// <summary>
	/// Vertical speed, positive upward. A jump sets it, gravity lowers it, landing zeroes it, and
	/// its negation is compared with the fall limits.
	/// </summary>
	private float gravity;
	/// <summary>
	/// Cooldown after a landing before a new jump is accepted; it counts down only while IsGrounded
	/// is true.
	/// </summary>
	private float groundedToJumpTimeCurrent;
	/// <summary>
	/// Seconds in the air, capped at noGroundedDurationToJump. IsGrounded is true while it is under
	/// that cap, which allows a jump for a short time after leaving an edge.
	/// </summary>
	private float noGroundedTimeCurrent;
	/// <summary>
	/// Runs from 0 to crouchTimeMax and drives the body height, the collider height and the crouch
	/// speed factor.
	/// </summary>
	private float crouchTimeCurrent;
	/// <summary>
	/// Non-null while a scripted LookAt runs. It blocks mouse look and, unless the inventory is
	/// already on, the whole inventory update.
	/// </summary>
	private Transform automaticNeckTargetCurrent;
	private bool automaticNeckDynamicTarget;
	private Vector2 automaticNeckMovePreviousEulerAngles;
	private Vector2 automaticNeckMoveNextEulerAngles;
	private Vector2 automaticNeckAngleNext;
	private float automaticNeckMoveTime;
	private float automaticNeckMoveDuration;
	private bool automaticNeckUseGameSpeed;
	private InterpolationType automaticNeckMoveStyle;
	private bool automaticNeckMoveGoBackToControllsWhenFinish;
	private Shooter automaticNeckMoveWhenFinish;
	/// <summary>
	/// The moving-collisions object the player is currently parented to, or null.
	/// </summary>
	private GameObject previousCollidingPlatform;
	/// <summary>
	/// The interactive being held. It is set only for a moveable InteractiveMovable; while it is
	/// set, moving speed is scaled by moveSpeedWhenHoldingFactor and its weight lowers strength.
	/// </summary>
	private Interactive interactiveMovableCurrent;
	/// <summary>
	/// Set when taking an item failed because another item was in hand. The take is retried on a
	/// frame where that item is no longer in its hiding transition.
	/// </summary>
	private bool checkInteractiveNextTime;
	private float stepsDisplacementCurrent;
	private float breadTimeCurrent;
	private Vector3 breadLastPositionOffset;
	private float breadOffCurrentTime;
	/// <summary>
	/// The shake program built by ShakeView; while it is null UpdateShake does nothing.
	/// </summary>
	private ShakeStep[] shakeSteps;
	private int shakeCurrentStep;
	private float shakeCurrentDuration;
	private float shakeCurrentOpeningSize;
	private float shakeCurrentTime;
	private float shakePreviousStepOpeningSize;
	private float shakePreviousPosX;
	private float shakeNextPosX;
    
	//##############################################################################################################
	// TWEAK VARIABLES ON PLAY MODE
	//
	[SerializeField][FormerlySerializedAs("debugSpeedUp")] public bool debugSpeedUp;
	//
	//##############################################################################################################

	//##############################################################################################################
	// INITIALIZATION
	//
	public static PlayerController Get() {
		return instance;
	}
	
	/// <summary>
	/// Runs once per instance. Placing the player is left to CheckInitialize because the
	/// GameController and checkpoint may not be ready yet.
	/// </summary>
	void Start () {
		instance = this;
		StartBase();
		
		initialized = false;
		SetState(PlayerState.Alive);
	}
	
	/// <summary>
	/// Called at the top of every running frame. It returns quietly until the GameController and a
	/// start checkpoint exist, then places the player once.
	/// </summary>
	void CheckInitialize() {
		if(initialized) {
			return;
		}
		
		GameController gameControllerInstance = GameController.Get();

		if(gameControllerInstance == null) {
			return;
		}

		CheckPoint checkPointCurrent = GameController.GetStartChechPoint();
		
		if(checkPointCurrent == null) {
			return;
		}
		
		// The checkpoint's X angle goes to the neck and its Y angle to the body, the same split
		// the look code uses for pitch and yaw.
		transform.position = V3.Set(checkPointCurrent.transform.position);
		structure.neck.localEulerAngles = V3.SetXResetYZ(checkPointCurrent.transform.eulerAngles.x);
		transform.eulerAngles = V3.SetY(transform.eulerAngles, checkPointCurrent.transform.eulerAngles.y);

		// Counted once per initialisation, so each fresh start adds one to playingTimes.
		GameController.Get().gamePlay.playingTimes ++;

		// Runs after the move, so FixLocation casts from the checkpoint and Variables.Start reads
		// the look angles just set.
		ResetVariables();
		
		initialized = true;
	}

	//
	//##############################################################################################################
	
	//##############################################################################################################
	// UPDATE
	//
	void Update () {
		// The gravity call below may start a fall death plot itself, but its result is not checked
		// on this path and the frame simply ends.
		if(!UpdateBase()) {
			//Need to keep character near to the ground at pause when player has used a item.
			UpdateVerticalMovementsGravity(true);
			return;
		}

		CheckInitialize();

		Settings settings = Settings.Get();

		// Cheat keys work only when Settings exists and cheatsOn is set. K held plus a press of L
		// kills at once and ends the frame before any movement.
		if(settings != null && settings.debugs.cheatsOn) {
			if(Input.GetKey(KeyCode.K) && Input.GetKeyDown(KeyCode.L)) {
				LevelManager.MakePlot(Action.Plot.DieInstant);
				return;
			}
			else if(Input.GetKey(KeyCode.U) && Input.GetKeyDown(KeyCode.Y)) {
				debugSpeedUp =! debugSpeedUp;
			}
		}

		// Returns false while Following is in Camera mode, which has already moved the player onto
		// the camera, so none of the player steps run that frame.
		if(!variables.Update(this)){
			return;
		}
		
		// Must come before every step that reads attributes, so the area modifiers reach all of
		// them; UpdateAttributesEnd later undoes only what this call recorded.
		UpdateAttributesStart();
		
		UpdateHealth();
		UpdateAbilities();
		UpdateInventory();
		UpdateLook();
		
		// The vertical step can start a death plot. Returning here skips movement and
		// interactions for that frame, but still drops the area modifiers in UpdateAttributesEnd.
		if(!UpdateVerticalMovements()) {
			UpdateAttributesEnd();
			return;
		}
		
		// Horizontal movement runs before the jump step, and both read the grounded state that the
		// vertical step has just updated.
		UpdateHorizontalMovements();
		UpdateOutGroundMovements();
		UpdateSteps();
		UpdateInteractions();
		UpdateInteractiveItems();
		UpdateView();
		
		UpdateAttributesEnd();
		
		// Runs last, so the debug marker shows the collider height set this frame.
		UpdateDebugs();
	}

	/// <summary>
	/// The inventory mask is drawn in Unity's IMGUI pass. Paint only draws and sets a light
	/// intensity; the fade state is advanced in Inventory.Update.
	/// </summary>
	void OnGUI() {
		inventory.Paint();
	}

	//
	//##############################################################################################################
	
	//##############################################################################################################
	// STATE
	//
	private void SetState(PlayerState newState) {

		switch(newState) {
			case PlayerState.Dead :
				structure.root.eulerAngles = V3.SetXYZ(-90F, 0F, 0F);
				break;
		}

		state = newState;
	}

	private void Die() {
		SetState(PlayerState.Dying);
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// STRENGTH
	//
	private float GetStrengthCurrent() {
		float value = attributes.strength;
		
		if(interactiveMovableCurrent != null && interactiveMovableCurrent.GetType() == typeof(InteractiveMovable)) {
			InteractiveMovable interactiveMovable = interactiveMovableCurrent as InteractiveMovable;
			value -= interactiveMovable.GetWeight();
		}
		
		if(value < 0F) {
			value = 0F;
		}

		value *= attributes.strengthFactor;

		return value;
	}
	
	/// <summary>
	/// The ratio of current to base strength, 1 with nothing held; from the example above, 45 / 75
	/// = 0.6. It scales look speed, walk speed, jump power and push force, so a zero value stops
	/// all of them.
	/// </summary>
	private float GetStrengthCurrentFactor() {
		return GetStrengthCurrent() / attributes.strength;
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// ATTRIBUTES
	//
	private void UpdateAttributesStart() {
		if(attributesPrevious == null) {
			attributesPrevious = new Attributes();
		}

		attributesPrevious.SetOwn(attributes);
		
		AreaPlayerBase[] areaPlayerList = AreaManager.CheckAndGetAreaPlayer(this);

		// With no area there is no modifier to drop.
		if(areaPlayerList == null) {
			attributesModified = null;
			return;
		}

		// Areas apply in list order and overwrite rather than combine, so when two set the same
		// lock or factor the later one wins.
		for(int areaIndex=0; areaIndex<areaPlayerList.Length; areaIndex++) {
			areaPlayerList[areaIndex].modifiers.CheckAndSetToPlayer(this);
		}

		if(attributesModified == null) {
			attributesModified = new Attributes();
		}
		attributesModified.SetOwn(attributes);
	}
	
	/// <summary>
	/// Drops this frame's area modifiers with the values captured in UpdateAttributesStart, and
	/// keeps what actions changed in this update.
	/// </summary>
	private void UpdateAttributesEnd() {
		if(attributesModified != null) {
			attributes.DropModifiers(attributesPrevious, attributesModified);
		}
	}

	//
	//##############################################################################################################
	
	//##############################################################################################################
	// HEALTH
	//
	private void UpdateHealth() {
		// Uses game-speed time, so the blink window stops along with the game; the clamp at zero
		// keeps the > 0 checks exact.
		if(healthBlinkTimeCurrent > 0F) {
			healthBlinkTimeCurrent -= GameController.GetDTWithGameSpeed();
			
			if(healthBlinkTimeCurrent < 0F) {
				healthBlinkTimeCurrent = 0F;
			}
		}
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// ABILITIES
	//
	private void UpdateAbilities() {
		// Abilities are not updated while the inventory is working.
		if(inventory.IsWorking()) {
			return;
		}

		abilities.Update();
	}
	//
	//##############################################################################################################

	//##############################################################################################################
	// INVENTORY
	//
	private void UpdateInventory() {
		// Inventory input runs only while alive, unlocked and grounded. During a scripted look it
		// runs only if the inventory is already on, so the turn started by ShowInventoryItems does
		// not block the inventory that asked for it.
		if(state != PlayerState.Alive) {
			return;
		}

		if(attributes.lockInventory) {
			return;
		}

		if(!IsGrounded()) {
			return;
		}
		
		if(automaticNeckTargetCurrent != null && !inventory.IsOn()) {
			return;
		}
		
		// A non-null result means the inventory has just opened a group or item for presentation;
		// the view turns to it and the rest of this step is skipped.
		ItemBase itemNext = inventory.Update(keyCodes);

		if(itemNext != null) {
			ShowInventoryItems(itemNext);
			return;
		}
		
		// Records the item in hand, so pressing its shortcut again acts as a toggle in
		// ShowInventoryItemBase.
		variables.showItemBaseCurrent = (inventory.IsUsingItem()) ? inventory.itemCurrent : null;

		// The sources are tried in order and the || stops at the first that returns true: a
		// request left over from an earlier frame, then a group or item shortcut, then the digit
		// keys for the Tools group.
		if(ShowInventoryItemBase(variables.showItemBaseNext)
		|| ShowInventoryItemBase(inventory.UpdateKeyCodesForItemGroups())
		|| ShowInventoryItemBase(inventory.UpdateKeyCodesForItems(ItemGroup.Type.Tools))) {

		}
		
		// A pending request survives only while an item is in hand or in its use transition;
		// otherwise it is cleared after this frame's attempt.
		if(!inventory.IsUsingItem() && !inventory.IsAlmostUsingItem()) {
			variables.showItemBaseNext = null;
		}
	}
	
	/// <summary>
	/// Returns false for null or for the item already in hand, and pressing the in-hand item's key
	/// again puts that item away. Otherwise it asks the inventory to show the item. If that is
	/// refused, it keeps the item in showItemBaseNext and hides the current one, so the retry at
	/// the head of the chain can succeed later. Any handled request also freezes the look on the
	/// current angles.
	/// </summary>
	private bool ShowInventoryItemBase(ItemBase itemBase) {
		if(itemBase == null || itemBase == variables.showItemBaseCurrent) {
			variables.showItemBaseNext = null;
			
			if(itemBase != null && inventory.IsUsingItem()) {
				inventory.HideUsingItem();
			}
			
			return false;
		}
		
		ItemBase itemResult = inventory.ShowItemBase(itemBase);
		
		if(itemResult != null) {
			// With showingAll set, the inventory has opened a whole group, so its row is shown and
			// the view turns to it.
			if(inventory.showingAll) {
				ShowInventoryItems(itemResult);
			}
			
			variables.showItemBaseNext = null;
		}
		else {
			variables.showItemBaseNext = itemBase;
			
			if(inventory.IsUsingItem()) {
				inventory.HideUsingItem();
			}
		}

		StopLookValues();
		
		return true;
	}
	
	/// <summary>
	/// During a pickup only the picked entry starts its circuit; otherwise every entry of the
	/// current row is shown and started. A look target is then created at neck height over the main
	/// item, and the player turns to it over the item's animation length. The turn re-aims every
	/// frame, ignores game speed, and hands control back to the mouse when it ends.
	/// </summary>
	private void ShowInventoryItems(ItemBase mainItem) {
		StopLookValues();

		if(inventory.onPickup == Inventory.OnPickup.Pickuping) {
			mainItem.StartCircuit();
		}
		else {
			ItemBase[] items = inventory.GetCurrentItems();

			// With no row open this returns before any look target is made.
			if(items == null) {
				return;
			}
		
			for(int itemIndex=0; itemIndex<items.Length; itemIndex++) {
				items[itemIndex].Show();
				
				items[itemIndex].StartCircuit();
			}
		}
		
		Vector3 itemPosition = mainItem.transform.position;
		Transform lookAtTarget = CircuitManager.CreateLocation(V3.SetXYZ(itemPosition.x, structure.neck.position.y, mainItem.transform.position.z), transform.rotation, mainItem.name+"LookAt", CircuitManager.AutoLocation.End).transform;
		
		LookAt(lookAtTarget, true, mainItem.GetCurrentAnimationDuration(), false, InterpolationType.Decceleration, true, null);
	}
	
	public void ModifyUsingItem(Item.Type type, bool applyModifier, int modifierIndex, bool changeMoment, int moment) {
		inventory.ModifyUsingItem(type, applyModifier, modifierIndex, changeMoment, moment);
	}

	/// <summary>
	/// Returns false when the inventory reference is null.
	/// </summary>
	public bool IsUsingItem() {
		if(inventory == null) {
			return false;
		}

		return inventory.IsUsingItem();
	}
	//
	//##############################################################################################################

	//##############################################################################################################
	// LOOK
	//
	private void UpdateLook() {
		if(state != PlayerState.Alive) {
			return;
		}

		if(automaticNeckTargetCurrent != null) {
			if(automaticNeckMoveTime < automaticNeckMoveDuration) {
				if(automaticNeckUseGameSpeed) {
					// useGameSpeed chooses between game-speed time and plain frame time;
					// ShowInventoryItems asks for plain time.
					automaticNeckMoveTime += GameController.GetDTWithGameSpeed();			   
				}
				else {
					automaticNeckMoveTime += GameController.GetDT();
				}
				
				UpdateLookAutomatic();
			}
		}
		else if(IsAvailableToMouseLook()) {
			UpdateLookMouse();	
		}
		
		//Must keep updating if exist onPickup because Coroutine are sometimes stopped and items lock at Pickuping position.
		if(inventory.onPickup != Inventory.OnPickup.Off) {
			UpdateLookItems();
		}
	}

	/// <summary>
	/// Screen.lockCursor is Unity's legacy cursor-lock flag; mouse look runs only while it is set.
	/// </summary>
	private bool IsAvailableToMouseLook() {
		if(!Screen.lockCursor) {
			return false;
		}
		
		if(inventory.IsWorking()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Mouse Y changes the pitch in mouseLookRotation.x and Mouse X the yaw in .y. Each is scaled
	/// by its sensitivity, the strength factor, lookSpeedFactor and the settings mouse speed.
	/// Worked example: Mouse Y 1 with sensitivity 2 and all factors 1 lowers the pitch by 2
	/// degrees, then the clamp keeps it within -45 to 60. Inversion applies only to the pitch.
	/// </summary>
	private void UpdateLookMouse() {
		float speedCurrent = GetStrengthCurrentFactor();

		// With a zero strength factor the target is left unchanged, and UpdateLookValues then also
		// sees a zero factor, so the view holds still.
		if(speedCurrent > 0F) {
			speedCurrent *= attributes.lookSpeedFactor;
			Settings settings = Settings.Get();
			
			if(!attributes.lockLookInX) {
    		    float finalValue = Input.GetAxis("Mouse Y") * attributes.lookRotationSensitivityY * speedCurrent;

				if(settings != null) {
					finalValue *= settings.controls.mouseSpeed;

					if(settings.controls.mouseInverted) {
						finalValue = -finalValue;
					}
				}

				variables.mouseLookRotation.x -= finalValue;
	        }

			// The clamp runs even when lockLookInX blocks the input, so a pitch outside the limits
			// that was set elsewhere is pulled back here.
			variables.mouseLookRotation.x = Mathf.Clamp(variables.mouseLookRotation.x, attributes.lookRotationYMinimum, attributes.lookRotationYMaximum);

			if(!attributes.lockLookInY) {
       			float finalValue = Input.GetAxis("Mouse X") * attributes.lookRotationSensitivityX * speedCurrent;

				if(settings != null) {
					finalValue *= settings.controls.mouseSpeed;
				}

				variables.mouseLookRotation.y += finalValue;   
			}

			// Copies the mouse angles into lookRotation, the target that UpdateLookValues eases
			// toward.
			variables.lookRotation = (Vector2)V3.Set(variables.mouseLookRotation);
		}
		
		UpdateLookValues();
	}
	
	/// <summary>
	/// Starts a timed turn from the current look angles to the angles the neck would have while
	/// facing target. The end angles are taken on the side closest to the start, so the turn does
	/// not go the long way round. The first step is applied at once, at time zero.
	/// </summary>
	private void TurnOnAutomaticCamera(Transform target, bool dynamicTarget, float duration, bool useGameSpeed, InterpolationType style, bool goBackToControllsWhenFinish, Shooter whenFinish) {
		automaticNeckTargetCurrent = target;
		automaticNeckDynamicTarget = dynamicTarget;
		
		automaticNeckMovePreviousEulerAngles = V2.Set(SSUtils.GetAngleRestricted360(variables.lookRotation));
		
		SetAutomaticCameraAngleNext();
		SetAutomaticCameraAngle();
		
		automaticNeckMoveTime = 0F;
		automaticNeckMoveDuration = duration;
		automaticNeckUseGameSpeed = useGameSpeed;
		automaticNeckMoveStyle = style;
		automaticNeckMoveGoBackToControllsWhenFinish = goBackToControllsWhenFinish;
		automaticNeckMoveWhenFinish = whenFinish;

		UpdateLookAutomatic();
		
		if(inventory.onPickup != Inventory.OnPickup.Off) {
			UpdateLookItems();
		}
	}
	
	/// <summary>
	/// Finds the target angles by briefly pointing the neck at the target and then restoring its
	/// world angles, so the neck is left as it was.
	/// </summary>
	void SetAutomaticCameraAngleNext() {
		Vector3 oldEulerAngles = V3.Set(structure.neck.eulerAngles);

		structure.neck.LookAt(automaticNeckTargetCurrent);
		
		automaticNeckAngleNext = V2.SetXY(structure.neck.eulerAngles.x, structure.neck.eulerAngles.y);
		structure.neck.eulerAngles = V3.Set(oldEulerAngles);
	}
	
	void SetAutomaticCameraAngle() {
		automaticNeckMoveNextEulerAngles = V2.SetXY(
			SSUtils.GetClosestAngleFinalRestricted360(automaticNeckMovePreviousEulerAngles.x, automaticNeckAngleNext.x)
			, SSUtils.GetClosestAngleFinalRestricted360(automaticNeckMovePreviousEulerAngles.y, automaticNeckAngleNext.y)
		);
	}

	/// <summary>
	/// While the scripted turn runs, this moves the current group, or else the current item, along
	/// its circuit on the same clock and easing as the turn. The end point is its presentation
	/// position, lowered by twice its presentation offset. Nothing happens once the turn time is
	/// over.
	/// </summary>
	private void UpdateLookItems() {
		if(automaticNeckMoveTime >= automaticNeckMoveDuration) {
			return;
		}

		ItemBase itemBaseCurrent;

		if(inventory.itemGroupCurrent != null) {
			itemBaseCurrent = inventory.itemGroupCurrent;
		}
		else if(inventory.itemCurrent != null) {
			itemBaseCurrent = inventory.itemCurrent;
		}
		else {
			return;
		}

		ItemBase[] itemBaseList = new ItemBase[] { itemBaseCurrent };

		itemBaseCurrent.UpdateCircuit(automaticNeckMoveTime, automaticNeckMoveDuration, automaticNeckMoveStyle, V3.AddY(inventory.GetItemPresentationFirstPosition(itemBaseCurrent, itemBaseList), -(itemBaseCurrent.showingPresentation.localPosition.y * 2F)));
	}

	/// <summary>
	/// When the time is up, the final angles are set exactly, the target is released if control
	/// should return to the mouse, and whenFinish fires once and is cleared so it cannot fire
	/// again. Before that, a dynamic target is re-aimed every frame and both axes are eased on
	/// their own from start to end.
	/// </summary>
	void UpdateLookAutomatic() {
		if(automaticNeckMoveTime >= automaticNeckMoveDuration) {
			variables.lookRotation = SSUtils.GetAngleRestricted360(automaticNeckMoveNextEulerAngles);
			
			if(automaticNeckMoveGoBackToControllsWhenFinish) {
				automaticNeckTargetCurrent = null;
			}
			
			if(automaticNeckMoveWhenFinish != null) {
				automaticNeckMoveWhenFinish.Shoot();
				automaticNeckMoveWhenFinish = null;
			}
		}
		else {
			if(automaticNeckDynamicTarget) {
				SetAutomaticCameraAngleNext();
			}

			SetAutomaticCameraAngle();

			variables.lookRotation = V2.SetXY(
				Interpolation.GetValue(automaticNeckMoveStyle, automaticNeckMoveTime, automaticNeckMovePreviousEulerAngles.x, automaticNeckMoveNextEulerAngles.x, automaticNeckMoveDuration)
				, Interpolation.GetValue(automaticNeckMoveStyle, automaticNeckMoveTime, automaticNeckMovePreviousEulerAngles.y, automaticNeckMoveNextEulerAngles.y, automaticNeckMoveDuration));
		}

		// Keeps the mouse angles in step, so control resumes from the scripted angles without a
		// jump.
		variables.mouseLookRotation = SSUtils.GetAngleRestricted180Sides(variables.lookRotation);

		UpdateLookValues();
	}
	
	/// <summary>
	/// During a scripted look the angles are applied directly. Otherwise the neck and body ease
	/// toward lookRotation. Worked example: strength factor 1, lookSpeedFactor 1, lerp speed 12.5,
	/// mouse speed 1 and a 0.02 s frame give a factor of 0.25, a quarter of the remaining turn per
	/// frame. Quaternion.Slerp clamps a factor above 1, so a very long frame snaps straight to the
	/// target.
	/// </summary>
	private void UpdateLookValues() {
		if(automaticNeckTargetCurrent != null) {
			ResetLookValues();
		}
		else {
			Settings settings = Settings.Get();
			float mouseSpeedFactor;

			if(settings == null) {
				mouseSpeedFactor = 1F;
			}
			else {
				mouseSpeedFactor = settings.controls.mouseSpeed;
			}

			float factor = GetStrengthCurrentFactor() * attributes.lookSpeedFactor * attributes.lookRotationLerpSpeed * mouseSpeedFactor * GameController.GetDTWithGameSpeed();
			
			if(factor > 0F) {
				Quaternion quaternionTarget = Quaternion.Euler(variables.lookRotation);

				// Both transforms ease toward the same full target. The line after each slerp
				// rewrites that transform's angles so that, as in ResetLookValues, the neck
				// carries the pitch and the body the yaw.
				structure.neck.rotation = Quaternion.Slerp(structure.neck.rotation, quaternionTarget, factor);
				structure.neck.localEulerAngles = V3.ResetYZ(structure.neck.localEulerAngles);

				transform.rotation = Quaternion.Slerp(transform.rotation, quaternionTarget, factor);
				transform.eulerAngles = V3.ResetXZ(transform.eulerAngles);
			}
		}
	}
	
	/// <summary>
	/// Applies lookRotation at once, without easing: the pitch to the neck's local angles and the
	/// yaw to the body.
	/// </summary>
	public void ResetLookValues() {
		structure.neck.localEulerAngles = V3.SetXResetYZ(variables.lookRotation.x);
		transform.eulerAngles = V3.SetYResetXZ(variables.lookRotation.y);
	}
	
	/// <summary>
	/// Takes the angles the neck and body show right now as the new look target, with the pitch
	/// clamped, so any easing still in progress stops where it is. Inventory presentation and
	/// SetLocation call this.
	/// </summary>
	public void StopLookValues() {
		Vector2 newMouseLookRotation = SSUtils.GetAngleRestricted180Sides(V2.SetXY(structure.neck.localEulerAngles.x, transform.eulerAngles.y));

		newMouseLookRotation.x = Mathf.Clamp(newMouseLookRotation.x, attributes.lookRotationYMinimum, attributes.lookRotationYMaximum);

		variables.mouseLookRotation = newMouseLookRotation;
		variables.lookRotation = newMouseLookRotation;
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// MOVE
	//
	private void Move(Vector3 displacement) {
		controller.Move(displacement);
	}
	
	/// <summary>
	/// Unity calls this during Move for each collider touched. Standing on an object in the
	/// movingCollisions layer parents the player to it, so the object carries the player; touching
	/// anything in another layer calls ResetCollidingPlatform.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit) {
		if(!hit.gameObject.activeSelf) {
			return;
		}

		if(hit.gameObject.layer == Settings.Get().layers.movingCollisions.Id()) {
			// Parenting happens only when the flags report contact below, and only once for each
			// new platform.
			if(((int)controller.collisionFlags & (int)CollisionFlags.Below) != 0) {
				if(previousCollidingPlatform != hit.gameObject) {
					transform.parent = hit.transform;
					previousCollidingPlatform = hit.gameObject;
				}
			}
		}
		else{
			ResetCollidingPlatform();
		}
	}
	
	/// <summary>
	/// Leaving a platform takes two calls: the first only clears previousCollidingPlatform, and the
	/// next moves the player back under the dynamic world's main transform. While lockParentReset
	/// is set, neither the parent nor the remembered platform changes.
	/// </summary>
	void ResetCollidingPlatform() {
		if(attributes.lockParentReset) {
			return;
		}

		if(previousCollidingPlatform == null) {
			GameWorldDynamic gameWorldDynamic = GameController.GetDynamicWorld();

			if(gameWorldDynamic != null && transform.parent != gameWorldDynamic.main) {
				transform.parent = gameWorldDynamic.main; 
			}
		}		
		
		if(previousCollidingPlatform != null) {
			previousCollidingPlatform = null;
		}
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// MOVEMENTS
	//
	private bool UpdateVerticalMovements() {
		if(!UpdateVerticalMovementsGravity(false)) {
			return false;
		}

		Settings settings = Settings.Get();
		Settings.Controls controls = settings.controls;

		if(controller.isGrounded) {
			noGroundedTimeCurrent = 0F;

			if(state == PlayerState.Alive && !attributes.lockDisplacementBasic) {
				// Holding crouch lowers the body over crouchTimeMax seconds, and releasing it
				// raises the body back. Each direction continues only while Physics.CheckCapsule
				// finds nothing on crouchCollisionsCheck up to that direction's body marker, so
				// something overhead keeps the player crouched.
				if(IsAvailableToCrouch() && Input.GetKey(controls.crouch)) {
					if(crouchTimeCurrent < attributes.crouchTimeMax && !CheckControllerVerticalAttributes(references.bodyMin)) {
						UpdateCrouchMovementDown(1F);
					}
				}
				else if(!inventory.IsWorking() && crouchTimeCurrent > 0F && !CheckControllerVerticalAttributes(references.bodyMax)) {
						UpdateCrouchMovementUp(1F);
				}
			}
		}
		else {
			//Bird Fly
			if(attributes.lockDisplacementBasic) {
				// With lockDisplacementBasic set the player flies: holding crouch in the air moves
				// down at jump power, the reverse of the jump key in UpdateOutGroundMovements.
				if(state == PlayerState.Alive && IsAvailableToFloat() && Input.GetKey(controls.crouch)) {
					gravity = -(attributes.jumpPower * attributes.jumpPowerFactor * GetStrengthCurrentFactor());
					
					if(!attributes.lockGravity) {
						Move(Vector3.up * gravity * GameController.GetDTWithGameSpeed()); 
					}
				}
			}
			else if(IsGrounded()) {
				// Air time grows only while it is still under the cap and stops there, at which
				// point IsGrounded turns false. Worked example with the cap at 0.25: 0.1 s after
				// walking off an edge, a jump is still accepted.
				noGroundedTimeCurrent += GameController.GetDTWithGameSpeed();
				
				if(noGroundedTimeCurrent > attributes.noGroundedDurationToJump) {
					noGroundedTimeCurrent = attributes.noGroundedDurationToJump;
				}
			}
		}
		
		float crouchTimePosition;

		// The two ends are set exactly, so no tween is evaluated at rest; in between, the body
		// height eases from the standing marker to the crouched one.
		if(crouchTimeCurrent == 0F) {
			crouchTimePosition = references.bodyMax.position.y;
		}
		else if(crouchTimeCurrent == attributes.crouchTimeMax) {
			crouchTimePosition = references.bodyMin.position.y;
		}
		else {
			crouchTimePosition = SSUtils.AccelerationTween(crouchTimeCurrent, references.bodyMax.position.y, references.bodyMin.position.y, attributes.crouchTimeMax);
		}

		structure.body.position = V3.SetY(structure.body.position, crouchTimePosition);

		// The collider switches to the crouched height only when fully crouched; while partly
		// crouched it keeps the standing height.
		UpdateCollisionHeight();
		
		return true;
	}
	
	/// <summary>
	/// Adds gravity to the vertical speed and moves, then reads the collision flags: no contact
	/// detaches from a platform, contact below is a landing, contact above is a head hit. It
	/// returns false after starting a death plot. Gravity is skipped while grounded on a moving
	/// platform, so the parent carries the player.
	/// </summary>
	private bool UpdateVerticalMovementsGravity(bool forceGravityLockOff) {
		if(previousCollidingPlatform == null || (previousCollidingPlatform != null && !controller.isGrounded)) {
			if(forceGravityLockOff || !attributes.lockGravity) {
				// Worked example with Physics.gravity.y at -9.81 and gravityFactor 1: each second
				// adds -9.81, so a fall from rest passes the FallHit limit of 36 after about 3.7 s
				// and the void limit of 72 after about 7.3 s.
				gravity += Physics.gravity.y * attributes.gravityFactor * GameController.GetDTWithGameSpeed();
				Move(Vector3.up * gravity * GameController.GetDTWithGameSpeed());
			}
		}
		
		// Downward speed as a positive number; while moving upward it is negative and never passes
		// the limits.
		float gravityAbs = -gravity;
		
		if(controller.collisionFlags == CollisionFlags.None) {
			ResetCollidingPlatform();
		}
		else if(((int)controller.collisionFlags & (int)CollisionFlags.Below) != 0) {
			// The air time from before this landing decides below whether it counts as a real
			// landing.
			float noGroundedTimePrevious = noGroundedTimeCurrent;

			gravity = 0F;
			noGroundedTimeCurrent = 0F;
			
			// Touching the ground faster than gravityMaxAcceptedForFallHit starts a death plot and
			// skips the rest of the frame's movement.
			if(gravityAbs > attributes.gravityMaxAcceptedForFallHit) {
				LevelManager.MakePlot(Action.Plot.DieFallHit);
				return false;
			}
			
			// Only a landing after at least noGroundedDurationToJump in the air scales both axis
			// speeds by moveSpeedFactorWhenLand (0.5, so 100 % becomes 50 %) and may play the land
			// sound; a shorter time in the air does neither.
			if(noGroundedTimePrevious >= attributes.noGroundedDurationToJump) {
				moveSpeedForwardCurrent *= attributes.moveSpeedFactorWhenLand;
				moveSpeedSideStepsCurrent *= attributes.moveSpeedFactorWhenLand;
				
				if(gravityAbs >= attributes.gravityMinToDropLandSound) {
					EnvironmentManager.MakeEffect(EnvironmentManager.EffectType.PlayPlayerSoundLand);
				}
			}
		}
		//Reach head on upside
		else if(((int)controller.collisionFlags & (int)CollisionFlags.Above) != 0) {
			// A head hit cancels only upward speed; a downward speed is kept.
			if(gravity > 0F) {
				gravity -= gravity;
			}
		}
		
		// A fall that passes gravityMaxAcceptedForFallVoid without landing also starts a death
		// plot.
		if(gravityAbs > attributes.gravityMaxAcceptedForFallVoid) {
			LevelManager.MakePlot(Action.Plot.DieFall);
			return false;
		}
		
		// While grounded after the Move, gravity restarts from zero, so speed does not build up
		// while standing.
		if(controller.isGrounded) {
			gravity = 0F;
		}
		
		return true;
	}

	private bool IsAvailableToCrouch() {
		if(attributes.lockCrouch) {
			return false;
		}
		
		if(inventory.IsWorking()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Both crouch steps move crouchTimeCurrent by game-speed time times factor and clamp it to
	/// 0..crouchTimeMax; each returns false when already at its end.
	/// </summary>
	private bool UpdateCrouchMovementDown(float factor) {
		if(crouchTimeCurrent < attributes.crouchTimeMax) {
			crouchTimeCurrent += GameController.GetDTWithGameSpeed() * factor;
			
			if(crouchTimeCurrent > attributes.crouchTimeMax) {
				crouchTimeCurrent = attributes.crouchTimeMax; 
			}
			
			return true;
		}
		
		return false;
	}
	
	private bool UpdateCrouchMovementUp(float factor) {
		if(crouchTimeCurrent > 0F) {
			crouchTimeCurrent -= GameController.GetDTWithGameSpeed() * factor;
		   
			if(crouchTimeCurrent < 0F) {
				crouchTimeCurrent = 0F;  
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Tests a capsule from one radius above the player's origin up to one radius below the given
	/// body marker, against crouchCollisionsCheck only; true means something is in the way.
	/// </summary>
	private bool CheckControllerVerticalAttributes(Transform body) {
		return Physics.CheckCapsule(V3.AddY(transform.position, controller.radius), V3.SetY(transform.position, body.position.y - controller.radius), controller.radius, references.crouchCollisionsCheck);
	}
	
	/// <summary>
	/// The same test as the public IsCrouch.
	/// </summary>
	private bool IsFullyCrouch() {
		return (crouchTimeCurrent >= attributes.crouchTimeMax);
	}

	/// <summary>
	/// Worked example: bodyMax 1.8 above the player's origin gives a height of 1.8 and a centre 0.9
	/// up. The heights come from the marker transforms' world positions.
	/// </summary>
	void UpdateCollisionHeight() {
		Transform body;

		if(IsFullyCrouch()) {
			body = references.bodyMin;
		}
		else {
			body = references.bodyMax;
		}

		controller.height = body.position.y - transform.position.y;
		controller.center = V3.SetYResetXZ(controller.height * 0.5F);
	}

	/// <summary>
	/// Builds a top speed from moveSpeed and every factor, updates each axis' signed percentage,
	/// then moves the controller relative to the body's yaw, or along the neck in fly mode.
	/// </summary>
	private void UpdateHorizontalMovements() {
		if(state == PlayerState.Alive) {
			bool holdingForward;
			bool holdingBackward;
			bool holdingLeftSideStep;
			bool holdingRightSideStep;
			bool holdingDeceleration;
			Settings settings = Settings.Get();
			Settings.Controls controls = settings.controls;
			
			// Blocked input still runs the code below with no keys held, so the speeds slow down
			// instead of stopping at once.
			if(IsAvailableToDisplace()) {
				holdingForward = Input.GetKey(controls.moveForward);
				holdingBackward = Input.GetKey(controls.moveBackward);
				holdingLeftSideStep = Input.GetKey(controls.moveLeftSideStep);
				holdingRightSideStep = Input.GetKey(controls.moveRightSideStep); 
			}
			else {
				holdingForward = false;
				holdingBackward = false;
				holdingLeftSideStep = false;
				holdingRightSideStep = false;
			}
			
			if(IsAvailableToChangeSpeed()) {
				holdingDeceleration = Input.GetKey(controls.deceleration);
			}
			else {
				holdingDeceleration = false;
			}

			// Releasing every move key restarts the step-sound distance.
			if(!holdingForward && !holdingBackward && !holdingLeftSideStep && !holdingRightSideStep) {
				ResetStepsDisplacement();
			}

			float speedFinal = attributes.moveSpeed * GetStrengthCurrentFactor() * attributes.moveSpeedFactor;
			
			// A zero top speed leaves early, which keeps moveForceLast and the axis percentages
			// from the last frame that got this far.
			if(speedFinal == 0F) {
				return;
			}

			// The change key and lockOriginalSpeed swap roles. Normally, holding the key applies
			// moveSpeedChangerFactor (0.5, half speed); with lockOriginalSpeed set, the factor
			// applies unless the key is held.
			if((holdingDeceleration && !attributes.lockOriginalSpeed) || (!holdingDeceleration && attributes.lockOriginalSpeed)) {
				speedFinal *= attributes.moveSpeedChangerFactor;
			}
			
			if(interactiveMovableCurrent != null) {
				speedFinal *= attributes.moveSpeedWhenHoldingFactor;
			}
			
			// Worked example with moveCrouchSpeedFactor 0.25: standing gives 1, half crouched
			// gives 1 - 0.75 × 0.5 = 0.625, and fully crouched gives 0.25.
			speedFinal *= (1F - (1F - attributes.moveCrouchSpeedFactor) * crouchTimeCurrent / attributes.crouchTimeMax);
			
			// Sideways uses the same cap in both directions, while forward and backward differ.
			// With the defaults of 75 % sideways, 100 % forward and 50 % backward, and moveSpeed
			// 10, the top speeds are 7.5, 10 and 5 units per second.
			float speedCurrentSideSteps = UpdateAndGetMoveSpeed(holdingRightSideStep, holdingLeftSideStep, ref moveSpeedSideStepsCurrent, speedFinal, attributes.moveSidesSpeedPercent, attributes.moveSidesSpeedPercent);
			float speedCurrentForward = UpdateAndGetMoveSpeed(holdingForward, holdingBackward, ref moveSpeedForwardCurrent, speedFinal, attributes.moveForwardSpeedPercent, attributes.moveBackwardSpeedPercent);
			
			if(debugSpeedUp) {
				speedCurrentSideSteps *= 3F;
				speedCurrentForward *= 3F;
			}

			if(speedCurrentSideSteps != 0 || speedCurrentForward != 0) {
				float DTFinal = GameController.GetDTWithGameSpeed();

				if(!attributes.lockDisplacement) {
					// Fly mode moves along the neck's right and forward axes, so looking up
					// climbs, and it holds the vertical speed at zero. Normal mode turns the input
					// by the body's yaw only.
					if(attributes.lockDisplacementBasic) {
						Transform neckT = structure.neck.transform;
						Move((speedCurrentSideSteps * neckT.right * DTFinal) + (speedCurrentForward * neckT.forward * DTFinal));
						gravity = 0F;
					}
					else {
						Move(Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up) * (V3.SetXZResetY(speedCurrentSideSteps, speedCurrentForward) * DTFinal) );
					}
				}

				// moveForceLast keeps the larger absolute axis speed; for example, 7.5 sideways
				// and 5 backward give 7.5.
				speedCurrentSideSteps = Mathf.Abs(speedCurrentSideSteps);
				speedCurrentForward = Mathf.Abs(speedCurrentForward);

				if(speedCurrentSideSteps > speedCurrentForward) {
					moveForceLast = speedCurrentSideSteps;
				}
				else {
					moveForceLast = speedCurrentForward;
				}
			}
			else {
				moveForceLast = 0F;
			}
		}
	}
	
	/// <summary>
	/// These availability checks share the inventory-working test, so an open group or item stops
	/// movement, speed changes, crouching, jumping, flying and interactions alike.
	/// </summary>
	private bool IsAvailableToDisplace() {
		if(attributes.lockDisplacement) {
			return false;
		}
		
		if(inventory.IsWorking()) {
			return false;
		}

		return true;
	}
	
	private bool IsAvailableToChangeSpeed() {
		if(attributes.lockSpeedChanger) {
			return false;
		}
		
		if(inventory.IsWorking()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// speedCurrent is a signed percentage of the axis' top speed. Holding a key pushes it at
	/// moveAccelerationPercent per second, and the positive key wins over the negative one. With no
	/// key it returns to zero at moveDeccelerationPercent without overshooting. While not grounded,
	/// the air factors slow both. Worked example: from 0 at 200 % per second, forward reaches its
	/// 100 % cap after 0.5 s; once released, 400 % per second brings it back in 0.25 s, or in 1 s
	/// in the air at 0.25.
	/// </summary>
	private float UpdateAndGetMoveSpeed(bool holdingPositiveKey, bool holdingNegativeKey, ref float speedCurrent, float speedFinal, float speedPercentPositive, float speedPercentNegative) {
		if(holdingPositiveKey || holdingNegativeKey) {
			float factor = attributes.moveAccelerationPercent * GameController.GetDTWithGameSpeed();
			
			if(!IsGrounded()) {
				factor *= attributes.moveAccelerationFactorOnAir;
			}
			
			if(holdingPositiveKey) {
				speedCurrent += factor;
			}
			else {
				speedCurrent -= factor;
			}
		}
		else {
			float factor = attributes.moveDeccelerationPercent * GameController.GetDTWithGameSpeed();
			
			if(!IsGrounded()) {
				factor *= attributes.moveDeccelerationFactorOnAir;
			}
			
			if(speedCurrent < 0F) {
				speedCurrent += factor;
				
				if(speedCurrent > 0F) {
					speedCurrent = 0F; 
				}
			}
			else if(speedCurrent > 0F) {
				speedCurrent -= factor;

				if(speedCurrent < 0F) {
					speedCurrent = 0F; 
				}
			}
		}
		
		// The clamp runs every frame, so a lowered percent attribute takes effect at once.
		if(speedCurrent > speedPercentPositive) {        
			speedCurrent = (speedPercentPositive);
		}
		else if(speedCurrent < -speedPercentNegative) {
			speedCurrent = -(speedPercentNegative);
		}
		
		if(speedCurrent == 0F) {
			return 0F;
		}
		
		// Worked example: 50 % with a top speed of 10 gives 5 units per second.
		return (speedCurrent * speedFinal) / 100F;
	}

	/// <summary>
	/// Handles the jump key. In fly mode, holding it climbs at jump power every frame; otherwise a
	/// press while grounded and past the landing cooldown starts a jump.
	/// </summary>
	private void UpdateOutGroundMovements() {
		if(state == PlayerState.Alive) {
			Settings settings = Settings.Get();
			Settings.Controls controls = settings.controls;

			//Bird Fly	
			if(attributes.lockDisplacementBasic) {
				if(state == PlayerState.Alive && IsAvailableToFloat() && Input.GetKey(controls.jump)) {
					gravity = attributes.jumpPower * attributes.jumpPowerFactor * GetStrengthCurrentFactor();
					
					if(!attributes.lockGravity) {
						Move(Vector3.up * gravity * GameController.GetDTWithGameSpeed()); 
					}
					
					noGroundedTimeCurrent = attributes.noGroundedDurationToJump;
					ResetStepsDisplacement();
				}
			}
			else if(IsGrounded()) {
				// The cooldown set at the jump counts down only once grounded again, so with
				// groundedToJumpDuration 0.25 the next jump is accepted 0.25 s after landing.
				if(groundedToJumpTimeCurrent > 0F) {
					groundedToJumpTimeCurrent -= GameController.GetDTWithGameSpeed();
					
					if(groundedToJumpTimeCurrent < 0F) {
						groundedToJumpTimeCurrent = 0F;    
					}
				}
				else if(IsAvailableToJump() && Input.GetKeyDown(controls.jump)) {
					// Worked example: jumpPower 12 with factors 1 starts the jump at 12 upward;
					// with gravity at -9.81 it peaks after about 1.2 s.
					gravity = attributes.jumpPower * attributes.jumpPowerFactor * GetStrengthCurrentFactor();
					
					if(!attributes.lockGravity) {
						Move(Vector3.up * gravity * GameController.GetDTWithGameSpeed()); 
					}
					
					groundedToJumpTimeCurrent = attributes.groundedToJumpDuration;
					// Filling the air time ends the grounded state at once, so a second press in
					// the air is refused.
					noGroundedTimeCurrent = attributes.noGroundedDurationToJump;
					ResetStepsDisplacement();
					
					// An item in hand is put away and queued in showItemBaseNext, so
					// UpdateInventory can show it again after landing.
					if(inventory.IsUsingItem()) {
						variables.showItemBaseCurrent = null;
						variables.showItemBaseNext = inventory.GetItemFromIndex(inventory.itemCurrent.groupType, inventory.itemCurrentIndex);
						inventory.HideUsingItem();
					}
					
					EnvironmentManager.MakeEffect(EnvironmentManager.EffectType.PlayPlayerSoundJump);
				}
			}
		}
	}
    
    /// <summary>
    /// Flying needs only an unlocked jump and a non-working inventory; unlike a jump, it ignores
    /// crouching and the item use transition.
    /// </summary>
    private bool IsAvailableToFloat() {
		if(attributes.lockJump) {
			return false;
		}

		if(inventory.IsWorking()) {
			return false;
		}

		return true;
	}

	private bool IsAvailableToJump() {
		if(attributes.lockJump) {
			return false;
		}
		
		if(IsFullyCrouch()) {
			return false;
		}
		
		if(inventory.IsWorking()) {
			return false;
		}
		
		if(inventory.IsAlmostUsingItem()) {
			return false;
		}

		return true;
	}
    
    private void ResetStepsDisplacement() {
		stepsDisplacementCurrent = 0F;
	}
	
	/// <summary>
	/// Step distance grows only while grounded and fully standing. It adds the capped speed times
	/// game-speed time; for example, 10 units per second capped to 7.5 adds 0.15 in a 0.02 s frame.
	/// The accumulator then takes whatever value CheckAndPlayPlayerSoundStep returns.
	/// </summary>
	private void UpdateSteps() {
		if(!IsGrounded()) {
			return;
		}
		
		if(crouchTimeCurrent != 0F) {
			return;
		}
		
		float displacementCurrentRestricted = moveForceLast;
		
		if(displacementCurrentRestricted > attributes.stepsDisplacementMax) {
			displacementCurrentRestricted = attributes.stepsDisplacementMax; 
		}

		stepsDisplacementCurrent += displacementCurrentRestricted * GameController.GetDTWithGameSpeed();

		stepsDisplacementCurrent = EnvironmentManager.CheckAndPlayPlayerSoundStep(stepsDisplacementCurrent);
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// INTERACTIONS
	//
	private void UpdateInteractions() {
		if(!IsAvailableToInteract()) {
			InteractiveManager.DeactivateAllInteractives();
			return;
		}

		Settings settings = Settings.Get();
		Settings.Controls controls = settings.controls;
		Interactive interactivePossibility = InteractiveManager.CheckAndGetInteractive(this, structure.interactor);
		
		if(interactiveMovableCurrent == null) {
			if(interactivePossibility != null) {
				if(Input.GetKeyDown(controls.interactAndPushObjetcs) || Input.GetKeyDown(controls.pullObjects) || (checkInteractiveNextTime && !inventory.IsHidingUsingItem())) {
					if(checkInteractiveNextTime) {
						checkInteractiveNextTime = false;
					}

					bool interactiveTaken;

					// While an item is in hand, the interactive must accept that item through
					// CheckItemsRestriction.
					if(!inventory.IsUsingItem() || (inventory.IsUsingItem() && interactivePossibility.CheckItemsRestriction(inventory.itemCurrent))) {
						interactiveTaken = TakeInteractive(interactivePossibility);
					}
					else {
						interactiveTaken = false;
					}
					
					if(!interactiveTaken) {
						// A failed take of an InteractiveItem while another item is in hand puts
						// that item away and retries on a later frame; any other failure plays the
						// cannot-take sound.
						if(interactivePossibility.GetType() == typeof(InteractiveItem) && inventory.IsUsingItem()) {
							checkInteractiveNextTime = true;
							inventory.HideUsingItem();
						}
						else {
							interactingItems.CannotTake();
						}
					}
				}
			}
		}
		else {
			if(Input.GetKeyUp(controls.interactAndPushObjetcs) || Input.GetKeyUp(controls.pullObjects) || !interactiveMovableCurrent.CheckDistance(transform, structure.neck.position, structure.interactor)) {
				LeaveInteractive();
			}
			else {
				HoldInteractive();
			}
		}
	}

	private bool IsAvailableToInteract() {
		if(attributes.lockInteractions) {
			return false;
		}
		
		if(inventory.IsWorking()) {
			return false;
		}
		
		if(inventory.IsShowingUsingItem()) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Returns false only when CheckRestrictions refuses, and true otherwise, even when no branch
	/// matches. Each branch compares the exact runtime type, so a subclass of these types matches
	/// none of them.
	/// </summary>
	private bool TakeInteractive(Interactive interactivePossibility) {
		if(!interactivePossibility.CheckRestrictions(inventory)) {
			return false;
		}

		if(interactivePossibility.GetType() == typeof(InteractiveMovable)) {
			InteractiveMovable interactiveMovablePossibility = interactivePossibility as InteractiveMovable;
			
			// A movable that cannot move still runs WorkAtTake but is not held.
			if(interactiveMovablePossibility.IsMoveable()) {
				interactiveMovableCurrent = interactivePossibility;
			}
			
			interactiveMovablePossibility.WorkAtTake(inventory);
		}
		else if (interactivePossibility.GetType() == typeof(InteractiveAbility)) {
			InteractiveAbility interactiveAbility = interactivePossibility as InteractiveAbility;
			Ability ability = interactiveAbility.TakeAbility();

			if(ability != null) {
				AddAbility(ability);
			}
			
			interactiveAbility.WorkAtTake(inventory);
			
			// The ability's interactive is destroyed only when an ability was taken, and only
			// after WorkAtTake has run on it.
			if(ability != null) {
				interactiveAbility.DestroyBasicObject();
			}
		}
		else if (interactivePossibility.GetType() == typeof(InteractiveItem)) {
			InteractiveItem interactiveItem = interactivePossibility as InteractiveItem;
			ItemBase itemBase = interactiveItem.PickupItem();

			if(itemBase != null) {
				SaveItem(itemBase);
			}
			
			interactiveItem.WorkAtTake(inventory);
			
			// The item's interactive is destroyed only when PickupItem gave no item; when an item
			// was given, the interactive stays.
			if(itemBase == null) {
				interactiveItem.DestroyBasicObject();
			}
		}
		else if (interactivePossibility.GetType() == typeof(InteractiveButton)) {
			interactivePossibility.WorkAtTake(inventory);
		}

		return true;
	}
	
	/// <summary>
	/// Registers the picked entry, attaches it under the inventory holder and turns the view to it.
	/// When replaying, the replay data is saved; otherwise the contents of the Notes and
	/// Collectibles groups are written to the progression settings.
	/// </summary>
	private void SaveItem(ItemBase item) {
		ItemBase itemPointed = inventory.Pickup(item);

		if(itemPointed != null) {
			itemPointed.Pickup(structure.inventoryItems);
			ShowInventoryItems(itemPointed);
		}

		if(Settings.Get().game.replaying) {
			GameController.SaveDataReplay();
		}
		else {
			foreach(ItemGroup itemGroup in inventory.itemGroups) {
				if(itemGroup.groupType == ItemGroup.Type.Notes || itemGroup.groupType == ItemGroup.Type.Collectibles) {
					Settings.Get().progression.SaveItems(itemGroup.groupType, itemGroup.items);
				}
			}
		}
	}

	/// <summary>
	/// On a frame where the held object's restrictions fail, nothing is applied and the object
	/// stays held. Worked example: force 5000 with strength factor 0.6 gives 3000 along the neck's
	/// forward axis, negated while the pull key is held.
	/// </summary>
	private void HoldInteractive() {
		if(!interactiveMovableCurrent.CheckRestrictions(inventory)) {
			return;
		}

		interactiveMovableCurrent.WorkAtHold(inventory);
		
		if(interactiveMovableCurrent.GetType() == typeof(InteractiveMovable)) {
			InteractiveMovable interactiveMovablePossibility = interactiveMovableCurrent as InteractiveMovable;
			Transform neckT = structure.neck.transform;
			float power = attributes.interactiveMovableCurrentForce * GetStrengthCurrentFactor();
			
			Settings settings = Settings.Get();
			Settings.Controls controls = settings.controls;
			
			if(Input.GetKey(controls.pullObjects)) {
				power = -power;
			}
			
			interactiveMovablePossibility.SetCurrentSpeed(power * neckT.forward);
		}
	}

	/// <summary>
	/// UpdateInteractions only tries a new take while interactiveMovableCurrent is null, so this
	/// release must happen first.
	/// </summary>
	private void LeaveInteractive() {
		interactiveMovableCurrent.WorkAtLeave(inventory);
		interactiveMovableCurrent = null;
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// INTERACTIVE ITEMS
	//
	private void UpdateInteractiveItems() {
		if(state != PlayerState.Alive) {
			return;
		}

		if(attributes.lockInteractions) {
			return;
		}
		
		if(inventory.IsOn()) {
			return;
		}

		interactingItems.Update(InteractiveManager.GetSelected());
	}
	//
	//##############################################################################################################

	//##############################################################################################################
	// VIEW
	//
	private void UpdateView() {
		if(state == PlayerState.Alive) {
			UpdateBread();
			UpdateShake();
		}
	}

	/// <summary>
	/// While grounded, unlocked and with the inventory not working, a sine clock moves the head up
	/// and down and the item holder in two directions. When any of these conditions stops, the
	/// clock resets and the last offsets ease back to zero over breadResetDurationWhenOff.
	/// </summary>
	private void UpdateBread() {
		if(IsGrounded() && !attributes.lockBread && !inventory.IsWorking()) {
			if(breadOffCurrentTime != 0F) {
				breadOffCurrentTime = 0F;
			}

			breadTimeCurrent += GameController.GetDTWithGameSpeed();

			// Worked example: moveForceLast 10 × 1.875 = 18.75, capped to 12. The clock then runs
			// 1 + (12 / 10) × 16 = 20.2 times as fast, so one cycle of breadBasicDuration 5.5
			// takes about 0.27 s.
			float horizontalMoveCurrent = moveForceLast * attributes.breadSpeedFromMoveFactor;
					
			if(horizontalMoveCurrent > attributes.breadMoveDisplacementMax) {
				horizontalMoveCurrent = attributes.breadMoveDisplacementMax;
			}

			if(horizontalMoveCurrent > 0F) {
				breadTimeCurrent += ((horizontalMoveCurrent / attributes.moveSpeed) * attributes.breadMoveSpeedPlus) * GameController.GetDTWithGameSpeed();
			}

			float breadTimeRestricted = 2F * Mathf.PI * breadTimeCurrent / attributes.breadBasicDuration;
			
			// The sideways part uses half the angle, so it makes one swing for every two vertical
			// cycles. With the 12 from above, its amplitude is 12 × 0.005 = 0.06, while the
			// vertical amplitude is 0.02 + 12 × 0.00625 = 0.095.
			float positionOffsetX = (horizontalMoveCurrent * attributes.breadHorizontalOpeningSizeFromMoveFactor) * Mathf.Sin(breadTimeRestricted/2F);
			float positionOffsetY = (attributes.breadVerticalOpeningSize + (horizontalMoveCurrent * attributes.breadVerticalOpeningSizeFromMoveFactor)) * Mathf.Sin(breadTimeRestricted);

			breadLastPositionOffset = V3.SetXYResetZ(positionOffsetX, positionOffsetY);
			
			// Only the vertical part moves the head. The item holder follows both parts at
			// breadVerticalOpeningSizeItemsFactor (0.95) of them, so held items sway and lag slightly.
			structure.head.localPosition = V3.SetYResetXZ(breadLastPositionOffset.y);
			structure.inventoryItems.localPosition = V3.SetXYResetZ(breadLastPositionOffset.x * attributes.breadVerticalOpeningSizeItemsFactor, breadLastPositionOffset.y * attributes.breadVerticalOpeningSizeItemsFactor);
		}
		else {
			if(breadTimeCurrent != 0F) {
				breadTimeCurrent = 0F;
			}

			// The return to rest runs once per stop: breadOffCurrentTime stops growing at
			// breadResetDurationWhenOff and is zeroed only when the offsets start again.
			if(breadOffCurrentTime < attributes.breadResetDurationWhenOff) {
				breadOffCurrentTime += GameController.GetDTWithGameSpeed();
				structure.head.localPosition = V3.SetYResetXZ(SSUtils.DeccelerationTween(breadOffCurrentTime, breadLastPositionOffset.y, 0F, attributes.breadResetDurationWhenOff));
				structure.inventoryItems.localPosition = V3.SetXYResetZ(SSUtils.DeccelerationTween(breadOffCurrentTime, breadLastPositionOffset.x * attributes.breadVerticalOpeningSizeItemsFactor, 0F, attributes.breadResetDurationWhenOff)
					, SSUtils.DeccelerationTween(breadOffCurrentTime, breadLastPositionOffset.y * attributes.breadVerticalOpeningSizeItemsFactor, 0F, attributes.breadResetDurationWhenOff));
			}
		}
	}

	/// <summary>
	/// Steps are checked before and after the clock advances, so a finished program does no further
	/// work and a step boundary crossed this frame is resolved before the torso is placed.
	/// </summary>
	private void UpdateShake() {
		if(shakeSteps == null) {
			return;
		}
		
		if(CheckAndSetNextShakeState()) {
			return;
		}
		
		shakeCurrentTime += GameController.GetDTWithGameSpeed();
		
		if(!CheckAndSetNextShakeState()) {
			SetShakeCurrentOpeningSize();
		}
	}
	
	/// <summary>
	/// Each step eases the torso's local X from minus half the previous width to plus half the
	/// current width, and odd steps are mirrored, so the motion meets at each boundary and swings
	/// side to side. Worked example with widths 0.2 then 0.15: step 0 goes from -0.1 to 0.1, and
	/// step 1 from 0.1 to -0.075.
	/// </summary>
	private void SetShakeCurrentOpeningSize() {
		float currentSize = SSUtils.LinearTween(shakeCurrentTime, shakePreviousPosX, shakeNextPosX, shakeCurrentDuration);
		
		if(shakeCurrentStep % 2 != 0) {
			currentSize = -currentSize;
		}
		
		structure.torso.localPosition = V3.SetX(Vector3.zero, currentSize);
	}
	
	/// <summary>
	/// Returns true once the program has ended, after centring the torso. Time that overflows a
	/// step carries into the next one, rescaled to its length. Worked example: 0.45 s into a 0.4 s
	/// step leaves 0.05 s, which becomes 0.0375 s in a 0.3 s step.
	/// </summary>
	private bool CheckAndSetNextShakeState() {
		if(shakeCurrentStep >= shakeSteps.Length) {
			return true;
		}
		
		while(shakeCurrentTime >= shakeCurrentDuration) {
			shakePreviousStepOpeningSize = shakeSteps[shakeCurrentStep].openingSize;
			shakeCurrentStep++;
			
			if(shakeCurrentStep >= shakeSteps.Length) {
				structure.torso.localPosition = V3.Reset();
				return true;
			}
			
			float previousDuration = shakeCurrentDuration;
			
			shakeCurrentDuration = shakeSteps[shakeCurrentStep].duration;
			shakeCurrentOpeningSize = shakeSteps[shakeCurrentStep].openingSize;
			SetShakeTweenPositions();
			
			while(shakeCurrentTime >= previousDuration) {
				shakeCurrentTime -= previousDuration;
			}
			
			if(shakeCurrentTime != 0) {
				shakeCurrentTime = shakeCurrentTime * shakeCurrentDuration / previousDuration;
			}
			
			// The last step runs twice as long and, through SetShakeTweenPositions, ends at zero,
			// so the shake settles back to the centre.
			if(shakeCurrentStep >= shakeSteps.Length - 1) {
				shakeCurrentDuration *= 2F;
			}
		}
		
		return false;
	}
	
	private void SetShakeTweenPositions() {
		shakePreviousPosX = -(shakePreviousStepOpeningSize * 0.5F);
		
		if(shakeCurrentStep >= shakeSteps.Length - 1) {
			shakeNextPosX = 0F;
		}
		else {
			shakeNextPosX = (shakeCurrentOpeningSize * 0.5F);
		}
	}
	//
	//##############################################################################################################

	//##############################################################################################################
	// UPDATE DEBUGS
	//
	private void UpdateDebugs() {
		// Scales the debug marker's Y to the collider height, so it follows crouching.
		debugs.controller.localScale = V3.SetY(debugs.controller.localScale, controller.height);
	}
	//
	//##############################################################################################################
	
	//##############################################################################################################
	// GENERAL
	//
	public void ResetVariables() {
		moveSpeedForwardCurrent = 0F;
		moveSpeedSideStepsCurrent = 0F;
		gravity = 0F;
		crouchTimeCurrent = 0F;
		FixLocation();
		variables.Start(this);
		ResetLookValues();
		automaticNeckTargetCurrent = null;
		breadTimeCurrent = 0;
		structure.Reset();
		previousCollidingPlatform = null;
		stepsDisplacementCurrent = 0F;
		interactiveMovableCurrent = null;
		checkInteractiveNextTime = false;
		inventory.Start();
		interactingItems.Start();
	}
	
	/// <summary>
	/// Worked example with centre 0.9, height 1.8 and radius 0.4: the capsule runs from 0.8 to 2.6
	/// above the origin and is cast straight down without limit on spawnCollisionsCheck. On a hit
	/// the player stands spawnYOffset (0.08) above the hit point; with no hit, the position stays.
	/// </summary>
	public void FixLocation() {
		RaycastHit hitInfo;
		Vector3 positionPoint1 = V3.AddY(transform.position + controller.center, -controller.height * 0.5F + (controller.radius * 2F));
		Vector3 positionPoint2 = V3.AddY(positionPoint1, controller.height);

		if(Physics.CapsuleCast(positionPoint1, positionPoint2, controller.radius, -Vector3.up, out hitInfo, Mathf.Infinity, references.spawnCollisionsCheck)) {
			transform.position = V3.SetY(transform.position, hitInfo.point.y + attributes.spawnYOffset);
		}
	}
	
	public CharacterController GetCharacterController() {
		return controller;
	}
	
	/// <summary>
	/// Based on air time rather than the controller's flag: it stays true for a short time after
	/// leaving the ground and is false right after a jump.
	/// </summary>
	public bool IsGrounded() {
		return (noGroundedTimeCurrent < attributes.noGroundedDurationToJump);
	}

	public bool IsCrouch() {
		return (crouchTimeCurrent >= attributes.crouchTimeMax);
	}
	
	public void SetLocation(Transform newTransform, bool setPositionX, bool setPositionY, bool setPositionZ, bool setRotationX, bool setRotationY, bool setRotationZ) {
		if(setPositionX) {
			transform.position = V3.SetX(transform.position, newTransform.position.x);
		}
		if(setPositionY) {
			transform.position = V3.SetY(transform.position, newTransform.position.y);
		}
		if(setPositionZ) {
			transform.position = V3.SetZ(transform.position, newTransform.position.z);
		}
		if(setRotationX) {
			transform.eulerAngles = V3.SetX(transform.eulerAngles, newTransform.eulerAngles.x);
		}
		if(setRotationY) {
			transform.eulerAngles = V3.SetY(transform.eulerAngles, newTransform.eulerAngles.y);
		}
		if(setRotationZ) {
			transform.eulerAngles = V3.SetZ(transform.eulerAngles, newTransform.eulerAngles.z);
		}
		// The look keeps turning the body to its own target, so the new rotation becomes it.
		if(setRotationX || setRotationY || setRotationZ) {
			StopLookValues();
		}
	}

	public void LookAt(Transform target, bool dynamicTarget, float duration, bool useGameSpeed, InterpolationType style, bool goBackToControllsWhenFinish, Shooter whenFinish) {
		TurnOnAutomaticCamera(target, dynamicTarget, duration, useGameSpeed, style, goBackToControllsWhenFinish, whenFinish);
	}

	/// <summary>
	/// Adds a yaw turn to both look vectors, wraps each into its range, then eases toward the
	/// result as mouse input would.
	/// </summary>
	public void RotateForced(float angleY) {
		variables.mouseLookRotation = V2.AddY(variables.mouseLookRotation, angleY);
		variables.mouseLookRotation = SSUtils.GetAngleRestricted180Sides(variables.mouseLookRotation);
		
		variables.lookRotation = V2.AddY(variables.lookRotation, angleY);
		variables.lookRotation = SSUtils.GetAngleRestricted360(variables.lookRotation);
		
		UpdateLookValues();
	}

	/// <summary>
	/// Sets both look vectors from one pair of angles; the view then eases toward them, or jumps
	/// straight there during a scripted look.
	/// </summary>
	public void SetLookRotation(Vector2 newLookRotation) {
		variables.mouseLookRotation = V2.Set(SSUtils.GetAngleRestricted180Sides(newLookRotation));
		variables.lookRotation = V2.Set(SSUtils.GetAngleRestricted360(newLookRotation));
		
		UpdateLookValues();
	}
	
	public Vector2 GetLookRotation() {
		return variables.lookRotation;
	}
	
	/// <summary>
	/// In Camera mode the player follows the camera from this call on and the player update stops
	/// each frame; Off turns collisions back on.
	/// </summary>
	public void Follow(Variables.Following.Type type) {
		variables.following.Start(type, this);
	}
	
	/// <summary>
	/// Returns whether the player is still alive. Worked examples: with health 10, a value of -5
	/// stores 0, fires ifDie and returns false; a value of 150 stores healthMax 100 and returns
	/// true. A player already at zero or below gets the value stored as given, and ifDie does not
	/// fire.
	/// </summary>
	public bool SetHealth(int value, Shooter ifDie) {
		if(attributes.health != value && value <= 0 && attributes.health > 0) {
			attributes.health = 0;
			
			if(ifDie != null) {
				ifDie.Shoot();
			}

			return false;
		}
		else if(value > Attributes.healthMax) {
			attributes.health = Attributes.healthMax;
		}
		else {
			attributes.health = value;
		}

		return (attributes.health > 0);
	}

	public bool SetHealth(int value) {
		return SetHealth(value, null);
	}

	/// <summary>
	/// Adds value to health. With respectCurrentBlink, a change that arrives while the blink timer
	/// runs is ignored entirely. Only a change that leaves the player alive fires ifWorks and
	/// restarts the blink timer; a fatal change goes through ifDie instead.
	/// </summary>
	public void MakeHealthChange(int value, bool respectCurrentBlink, float blinkDuration, Shooter ifWorks, Shooter ifDie) {
		if(respectCurrentBlink && healthBlinkTimeCurrent > 0F) {
			return;
		}
		
		if(SetHealth(attributes.health + value, ifDie)) {
			if(ifWorks != null) {
				ifWorks.Shoot();
			}

			healthBlinkTimeCurrent = blinkDuration;
		}
	}

	public void MakeHealthChange(int value, bool respectCurrentBlink, float blinkDuration) {
		MakeHealthChange(value, respectCurrentBlink, blinkDuration, null, null);
	}

	public enum KillType {
		Unknown,
		Fall,
		FallHit,
		Instant
	}

	public enum PlayerState {
		Alive,
		Dying,
		Dead
	}

	/// <summary>
	/// Plays a sound only for Fall and FallHit; Unknown and Instant do nothing here, and health and
	/// state are left unchanged.
	/// </summary>
	public void Kill(KillType type) {
		switch(type) {
			case KillType.Fall :
				EnvironmentManager.MakeEffect(EnvironmentManager.EffectType.PlayPlayerSoundFall);
				break;
			case KillType.FallHit :
				EnvironmentManager.MakeEffect(EnvironmentManager.EffectType.PlayPlayerSoundFallHit);
				break;
		}
	}
	
	public void AddAbility(Ability newAbility) {
		abilities.Add(newAbility, structure.abilities);
	}

	public void AddAbilities(Ability[] newAbilities) {
		foreach(Ability abilityCurrent in newAbilities) {
			AddAbility(abilityCurrent);
		}
	}

	public void RemoveAbility(Ability.Id abilityIdToRemove) {
		abilities.Remove(abilityIdToRemove);
	}
	
	public void RemoveAbilities(Ability.Id[] abilityIdsToRemove) {
		foreach(Ability.Id abilityIdCurrent in abilityIdsToRemove) {
			RemoveAbility(abilityIdCurrent);
		}
	}
	
	/// <summary>
	/// Instantiates a copy of each group except those of type None, places it under the inventory
	/// holder at the presentation position, registers it through AddItemGroup and hides it at once.
	/// </summary>
	public void ReceiveItemGroups(ItemGroup[] itemGroups) {
		Transform presentationParentT = structure.inventoryItems;

		for(int itemGroupIndex=0; itemGroupIndex<itemGroups.Length; itemGroupIndex++) {
			if(itemGroups[itemGroupIndex].groupType == ItemGroup.Type.None) {
				continue;
			}
			
			ItemGroup itemGroupNew = Instantiate(itemGroups[itemGroupIndex]) as ItemGroup;
			
			itemGroupNew.transform.parent = presentationParentT;
			itemGroupNew.transform.position = inventory.GetItemPresentationFirstPosition(itemGroupNew, itemGroups);
			itemGroupNew.transform.localEulerAngles = V3.Reset();	
			
			inventory.AddItemGroup(itemGroupNew);
			itemGroupNew.HideNow();
		}
	}
	
	/// <summary>
	/// Works like ReceiveItemGroups for single items and also skips null entries. AddItem puts each
	/// copy into the owned group of its type.
	/// </summary>
	public void ReceiveItems(Item[] items) {
		if(items == null) {
			return;
		}

		Transform presentationParentT = structure.inventoryItems;

		for(int itemIndex=0; itemIndex<items.Length; itemIndex++) {
			if(items[itemIndex] == null) {
				continue;
			}

			if(items[itemIndex].groupType == ItemGroup.Type.None) {
				continue;
			}
			
			Item itemNew = Instantiate(items[itemIndex]) as Item;
			
			itemNew.transform.parent = presentationParentT;
			itemNew.transform.position = inventory.GetItemPresentationFirstPosition(itemNew, items);
			itemNew.transform.localEulerAngles = V3.Reset();	
			
			inventory.AddItem(itemNew);
			itemNew.HideNow();
		}
	}
	
	public void RemoveItems(Item.Type[] itemTypes) {
		foreach(Item.Type itemTypeCurrent in itemTypes) {
			inventory.RemoveItem(itemTypeCurrent);
		}
	}

	/// <summary>
	/// Clears both the in-hand record and any pending show request before hiding, so
	/// UpdateInventory does not bring the item back.
	/// </summary>
	public void HideUsingItem() {
		variables.showItemBaseCurrent = null;
		variables.showItemBaseNext = null;

		if(IsUsingItem()) {
			inventory.HideUsingItem();
		}
	}

	/// <summary>
	/// True for an empty list; otherwise every listed type must be present. HasItemGroupTypes below
	/// follows the same rule.
	/// </summary>
	public bool HasItemTypes(Item.Type[] itemTypes) {
		for(int itemTypeIndex=0; itemTypeIndex<itemTypes.Length; itemTypeIndex++) {
			if(!inventory.HasItemType(itemTypes[itemTypeIndex])) {
				return false;
			}
		}
		
		return true;
	}

	public bool HasItemGroupTypes(ItemGroup.Type[] itemGroupTypes) {
		for(int itemGroupTypeIndex=0; itemGroupTypeIndex<itemGroupTypes.Length; itemGroupTypeIndex++) {
			if(!inventory.HasItemGroupType(itemGroupTypes[itemGroupTypeIndex])) {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds stepsQuantity + 1 steps whose durations and widths tween from the given maxima toward
	/// zero, and reuses the array when the count matches. Playback starts halfway into the first
	/// step.
	/// </summary>
	public void ShakeView(int stepsQuantity, float stepsMaxDuration, float openingSizeMax) {
		stepsQuantity ++;
		
		if(shakeSteps == null || shakeSteps.Length != stepsQuantity) {
			shakeSteps = new ShakeStep[stepsQuantity];
		}
		
		for(int s=0; s<shakeSteps.Length; s++) {
			shakeSteps[s] = new ShakeStep();
			
			ShakeStep shakeStepCurrent = shakeSteps[s]; 
			
			shakeStepCurrent.duration = SSUtils.LinearTween(s, stepsMaxDuration, 0F, shakeSteps.Length);
			shakeStepCurrent.openingSize = SSUtils.DeccelerationTween(s, openingSizeMax, 0F, shakeSteps.Length);
		}
		
		shakeCurrentStep = 0;
		shakeCurrentDuration = shakeSteps[shakeCurrentStep].duration;
		
		shakePreviousStepOpeningSize = shakeSteps[shakeCurrentStep].openingSize;
		
		shakeCurrentTime = shakeCurrentDuration * 0.5F;
		shakeCurrentOpeningSize = shakePreviousStepOpeningSize;
		
		SetShakeTweenPositions();
		SetShakeCurrentOpeningSize();
	}
	//
	//##############################################################################################################

	//##############################################################################################################
	// CLASSES
	//
	[System.Serializable]
	public class Variables {
		[SerializeField][FormerlySerializedAs("lookRotation")] public Vector2 lookRotation;
		[SerializeField][FormerlySerializedAs("mouseLookRotation")] public Vector2 mouseLookRotation;
		[SerializeField][FormerlySerializedAs("following")] public Following following;
		[SerializeField][FormerlySerializedAs("showItemBaseCurrent")] public ItemBase showItemBaseCurrent;
		[SerializeField][FormerlySerializedAs("showItemBaseNext")] public ItemBase showItemBaseNext;

		public Variables() {

		}

		/// <summary>
		/// Reads the current neck pitch and body yaw into both look vectors, so a reset does not
		/// turn the view, and clears any show requests.
		/// </summary>
		public void Start(PlayerController player) {
			mouseLookRotation = V2.SetXY(player.structure.neck.eulerAngles.x, player.transform.eulerAngles.y);
			lookRotation = V2.Set(mouseLookRotation);

			showItemBaseCurrent = null;
			showItemBaseNext = null;
		}
		
		/// <summary>
		/// Returns false while Following is in Camera mode, which PlayerController.Update treats as
		/// a stop.
		/// </summary>
		public bool Update(PlayerController player) {
			if(!following.Update(player)) {
				return false;
			}

			return true;
		}


		[System.Serializable]
		public class Following {
			[SerializeField][FormerlySerializedAs("type")] public Type type;

			public enum Type {
				Off,
				Camera
			}

			public Following() {
			}
			
			/// <summary>
			/// Applies the new mode at once through Update.
			/// </summary>
			public bool Start(Type newType, PlayerController player) {
				type = newType;
				
				return Update(player);
			}
			
			public bool Update(PlayerController player) {
				switch(type) {
					case Type.Off :
						player.controller.detectCollisions = true;
						break;
					case Type.Camera :
						player.controller.detectCollisions = false;
						
						Cameras camerasInstance = Cameras.Get();
						
						if(camerasInstance != null) {
							// Places the player so its eyes land on the camera: position = camera
							// - (eyes - position).
							player.transform.position = V3.Add(camerasInstance.transform.position, -V3.Add(player.structure.eyes.position, -player.transform.position));
						}
						
						return false;
				}
				
				return true;
			}
		}
	}

	[System.Serializable]
	public class Attributes {
		[SerializeField][FormerlySerializedAs("lockLookInX")] public bool lockLookInX;
		[SerializeField][FormerlySerializedAs("lockLookInY")] public bool lockLookInY;
		[SerializeField][FormerlySerializedAs("lockDisplacement")] public bool lockDisplacement;
		[SerializeField][FormerlySerializedAs("lockDisplacementBasic")] public bool lockDisplacementBasic;
		[SerializeField][FormerlySerializedAs("lockGravity")] public bool lockGravity;
		[SerializeField][FormerlySerializedAs("lockOriginalSpeed")] public bool lockOriginalSpeed;
		[SerializeField][FormerlySerializedAs("lockSpeedChanger")] public bool lockSpeedChanger;
		[SerializeField][FormerlySerializedAs("lockJump")] public bool lockJump;
		[SerializeField][FormerlySerializedAs("lockCrouch")] public bool lockCrouch;
		[SerializeField][FormerlySerializedAs("lockParentReset")] public bool lockParentReset;
		[SerializeField][FormerlySerializedAs("lockInteractions")] public bool lockInteractions;
		[SerializeField][FormerlySerializedAs("lockInventory")] public bool lockInventory;
		[SerializeField][FormerlySerializedAs("lockBread")] public bool lockBread;

		[Header("Common")]
		[SerializeField][FormerlySerializedAs("spawnYOffset")] public float spawnYOffset = 0.08F;
		[SerializeField][FormerlySerializedAs("health")] public int health = healthMax;

		[Header("Look")]
		[SerializeField][FormerlySerializedAs("lookRotationSensitivityX")] public float lookRotationSensitivityX = 1.5F;
		[SerializeField][FormerlySerializedAs("lookRotationSensitivityY")] public float lookRotationSensitivityY = 2F;
		/// <summary>
		/// Limits in degrees on mouseLookRotation.x, applied by mouse look and by StopLookValues.
		/// </summary>
		[SerializeField][FormerlySerializedAs("lookRotationYMinimum")] public float lookRotationYMinimum = -45F;
		[SerializeField][FormerlySerializedAs("lookRotationYMaximum")] public float lookRotationYMaximum = 60F;
		[SerializeField][FormerlySerializedAs("lookRotationLerpSpeed")] public float lookRotationLerpSpeed = 12.5F;

		[Header("Displacement")]
		[SerializeField][FormerlySerializedAs("moveSpeed")] public float moveSpeed = 10F;
		[SerializeField][FormerlySerializedAs("moveForwardSpeedPercent")] public float moveForwardSpeedPercent = 100F;
		[SerializeField][FormerlySerializedAs("moveBackwardSpeedPercent")] public float moveBackwardSpeedPercent = 50F;
		[SerializeField][FormerlySerializedAs("moveSidesSpeedPercent")] public float moveSidesSpeedPercent = 75F;
		[SerializeField][FormerlySerializedAs("moveSpeedChangerFactor")] public float moveSpeedChangerFactor = 0.5F;
		[SerializeField][FormerlySerializedAs("moveSpeedWhenHoldingFactor")] public float moveSpeedWhenHoldingFactor = 0.375F;
		[SerializeField][FormerlySerializedAs("moveCrouchSpeedFactor")] public float moveCrouchSpeedFactor = 0.25F;
		/// <summary>
		/// Percent per second applied to the axis percentages, not to world speed.
		/// </summary>
		[SerializeField][FormerlySerializedAs("moveAccelerationPercent")] public float moveAccelerationPercent = 200F;
		[SerializeField][FormerlySerializedAs("moveDeccelerationPercent")] public float moveDeccelerationPercent = 400F;
		[SerializeField][FormerlySerializedAs("moveAccelerationFactorOnAir")] public float moveAccelerationFactorOnAir = 0.75F;
		[SerializeField][FormerlySerializedAs("moveDeccelerationFactorOnAir")] public float moveDeccelerationFactorOnAir = 0.25F;
		[SerializeField][FormerlySerializedAs("moveSpeedFactorWhenLand")] public float moveSpeedFactorWhenLand = 0.5F;

		[Header("Strength")]
		[SerializeField][FormerlySerializedAs("strength")] public float strength = 75F;

		[Header("Jump")]
		[SerializeField][FormerlySerializedAs("jumpPower")] public float jumpPower = 12F;
		[SerializeField][FormerlySerializedAs("groundedToJumpDuration")] public float groundedToJumpDuration = 0.25F;
		/// <summary>
		/// The time allowed in the air before IsGrounded turns false; it is also the air time after
		/// which a landing counts as real.
		/// </summary>
		[SerializeField][FormerlySerializedAs("noGroundedDurationToJump")] public float noGroundedDurationToJump = 0.25F;

		[Header("Gravity")]
		[SerializeField][FormerlySerializedAs("gravityMaxAcceptedForFallHit")] public float gravityMaxAcceptedForFallHit = 36F;
		[SerializeField][FormerlySerializedAs("gravityMaxAcceptedForFallVoid")] public float gravityMaxAcceptedForFallVoid = 72F;
		[SerializeField][FormerlySerializedAs("gravityMinToDropLandSound")] public float gravityMinToDropLandSound = 10F;

		[Header("Crouch")]
		[SerializeField][FormerlySerializedAs("crouchTimeMax")] public float crouchTimeMax = 0.25F;

		[Header("Steps")]
		[SerializeField][FormerlySerializedAs("stepsDisplacementMax")] public float stepsDisplacementMax = 7.5F;

		[Header("Interactive Object")]
		[SerializeField][FormerlySerializedAs("interactiveMovableObjectZoomSpeed")] public float interactiveMovableObjectZoomSpeed = 200F;
		/// <summary>
		/// Push or pull force before the strength factor is applied.
		/// </summary>
		[SerializeField][FormerlySerializedAs("interactiveMovableCurrentForce")] public float interactiveMovableCurrentForce = 5000F;

		[Header("Inventory")]
		[SerializeField][FormerlySerializedAs("inventoryVisionMoveMaxToOpen")] public float inventoryVisionMoveMaxToOpen = 0.25F;

		[Header("Bread")]
		[SerializeField][FormerlySerializedAs("breadBasicDuration")] public float breadBasicDuration = 5.5F;
		[SerializeField][FormerlySerializedAs("breadMoveSpeedPlus")] public float breadMoveSpeedPlus = 16F;
		[SerializeField][FormerlySerializedAs("breadMoveDisplacementMax")] public float breadMoveDisplacementMax = 12F;
		[SerializeField][FormerlySerializedAs("breadSpeedFromMoveFactor")] public float breadSpeedFromMoveFactor = 1.875F;
		[SerializeField][FormerlySerializedAs("breadVerticalOpeningSize")] public float breadVerticalOpeningSize = 0.02F;
		[SerializeField][FormerlySerializedAs("breadVerticalOpeningSizeFromMoveFactor")] public float breadVerticalOpeningSizeFromMoveFactor = 0.00625F;
		[SerializeField][FormerlySerializedAs("breadHorizontalOpeningSizeFromMoveFactor")] public float breadHorizontalOpeningSizeFromMoveFactor = 0.005F;
		[SerializeField][FormerlySerializedAs("breadVerticalOpeningSizeItemsFactor")] public float breadVerticalOpeningSizeItemsFactor = 0.95F;
		[SerializeField][FormerlySerializedAs("breadResetDurationWhenOff")] public float breadResetDurationWhenOff = 0.5F;

		[Header("Temporary Modifier Factors")]
		[SerializeField][FormerlySerializedAs("strengthFactor")] public float strengthFactor = 1F;
		[SerializeField][FormerlySerializedAs("lookSpeedFactor")] public float lookSpeedFactor = 1F;
		[SerializeField][FormerlySerializedAs("moveSpeedFactor")] public float moveSpeedFactor = 1F;
		[SerializeField][FormerlySerializedAs("jumpPowerFactor")] public float jumpPowerFactor = 1F;
		[SerializeField][FormerlySerializedAs("gravityFactor")] public float gravityFactor = 1F;

		public enum ControlsChange {
			None,
			Lock,
			Unlock
		}

		/// <summary>
		/// Static, so Unity does not serialize it; every Attributes shares it and only code sets
		/// it.
		/// </summary>
		public static int healthMax = 100;
		
		/// <summary>
		/// Copies the values field by field rather than sharing the reference, so later changes to
		/// the source do not reach the copy.
		/// </summary>
		public void SetOwn(Attributes newAttributes) {
			health = newAttributes.health;
			lookRotationSensitivityX = newAttributes.lookRotationSensitivityX;
			lookRotationSensitivityY = newAttributes.lookRotationSensitivityY;
			lookRotationYMinimum = newAttributes.lookRotationYMinimum;
			lookRotationYMaximum = newAttributes.lookRotationYMaximum;
			lookRotationLerpSpeed = newAttributes.lookRotationLerpSpeed;
			moveSpeed = newAttributes.moveSpeed;
			moveForwardSpeedPercent = newAttributes.moveForwardSpeedPercent;
			moveBackwardSpeedPercent = newAttributes.moveBackwardSpeedPercent;
			moveSidesSpeedPercent = newAttributes.moveSidesSpeedPercent;
			moveSpeedChangerFactor = newAttributes.moveSpeedChangerFactor;
			moveSpeedWhenHoldingFactor = newAttributes.moveSpeedWhenHoldingFactor;
			moveCrouchSpeedFactor = newAttributes.moveCrouchSpeedFactor;
			moveAccelerationPercent = newAttributes.moveAccelerationPercent;
			moveDeccelerationPercent = newAttributes.moveDeccelerationPercent;
			moveAccelerationFactorOnAir = newAttributes.moveAccelerationFactorOnAir;
			moveDeccelerationFactorOnAir = newAttributes.moveDeccelerationFactorOnAir;
			moveSpeedFactorWhenLand = newAttributes.moveSpeedFactorWhenLand;
			strength = newAttributes.strength;
			jumpPower = newAttributes.jumpPower;
			noGroundedDurationToJump = newAttributes.noGroundedDurationToJump;
			gravityMaxAcceptedForFallHit = newAttributes.gravityMaxAcceptedForFallHit;
			gravityMaxAcceptedForFallVoid = newAttributes.gravityMaxAcceptedForFallVoid;
			gravityMinToDropLandSound = newAttributes.gravityMinToDropLandSound;
			crouchTimeMax = newAttributes.crouchTimeMax;
			interactiveMovableObjectZoomSpeed = newAttributes.interactiveMovableObjectZoomSpeed;
			interactiveMovableCurrentForce = newAttributes.interactiveMovableCurrentForce;
			inventoryVisionMoveMaxToOpen = newAttributes.inventoryVisionMoveMaxToOpen;
			breadBasicDuration = newAttributes.breadBasicDuration;
			breadMoveSpeedPlus = newAttributes.breadMoveSpeedPlus;
			breadSpeedFromMoveFactor = newAttributes.breadSpeedFromMoveFactor;
			breadVerticalOpeningSize = newAttributes.breadVerticalOpeningSize;
			breadVerticalOpeningSizeFromMoveFactor = newAttributes.breadVerticalOpeningSizeFromMoveFactor;
			breadHorizontalOpeningSizeFromMoveFactor = newAttributes.breadHorizontalOpeningSizeFromMoveFactor;
			breadResetDurationWhenOff = newAttributes.breadResetDurationWhenOff;
			strengthFactor = newAttributes.strengthFactor;
			lookSpeedFactor = newAttributes.lookSpeedFactor;
			moveSpeedFactor = newAttributes.moveSpeedFactor;
			jumpPowerFactor = newAttributes.jumpPowerFactor;
			gravityFactor = newAttributes.gravityFactor;
			lockLookInX = newAttributes.lockLookInX;
			lockLookInY = newAttributes.lockLookInY;
			lockDisplacement = newAttributes.lockDisplacement;
			lockDisplacementBasic = newAttributes.lockDisplacementBasic;
			lockGravity = newAttributes.lockGravity;
			lockOriginalSpeed = newAttributes.lockOriginalSpeed;
			lockSpeedChanger = newAttributes.lockSpeedChanger;
			lockJump = newAttributes.lockJump;
			lockCrouch = newAttributes.lockCrouch;
			lockParentReset = newAttributes.lockParentReset;
			lockInteractions = newAttributes.lockInteractions;
			lockInventory = newAttributes.lockInventory;
			lockBread = newAttributes.lockBread;
		}

		/// <summary>
		/// Each lock and factor that still holds what the areas' modifiers set goes back to its
		/// value before them; one that an action changed since keeps the change.
		/// </summary>
		public void DropModifiers(Attributes before, Attributes modified) {
			// Worked example: strengthFactor is 1 and an area sets 0.5, so modified holds 0.5. If
			// the end value is still 0.5 it goes back to 1; if an action set 0.8 during the frame,
			// 0.8 stays.
			strengthFactor = strengthFactor == modified.strengthFactor ? before.strengthFactor : strengthFactor;
			lookSpeedFactor = lookSpeedFactor == modified.lookSpeedFactor ? before.lookSpeedFactor : lookSpeedFactor;
			moveSpeedFactor = moveSpeedFactor == modified.moveSpeedFactor ? before.moveSpeedFactor : moveSpeedFactor;
			jumpPowerFactor = jumpPowerFactor == modified.jumpPowerFactor ? before.jumpPowerFactor : jumpPowerFactor;
			gravityFactor = gravityFactor == modified.gravityFactor ? before.gravityFactor : gravityFactor;
			lockLookInX = lockLookInX == modified.lockLookInX ? before.lockLookInX : lockLookInX;
			lockLookInY = lockLookInY == modified.lockLookInY ? before.lockLookInY : lockLookInY;
			lockDisplacement = lockDisplacement == modified.lockDisplacement ? before.lockDisplacement : lockDisplacement;
			lockDisplacementBasic = lockDisplacementBasic == modified.lockDisplacementBasic ? before.lockDisplacementBasic : lockDisplacementBasic;
			lockGravity = lockGravity == modified.lockGravity ? before.lockGravity : lockGravity;
			lockOriginalSpeed = lockOriginalSpeed == modified.lockOriginalSpeed ? before.lockOriginalSpeed : lockOriginalSpeed;
			lockSpeedChanger = lockSpeedChanger == modified.lockSpeedChanger ? before.lockSpeedChanger : lockSpeedChanger;
			lockJump = lockJump == modified.lockJump ? before.lockJump : lockJump;
			lockCrouch = lockCrouch == modified.lockCrouch ? before.lockCrouch : lockCrouch;
			lockParentReset = lockParentReset == modified.lockParentReset ? before.lockParentReset : lockParentReset;
			lockInteractions = lockInteractions == modified.lockInteractions ? before.lockInteractions : lockInteractions;
			lockInventory = lockInventory == modified.lockInventory ? before.lockInventory : lockInventory;
			lockBread = lockBread == modified.lockBread ? before.lockBread : lockBread;
		}
	}

	[System.Serializable]
	public class Modifiers {
		[SerializeField][FormerlySerializedAs("on")] public bool on;
		[SerializeField][FormerlySerializedAs("controls")] public Controls controls;
		[SerializeField][FormerlySerializedAs("factors")] public Factors factors;

		public Modifiers() {

		}

		public void CheckAndSetToPlayer(PlayerController player) {
			if(!on) {
				return;
			}

			controls.CheckAndSetToPlayer(player);
			factors.CheckAndSetToPlayer(player);
		}


		[System.Serializable]
		public class Controls {
			[SerializeField][FormerlySerializedAs("on")] public bool on;
			[SerializeField][FormerlySerializedAs("setAll")] public Type setAll;
			[SerializeField][FormerlySerializedAs("setLookInX")] public Type setLookInX;
			[SerializeField][FormerlySerializedAs("setLookInY")] public Type setLookInY;
			[SerializeField][FormerlySerializedAs("setDisplacement")] public Type setDisplacement;
			[SerializeField][FormerlySerializedAs("setDisplacementBasic")] public Type setDisplacementBasic;
			[SerializeField][FormerlySerializedAs("setGravity")] public Type setGravity;
			[SerializeField][FormerlySerializedAs("setOriginalSpeed")] public Type setOriginalSpeed;
			[SerializeField][FormerlySerializedAs("setSpeedChanger")] public Type setSpeedChanger;
			[SerializeField][FormerlySerializedAs("setJump")] public Type setJump;
			[SerializeField][FormerlySerializedAs("setCrouch")] public Type setCrouch;
			[SerializeField][FormerlySerializedAs("setParentReset")] public Type setParentReset;
			[SerializeField][FormerlySerializedAs("setInteractions")] public Type setInteractions;
			[SerializeField][FormerlySerializedAs("setInventory")] public Type setInventory;
			[SerializeField][FormerlySerializedAs("setBread")] public Type setBread;

			public Controls() {
			}

			public enum Type {
				None,
				Lock,
				Unlock
			}


			/// <summary>
			/// None leaves the flag as it is; Lock sets it true and Unlock sets it false.
			/// </summary>
			private void SetSingle(ref bool original, Type actionControls) {
				if(actionControls == Type.Lock) {
					original = true;
					return;
				}

				if(actionControls == Type.Unlock) {
					original = false;
					return;
				}
			}

			public void CheckAndSetToPlayer(PlayerController player) {
				if(!on) {
					return;
				}

				Type lockLookInX, lockLookInY, lockDisplacement, lockDisplacementBasic, lockGravity, lockOriginalSpeed, lockSpeedChanger, lockJump, lockCrouch, lockParentReset, lockInteractions, lockInventory, lockBread;
				// Any setAll other than None overrides every individual setting; for example,
				// setAll Unlock clears all thirteen locks whatever the individual fields say.
				if(setAll == Type.None) {
					lockLookInX = setLookInX;
					lockLookInY = setLookInY;
					lockDisplacement = setDisplacement;
					lockDisplacementBasic = setDisplacementBasic;
					lockGravity = setGravity;
					lockOriginalSpeed = setOriginalSpeed;
					lockSpeedChanger = setSpeedChanger;
					lockJump = setJump;
					lockCrouch = setCrouch;
					lockParentReset = setParentReset;
					lockInteractions = setInteractions;
					lockInventory = setInventory;
					lockBread = setBread;
				}
				else {
					lockLookInX = setAll;
					lockLookInY = setAll;
					lockDisplacement = setAll;
					lockDisplacementBasic = setAll;
					lockGravity = setAll;
					lockOriginalSpeed = setAll;
					lockSpeedChanger = setAll;
					lockJump = setAll;
					lockCrouch = setAll;
					lockParentReset = setAll;
					lockInteractions = setAll;
					lockInventory = setAll;
					lockBread = setAll;
				}
				
				SetSingle(ref player.attributes.lockLookInX, lockLookInX);
				SetSingle(ref player.attributes.lockLookInY, lockLookInY);
				SetSingle(ref player.attributes.lockDisplacement, lockDisplacement);
				SetSingle(ref player.attributes.lockDisplacementBasic, lockDisplacementBasic);
				SetSingle(ref player.attributes.lockGravity, lockGravity);
				SetSingle(ref player.attributes.lockOriginalSpeed, lockOriginalSpeed);
				SetSingle(ref player.attributes.lockSpeedChanger, lockSpeedChanger);
				SetSingle(ref player.attributes.lockJump, lockJump);
				SetSingle(ref player.attributes.lockCrouch, lockCrouch);
				SetSingle(ref player.attributes.lockParentReset, lockParentReset);
				SetSingle(ref player.attributes.lockInteractions, lockInteractions);
				SetSingle(ref player.attributes.lockInventory, lockInventory);
				SetSingle(ref player.attributes.lockBread, lockBread);
			}
		}


		[System.Serializable]
		public class Factors {
			[SerializeField][FormerlySerializedAs("on")] public bool on;
			[SerializeField][FormerlySerializedAs("setStrength")] public bool setStrength;
			[SerializeField][FormerlySerializedAs("setLookSpeed")] public bool setLookSpeed;
			[SerializeField][FormerlySerializedAs("setMoveSpeed")] public bool setMoveSpeed;
			[SerializeField][FormerlySerializedAs("setJumpPower")] public bool setJumpPower;
			[SerializeField][FormerlySerializedAs("setGravity")] public bool setGravity;
			[SerializeField][FormerlySerializedAs("strength")] public float strength = 1F;
			[SerializeField][FormerlySerializedAs("lookSpeed")] public float lookSpeed = 1F;
			[SerializeField][FormerlySerializedAs("moveSpeed")] public float moveSpeed = 1F;
			[SerializeField][FormerlySerializedAs("jumpPower")] public float jumpPower = 1F;
			[SerializeField][FormerlySerializedAs("gravity")] public float gravity = 1F;

			public Factors() {
			}

			/// <summary>
			/// Each enabled factor replaces the player's factor rather than multiplying it, so when
			/// two areas set the same one the later area wins.
			/// </summary>
			public void CheckAndSetToPlayer(PlayerController player) {
				if(!on) {
					return;
				}
				
				if(setStrength) {
					player.attributes.strengthFactor = strength;
				}
				if(setLookSpeed) {
					player.attributes.lookSpeedFactor = lookSpeed;
				}
				if(setMoveSpeed) {
					player.attributes.moveSpeedFactor = moveSpeed;
				}
				if(setJumpPower) {
					player.attributes.jumpPowerFactor = jumpPower;
				}
				if(setGravity) {
					player.attributes.gravityFactor = gravity;
				}
			}
		}
	}

	[System.Serializable]
	public class Abilities {
		[SerializeField][FormerlySerializedAs("abilities")] public Ability[] abilities;

		public Abilities() {

		}

		/// <summary>
		/// UpdateAbilities calls this only while the inventory is not working.
		/// </summary>
		public void Update() {
			foreach(Ability abilityCurrent in abilities) {
				abilityCurrent.UpdateWork();
			}
		}

		/// <summary>
		/// Ignores an id the player already has. Otherwise it appends a new instance of the ability
		/// under the given parent. Update above drives the copy, so its own Update is turned off
		/// and one press fires it once.
		/// </summary>
		public void Add(Ability newAbility, Transform parent) {
			int a;

			for(a=0; a<abilities.Length; a++) {
				if(newAbility.id == abilities[a].id) {
					return;
				}
			}
			
			Ability[] abilitiesCopy = new Ability[abilities.Length];
			
			for(a=0; a<abilitiesCopy.Length; a++) {
				abilitiesCopy[a] = abilities[a];
			}
			
			abilities = new Ability[abilitiesCopy.Length + 1];
			
			for(a=0; a<abilitiesCopy.Length; a++) {
				abilities[a] = abilitiesCopy[a];
			}
			
			// a now equals the old length, so this fills the new last slot.
			abilities[a] = Instantiate(newAbility) as Ability;
			abilities[a].transform.parent = parent;
			abilities[a].transform.localEulerAngles = V3.Reset();
			abilities[a].ownUpdate = false;
		}
		
		/// <summary>
		/// Removes every entry with the id, destroying each one's GameObject, and shrinks the array
		/// to the rest; an id the player does not have changes nothing.
		/// </summary>
		public void Remove(Ability.Id abilityId) {
			bool foundAbility = false;
			
			for(int a=0; a<abilities.Length; a++) {
				if(abilityId == abilities[a].id) {
				   foundAbility = true;
				   break; 
				}
			}
			
			if(!foundAbility) {
				return;
			}
			
			Ability[] abilitiesCopy = new Ability[abilities.Length];
			int abilityPointer = 0;
			
			for(int a=0; a<abilitiesCopy.Length; a++) {
				if(abilities[a].id == abilityId) {
					Destroy(abilities[a].gameObject);
				}
				else {
					abilitiesCopy[abilityPointer] = abilities[a];
					abilityPointer ++;
				}
			}
			
			abilities = new Ability[abilityPointer];
			
			for(int a=0; a<abilities.Length; a++) {
				abilities[a] = abilitiesCopy[a];
			}
		}
	}

	[System.Serializable]
	public class Inventory {
		[SerializeField][FormerlySerializedAs("itemsTransitionDuration")] public float itemsTransitionDuration = 0.25F;
		[SerializeField][FormerlySerializedAs("itemGroups")] public ItemGroup[] itemGroups;
		[SerializeField][FormerlySerializedAs("itemGroupCurrent")] public ItemGroup itemGroupCurrent;
		[SerializeField][FormerlySerializedAs("itemCurrent")] public Item itemCurrent;
		/// <summary>
		/// Off for a menu the player opened. A pickup goes through Pickuping, then Idle once the
		/// entry can be interacted with, then Hiding when dismissed, and back to Off when
		/// everything is hidden.
		/// </summary>
		[SerializeField][FormerlySerializedAs("onPickup")] public OnPickup onPickup;
		/// <summary>
		/// True when the full menu is open rather than a single picked-up entry; closing an item
		/// then returns to its group.
		/// </summary>
		[SerializeField][FormerlySerializedAs("showingAll")] public bool showingAll;
		[SerializeField][FormerlySerializedAs("groupFirstWhenOpenInventoryPriority")] public ItemGroup.Type[] groupFirstWhenOpenInventoryPriority;
		/// <summary>
		/// Index into itemGroups of the group in view; itemCurrentIndex is the index within that
		/// group's items.
		/// </summary>
		[SerializeField][FormerlySerializedAs("groupCurrentIndex")] public int groupCurrentIndex;
		[SerializeField][FormerlySerializedAs("itemCurrentIndex")] public int itemCurrentIndex;
		/// <summary>
		/// Seconds left in the slide to a neighbouring entry; the index changes only when it
		/// reaches zero.
		/// </summary>
		[SerializeField][FormerlySerializedAs("itemsTransitionTime")] public float itemsTransitionTime;
		[SerializeField][FormerlySerializedAs("itemsTransitionType")] public Transition itemsTransitionType;
		[SerializeField][FormerlySerializedAs("soundShow")] public Sound soundShow;
		[SerializeField][FormerlySerializedAs("soundHide")] public Sound soundHide;
		[SerializeField][FormerlySerializedAs("soundCanNotInteract")] public Sound soundCanNotInteract;
		[SerializeField][FormerlySerializedAs("soundItemNext")] public Sound soundItemNext;
		[SerializeField][FormerlySerializedAs("soundItemPrevious")] public Sound soundItemPrevious;
		[SerializeField][FormerlySerializedAs("maskTexture")] public Texture maskTexture;
		[SerializeField][FormerlySerializedAs("maskTextureOpacityMax")] public float maskTextureOpacityMax = 1F;
		[SerializeField][FormerlySerializedAs("maskLight")] public Light maskLight;
		[SerializeField][FormerlySerializedAs("maskAlphaCurrent")] public float maskAlphaCurrent;
		[SerializeField][FormerlySerializedAs("maskAlphaTimeCurrent")] public float maskAlphaTimeCurrent;
		[SerializeField][FormerlySerializedAs("maskAlphaFadeOnDuration")] public float maskAlphaFadeOnDuration = 1F;
		[SerializeField][FormerlySerializedAs("maskAlphaFadeOffDuration")] public float maskAlphaFadeOffDuration = 1F;
		[SerializeField][FormerlySerializedAs("maskAlphaFadeOffDurationUseItemFactor")] public float maskAlphaFadeOffDurationUseItemFactor = 2F;
		[SerializeField][FormerlySerializedAs("volumeChangeItemGroups")] public ItemGroup.Type[] volumeChangeItemGroups;
		[SerializeField][FormerlySerializedAs("volumeChangeTimeCurrent")] public float volumeChangeTimeCurrent;
		[SerializeField][FormerlySerializedAs("volumeChangeDuration")] public float volumeChangeDuration = 1.75F;
		[SerializeField][FormerlySerializedAs("volumeChangeFactor")] public float volumeChangeFactor = 0.375F;
		/// <summary>
		/// Set when ShowItemBase opened a group from a shortcut; closing its item then closes the
		/// whole menu instead of returning to the group.
		/// </summary>
		[SerializeField][FormerlySerializedAs("openFromMenu")] public bool openFromMenu;

		public enum OnPickup {
			Off,
			Pickuping,
			Idle,
			Hiding
		}

		public enum Transition {
			None,
			Left,
			Right
		}

		public Inventory() {

		}

		public void Start() {

		}

		/// <summary>
		/// Runs one step of the inventory state machine per frame. It returns a group or item only
		/// when it has newly opened one for presentation, which the player answers by turning to
		/// it; otherwise it returns null. The branch is chosen by itemCurrent, then
		/// itemGroupCurrent, then neither.
		/// </summary>
		public ItemBase Update(KeyCodes keyCodes) {
			UpdateVolumeChange();
			
			Settings settings = Settings.Get();
			Settings.Controls controls = settings.controls;

			if(itemCurrent != null) {
				// Called every frame while an item is shown, so the row stays laid out; the
				// returned index is adopted only during a slide.
				int itemCurrentIndexNext = UpdateItemsPosition(itemCurrentIndex);

				if(itemCurrent.IsHidden()) {
					return UpdateItemsHide();
				}
				else {
					if(itemCurrent.IsInUseTransition()) {
						// An item moving into or out of the hand fades the mask out at
						// maskAlphaFadeOffDurationUseItemFactor times the speed, twice as fast
						// with the default of 2.
						UpdateMask(false, maskAlphaFadeOffDurationUseItemFactor);
					}
					else if(itemCurrent.IsAvailableToUse()) {
						UpdateMask(false, maskAlphaFadeOffDurationUseItemFactor);
						
						if(keyCodes.inventoryBack.KeyDown() || keyCodes.inventoryClose.KeyDown()) {
							HideUsingItem();
						}
					}
					else if(itemsTransitionType != Transition.None && itemGroupCurrent != null) {
						UpdateMask(true);
						
						if(itemsTransitionTime <= 0F) {
							itemsTransitionType = Transition.None;
						}
						
						// Until the slide timer reaches zero, UpdateItemsPosition returns the same
						// index, so the switch to the neighbour happens on the frame the slide
						// ends.
						itemCurrentIndex = itemCurrentIndexNext;
						itemCurrent = itemGroupCurrent.items[itemCurrentIndex];
					}
					else if(itemCurrent.IsAvailableToInteract() || itemCurrent.externalMessage != Item.ExternalMessage.None) {
						UpdateMask(true);
						
						// Reaching the interactive state ends the pickup's Pickuping phase.
						if(onPickup == OnPickup.Pickuping) {
							onPickup = OnPickup.Idle;
						}
						
						// The open-inventory key hides this item; with one group or none there is
						// no menu to return to, so showingAll is cleared.
						if(Input.GetKeyDown(controls.openInventory)) {
							if(onPickup == OnPickup.Idle) {
								onPickup = OnPickup.Hiding;
							}

							if(itemGroups.Length <= 1) {
								showingAll = false;
							}
							
							HideItems();
						}
						else if(keyCodes.inventoryBack.KeyDown() || keyCodes.inventoryClose.KeyDown() || itemCurrent.externalMessage == Item.ExternalMessage.ResumeGame || (itemGroupCurrent != null && itemGroupCurrent.shortcuts.KeyDown())) {
							itemCurrent.ResetExternalMessage();

							if(openFromMenu) {
								showingAll = false;
								openFromMenu = false;
							}

							if(onPickup == OnPickup.Idle) {
								onPickup = OnPickup.Hiding;
								itemCurrent.Save();
							}
							else {
								HideItems();
							}
						}
						else if(itemCurrent.HasPages() && keyCodes.inventoryItemPageNext.KeyDown()) {
							itemCurrent.Press();
							
							if(itemCurrent.usableType != Item.UsableType.None) {
								if(onPickup == OnPickup.Idle) {
									onPickup = OnPickup.Hiding;
									HideItems();
								}

								HideItems(itemCurrent);
							}
							else if(itemCurrent.GoToNextPage(!showingAll)) {
								if(onPickup == OnPickup.Idle) {
									onPickup = OnPickup.Hiding;
								}
							}
							else if(itemCurrent.pageCurrent == itemCurrent.pageNext) {
								PlayCanNotInteractSound();
							}
						}
						else if(itemCurrent.HasPages() && keyCodes.inventoryItemPagePrevious.KeyDown()) {
							if(itemCurrent.usableType == Item.UsableType.None) {
								if(itemCurrent.GoToPreviousPage(!showingAll)) {
									if(onPickup == OnPickup.Idle) {
										onPickup = OnPickup.Hiding;
									}
								}
								else if(itemCurrent.pageCurrent == itemCurrent.pageNext) {
									PlayCanNotInteractSound();
								}
							}
						}
						else if(keyCodes.inventoryEnter.KeyDown()) {
							itemCurrent.Press();
							
							if(onPickup == OnPickup.Idle) {
								onPickup = OnPickup.Hiding;
								itemCurrent.Save();
							}
							else if(itemCurrent.usableType != Item.UsableType.None) {
								itemCurrent.StartUsing();
								HideItems(itemCurrent);
							}
							else {
								PlayCanNotInteractSound();
							}
						}
						else if(itemGroupCurrent != null && itemGroupCurrent.items.Length > 1) {
							// A slide starts only when a neighbour exists on that side.
							if(keyCodes.inventoryLeft.KeyPress() && itemCurrentIndex > 0) {
								itemsTransitionType = Transition.Left;
								AudioManager.PlaySound(soundItemPrevious);
							}
							else if(keyCodes.inventoryRight.KeyPress() && itemCurrentIndex < itemGroupCurrent.items.Length - 1) {
								itemsTransitionType = Transition.Right;
								AudioManager.PlaySound(soundItemNext);
							}
							
							if(itemsTransitionType != Transition.None) {
								itemsTransitionTime = itemsTransitionDuration;
							}
						}
					}
					else {
						// While the row hides, UpdateItemsHide takes over once every entry is
						// hidden; until then the mask follows the pickup phase.
						if(AllItemsAreHidden()) {
							return UpdateItemsHide();
						}

						if(onPickup == OnPickup.Idle || onPickup == OnPickup.Pickuping) {
							UpdateMask(true);
						}
						else if(onPickup == OnPickup.Hiding) {
							UpdateMask(false);
						}
						else if(onPickup == OnPickup.Off) {
							UpdateMask(showingAll);
						}
					}
				}
			}
			else if(itemGroupCurrent != null) {
				// The group menu follows the same pattern one level up, sliding between groups and
				// opening one.
				int itemCurrentIndexNext = UpdateItemsPosition(groupCurrentIndex);
				
				if(itemsTransitionType != Transition.None) {
					UpdateMask(true);

					if(itemsTransitionTime <= 0F) {
						itemsTransitionType = Transition.None;
					}
					
					groupCurrentIndex = itemCurrentIndexNext;
					itemGroupCurrent = itemGroups[groupCurrentIndex];
				}
				else if(itemGroupCurrent.IsAvailableToInteract()) {
					UpdateMask(true);
					
					if(onPickup == OnPickup.Pickuping) {
						onPickup = OnPickup.Idle;
					}

					if(keyCodes.inventoryBack.KeyDown() || keyCodes.inventoryClose.KeyDown()) {
						if(onPickup == OnPickup.Idle) {
							onPickup = OnPickup.Hiding;
						}
						
						HideItems();
						showingAll = false;
					}
					else if(keyCodes.inventoryEnter.KeyDown() || itemGroupCurrent.shortcuts.KeyDown()) {
						if(onPickup == OnPickup.Idle) {
							onPickup = OnPickup.Hiding;
							HideItems();
							showingAll = false;
						}
						else if(itemGroupCurrent.items.Length > 0) {
							if(showingAll) {
								itemCurrentIndex = itemGroupCurrent.firstItemIndex;
							}
							
							OpenItemGroupCurrent();
						}
						else {
							PlayCanNotInteractSound();
						}
					}
					else if(itemGroups.Length > 1) {
						if(keyCodes.inventoryLeft.KeyPress() && groupCurrentIndex > 0) {
							itemsTransitionType = Transition.Left;
							AudioManager.PlaySound(soundItemPrevious);
						}
						else if(keyCodes.inventoryRight.KeyPress() && groupCurrentIndex < itemGroups.Length - 1) {
							itemsTransitionType = Transition.Right;
							AudioManager.PlaySound(soundItemNext);
						}
						
						if(itemsTransitionType != Transition.None) {
							itemsTransitionTime = itemsTransitionDuration;
						}
					}
				}
				else if(AllItemsAreHidden()) {
					if(onPickup == OnPickup.Off) {
						UpdateMask(showingAll);
					}
					else {
						itemGroupCurrent.CheckAndMakeOriginalInteractiveAction();
						UpdateMask(false);
						onPickup = OnPickup.Off;
					}

					if(showingAll) {
						itemCurrent = itemGroupCurrent.items[itemCurrentIndex];
						
						itemCurrent.transform.position = GetItemPresentationFirstPosition(itemCurrent, itemGroupCurrent.items);
						
						ResetItemsPages();
						
						return itemCurrent;
					}
					else {
						if(itemGroupCurrent.groupType == ItemGroup.Type.None) {
							Destroy(itemGroupCurrent.gameObject);
						}
						
						itemGroupCurrent = null;
					}
				}
				else if(onPickup == OnPickup.Idle || onPickup == OnPickup.Pickuping) {
					UpdateMask(true);
				}
				else if(onPickup == OnPickup.Hiding) {
					UpdateMask(false);
				}
				else if(onPickup == OnPickup.Off) {
					UpdateMask(showingAll);
				}
			}
			else {
				// The menu opens only when at least two groups are owned. It starts on the owned
				// group whose type comes earliest in groupFirstWhenOpenInventoryPriority, or on
				// group 0 if no owned group is listed.
				if(Input.GetKeyDown(controls.openInventory) && itemGroups.Length > 1) {
					UpdateMask(true);
					
					onPickup = OnPickup.Off;
					itemsTransitionType = Transition.None;
					
					showingAll = true;
					
					groupCurrentIndex = 0;
					int groupTypeFirstPriority = groupFirstWhenOpenInventoryPriority.Length;
					
					// Each match lowers the bound, so a later group can win only with a higher
					// priority. Worked example with priority [A, B] and groups [B, C, A]: group 0
					// matches B at 1, setting the bound to 1; group 2 then matches A at 0, so
					// group 2 is chosen.
					for(int groupIndexCurrent=0; groupIndexCurrent<itemGroups.Length; groupIndexCurrent++) {
						for(int groupTypeIndexCurrent=0; groupTypeIndexCurrent<groupTypeFirstPriority; groupTypeIndexCurrent++) {
							if(itemGroups[groupIndexCurrent].groupType == groupFirstWhenOpenInventoryPriority[groupTypeIndexCurrent]) {
								groupTypeFirstPriority = groupTypeIndexCurrent;
								groupCurrentIndex = groupIndexCurrent;
								break;
							}
						}
					}
					
					itemCurrent = null;
					itemGroupCurrent = itemGroups[groupCurrentIndex];
					
					openFromMenu = false;
					
					UpdateItemsPosition(groupCurrentIndex);

					AudioManager.PlaySound(soundShow);

					return itemGroupCurrent;
				}
				else {
					// With nothing open, the mask keeps fading out.
					UpdateMask(false);
				} 
			}
			
			return null;
		}
		
		/// <summary>
		/// Lowers the global volume while an item of a group of the listed types is open, or a
		/// freshly picked-up item of those types is on screen. It uses unscaled time so it still
		/// fades while paused.
		/// Fully faded with volumeChangeFactor 0.375, the volume is 1 - 0.625 × 1 = 0.375.
		/// </summary>
		private void UpdateVolumeChange() {
			bool volumeChange = false;
			
			if(itemCurrent != null) {
				if(itemGroupCurrent != null) {
					if(!itemCurrent.IsSaving() && !itemCurrent.IsHiding() && !itemCurrent.IsHidden()) {
						foreach(ItemGroup.Type volumeChangeItemGroupCurrent in volumeChangeItemGroups) {
							if(itemGroupCurrent.groupType == volumeChangeItemGroupCurrent) {
								volumeChange = true;
								break;
							}
						}
					}
				}
				else if(itemCurrent.pickuping && !itemCurrent.IsSaving() && !itemCurrent.IsHiding() && !itemCurrent.IsHidden()){
					foreach(ItemGroup.Type volumeChangeItemGroupCurrent in volumeChangeItemGroups) {
						if(itemCurrent.groupType == volumeChangeItemGroupCurrent) {
							volumeChange = true;
							break;
						}
					}
				}
			}
			
			if(volumeChange) {
				if(volumeChangeTimeCurrent < volumeChangeDuration) {
					volumeChangeTimeCurrent += GameController.GetDT();
					
					if(volumeChangeTimeCurrent > volumeChangeDuration) {
						volumeChangeTimeCurrent = volumeChangeDuration;
					}
				}
			}
			else {
				if(volumeChangeTimeCurrent > 0F) {
					volumeChangeTimeCurrent -= GameController.GetDT();
					
					if(volumeChangeTimeCurrent < 0F) {
						volumeChangeTimeCurrent = 0F;
					}
				}
			}
			
			AudioManager.SetGlobalVolumeFactor(1F - (1F - volumeChangeFactor) * (volumeChangeTimeCurrent / volumeChangeDuration));
		}
		
		/// <summary>
		/// Scans groups in order, and a group's own shortcut is checked before its items. A pressed
		/// shortcut of an empty group is ignored. The first match is returned.
		/// </summary>
		public ItemBase UpdateKeyCodesForItemGroups() {
			for(int itemGroupIndex=0; itemGroupIndex<itemGroups.Length; itemGroupIndex++) {
				if(itemGroups[itemGroupIndex].shortcuts.KeyDown()) {
					if(itemGroups[itemGroupIndex].items.Length <= 0) {
						continue;
					}
					
					return itemGroups[itemGroupIndex];
				}
				for(int itemIndex=0; itemIndex<itemGroups[itemGroupIndex].items.Length; itemIndex++) {
					if(itemGroups[itemGroupIndex].items[itemIndex].shortcuts.KeyDown()) {
						return itemGroups[itemGroupIndex].items[itemIndex];
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Digits 1 to 9 select indexes 0 to 8 and 0 selects 9, on the top row or the keypad. The
		/// item comes from the first owned group of the given type that has that many items.
		/// </summary>
		public ItemBase UpdateKeyCodesForItems(ItemGroup.Type itemIndexFromGroup) {
			int itemIndex = -1;
			
			if(Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1)) {
				itemIndex = 0;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2)) {
				itemIndex = 1;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3)) {
				itemIndex = 2;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4)) {
				itemIndex = 3;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5)) {
				itemIndex = 4;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6)) {
				itemIndex = 5;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7)) {
				itemIndex = 6;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8)) {
				itemIndex = 7;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9)) {
				itemIndex = 8;
			}
			else if(Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0)) {
				itemIndex = 9;
			}
			
			if(itemIndex >= 0) {
				Item item = GetItemFromIndex(itemIndexFromGroup, itemIndex);
				
				if(item != null) {
					return item;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Moves the fade clock by GetDT rather than game-speed time, upward when fading on and
		/// downward when fading off, times speedFactor. The clock is clamped to the current
		/// direction's duration, and alpha is clock / duration. Worked example: with a fade-on
		/// duration of 1 and a 0.02 s frame, alpha rises by 0.02 per frame and is full after 50
		/// frames; fading off with factor 2 takes half as long.
		/// </summary>
		private void UpdateMask(bool fadeOn, float speedFactor) {
			float coeficent = 1F;
			float durationCurrent;
			
			if(fadeOn) {
				durationCurrent = maskAlphaFadeOnDuration;
			}
			else {
				coeficent = -coeficent;
				durationCurrent = maskAlphaFadeOffDuration;
			}
			
			if(speedFactor != 1F) {
				coeficent *= speedFactor;
			}
			
			maskAlphaTimeCurrent += GameController.GetDT() * coeficent;
			
			if(maskAlphaTimeCurrent > durationCurrent) {
				maskAlphaTimeCurrent = durationCurrent;
			}
			else if(maskAlphaTimeCurrent < 0F) {
				maskAlphaTimeCurrent = 0F;
			}
			
			maskAlphaCurrent = maskAlphaTimeCurrent / durationCurrent;
		}
		
		private void UpdateMask(bool fadeOn) {
			UpdateMask(fadeOn, 1F);
		}
		
		/// <summary>
		/// Lays the current row out along the holder's local X, with the entry at the index on the
		/// presentation point, and slides the row during a transition. Worked example with three
		/// entries of width 1 and index 2: the backward pass puts entry 0 at the point minus 2, and
		/// the forward pass then spaces the entries by half widths to -2, -1 and 0, so entry 2 sits
		/// on the point.
		/// </summary>
		private int UpdateItemsPosition(int itemCurrentIndex) {
			ItemBase[] items = GetCurrentItems();
			
			if(itemsTransitionType != Transition.None) {
				itemsTransitionTime -= GameController.GetDT();
				
				// When a slide ends, the index moves one step and is clamped to the row.
				if(itemsTransitionTime <= 0F) {
					if(itemsTransitionTime < 0F) {
						itemsTransitionTime = 0F;
					}
					
					if(itemsTransitionType == Transition.Left) {
						itemCurrentIndex --;
						
						if(itemCurrentIndex < 0) {
							itemCurrentIndex = 0;
						}
					}
					else {
						itemCurrentIndex ++;
						
						if(itemCurrentIndex >= items.Length) {
							itemCurrentIndex = items.Length - 1;
						}
					}
				}
			}
			
			ItemBase item = items[itemCurrentIndex];
			Vector3 newItemPosition = GetItemPresentationFirstPosition(item, items);
			float itemXScale;
			
			if(itemCurrentIndex > 0) {
				for(int i=itemCurrentIndex; i>=0; i--) {
					item = items[i];
					item.transform.position = V3.Set(newItemPosition);
					
					itemXScale = items[i].showingPresentation.lossyScale.x;

					if(i == itemCurrentIndex || i == 0) {
						itemXScale *= 0.5F;	
					}
					
					item.transform.localPosition = V3.AddX(item.transform.localPosition, -itemXScale);
					
					newItemPosition = V3.Set(item.transform.position);
				}	
			}
			
			// While sliding, the row's start is eased from its place toward a point shifted by
			// half the widths of the current and neighbouring entries, so the row moves one slot
			// over the slide's duration.
			if(items.Length > 0 && itemsTransitionTime > 0F) {
				item = items[0];
				item.transform.position = V3.Set(newItemPosition);
				
				if(itemsTransitionType == Transition.Left) {
					item.transform.localPosition = V3.AddX(item.transform.localPosition, items[itemCurrentIndex].showingPresentation.lossyScale.x * 0.5F);
					if(itemCurrentIndex - 1 >= 0) {
						item.transform.localPosition = V3.AddX(item.transform.localPosition, items[itemCurrentIndex - 1].showingPresentation.lossyScale.x * 0.5F);
					}
				}
				else {
					item.transform.localPosition = V3.AddX(item.transform.localPosition, -(items[itemCurrentIndex].showingPresentation.lossyScale.x * 0.5F));
					if(itemCurrentIndex + 1 < items.Length) {
						item.transform.localPosition = V3.AddX(item.transform.localPosition, -(items[itemCurrentIndex + 1].showingPresentation.lossyScale.x * 0.5F));
					}
				}
				
				Vector3 itemTransitionPosition = V3.Set(item.transform.position);
				float durationPassed = itemsTransitionDuration - itemsTransitionTime;
				
				newItemPosition = V3.Set(Interpolation.GetValue(InterpolationType.Decceleration, durationPassed, newItemPosition, V3.AddXYZ(newItemPosition, itemTransitionPosition.x - newItemPosition.x, itemTransitionPosition.y - newItemPosition.y, itemTransitionPosition.z  - newItemPosition.z), itemsTransitionDuration));
			}
			
			itemXScale = 0F;
			
			for(int i=0; i<items.Length; i++) {
				item = items[i];
				
				float haifOfItemXScale = item.showingPresentation.lossyScale.x * 0.5F;
				
				if(i > 0) {
					itemXScale += haifOfItemXScale;
				}
				
				item.transform.position = V3.Set(newItemPosition);
				item.transform.localPosition = V3.AddX(item.transform.localPosition, itemXScale);
				
				newItemPosition = V3.Set(item.transform.position);
				// Each entry is then lowered by its presentation offset, after its X place has
				// been recorded for the next entry.
				item.transform.localPosition = V3.SetY(item.transform.localPosition, -item.showingPresentation.localPosition.y);
				
				itemXScale = haifOfItemXScale;
			}
			
			return itemCurrentIndex;
		}
		
		private void ResetItemsPages() {
			for(int itemIndex=0; itemIndex<itemGroupCurrent.items.Length; itemIndex++) {
				itemGroupCurrent.items[itemIndex].ResetPages();
			}
		}
		
		private void HideItems(ItemBase itemException) {
			ItemBase[] items = GetCurrentItems();
			
			if(items == null) {
				return;
			}
			
			for(int i=0; i<items.Length; i++) {
				if(items[i] != itemException) {
					items[i].Hide();
				}
			}
			
			AudioManager.PlaySound(soundHide);
		}
		
		private void HideItems() {
			HideItems(null);
		}
		
		private void OpenItemGroupCurrent() {
			for(int i=0; i<itemGroups.Length; i++) {
				if(itemGroups[i] == itemGroupCurrent) {
					itemGroups[i].Open();
				}
				else {
					itemGroups[i].Hide();
				}
			}
		}
		
		private bool AllItemsAreHidden() {
			ItemBase[] items = GetCurrentItems();
			
			if(items != null) {
				for(int i=0; i<items.Length; i++) {
					if(!items[i].IsHidden()) {
						return false;
					}
				} 
			}
			
			return true;
		}
		
		/// <summary>
		/// Runs when the item has finished hiding. An item from the menu returns to its group, a
		/// pickup runs the original action and ends, and an item in hand fades the mask out. Items
		/// of group type None are destroyed. Returns the group when the menu should reopen on it,
		/// otherwise null.
		/// </summary>
		private ItemBase UpdateItemsHide() {
			if(onPickup == OnPickup.Off) {
				if(showingAll && itemGroupCurrent != null) {
					UpdateMask(true);
					itemGroupCurrent = itemGroups[groupCurrentIndex];
					AudioManager.PlaySound(soundShow);
				}
				else {
					UpdateMask(false, maskAlphaFadeOffDurationUseItemFactor);
				}
			}
			else{
				itemCurrent.CheckAndMakeOriginalInteractiveAction();
				UpdateMask(false);
				onPickup = OnPickup.Off;
			}

			if(itemCurrent.groupType == ItemGroup.Type.None) {
				Destroy(itemCurrent.gameObject);
			}
			
			itemCurrent = null; 
			
			if(showingAll && itemGroupCurrent != null) {
				return itemGroupCurrent;
			}
			else {
				itemGroupCurrent = null;
			}
			
			return null;
		}
		
		private void PlayCanNotInteractSound() {
			AudioManager.PlaySound(soundCanNotInteract); 
		}
		
		/// <summary>
		/// Picks the row to lay out: the open group's items while an item from it is shown, all
		/// groups in the menu, only the group during a group pickup, only the item during an item
		/// pickup, and null otherwise.
		/// </summary>
		public ItemBase[] GetCurrentItems() {
			ItemBase[] output;
			
			if(itemGroupCurrent != null) {
				if(showingAll) {
					if(itemCurrent != null) {
						output = itemGroupCurrent.items;
					}
					else {
						output = itemGroups;
					}
				}
				else if(onPickup != OnPickup.Off) {
					output = new ItemBase[] { itemGroupCurrent };
				}
				else {
					if(itemCurrent != null) {
						output = itemGroupCurrent.items;
					}
					else {
						output = itemGroups;
					}
				}
			}
			else if(itemCurrent != null) {
				if(!showingAll) {
					output = new ItemBase[] { itemCurrent };
				}
				else {
					output = null;
				}
			}
			else {
				output = null;
			}
			
			return output;
		}
		
		/// <summary>
		/// Checks the exact type: an Item is added to its owned group and shown alone, and anything
		/// else is treated as an ItemGroup. Either way onPickup starts at Pickuping.
		/// </summary>
		public ItemBase Pickup(ItemBase item) {
			ItemBase item2;
			
			if(item.GetType() == typeof(Item)) {
				itemCurrent = item as Item;
				
				AddItem(itemCurrent);
				
				showingAll = false;
				itemCurrentIndex = 0;
				item2 = itemCurrent;
			}
			else {
				itemGroupCurrent = item as ItemGroup;
				
				AddItemGroup(itemGroupCurrent);
				
				showingAll = false;
				groupCurrentIndex = 0;
				item2 = itemGroupCurrent;
			}
			
	   		onPickup = OnPickup.Pickuping;
			
			return item2;
		}
		
		public bool IsOn() {
			if(itemCurrent != null) {
				return true;
			} else if(itemGroupCurrent != null) {
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// True whenever something is open, except an item from a group that is in hand, moving
		/// into the hand, or hidden; a lone picked-up item always counts as working. Most player
		/// actions wait while this is true.
		/// </summary>
		public bool IsWorking() {
			if(itemCurrent != null) {
				if(itemGroupCurrent != null) {
					if(itemCurrent.IsAvailableToUse() || itemCurrent.IsInUseTransition() || itemCurrent.IsHidden()) {
						return false;
					}
				}
				
				return true;
			} else if(itemGroupCurrent != null) {
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Finds the world point where the item's presentation fits the camera's vertical view, by
		/// moving the camera transform there for a moment and restoring its position. The distance
		/// is height × near / (2 × near × tan(fov / 2)). Worked example: a presentation 0.5 high
		/// with a 60-degree field of view gives 0.5 / 1.155, about 0.43 ahead, less the
		/// presentation's own Z offset. Without a camera it returns the item's own position.
		/// </summary>
		public Vector3 GetItemPresentationFirstPosition(ItemBase item, ItemBase[] items) {
			Vector3 newItemPosition;
			Cameras camerasInstance = Cameras.Get();
			
			if(camerasInstance == null) {
				newItemPosition = V3.Set(item.transform.position);
			}
			else {
				Camera currentCamera = camerasInstance.GetCurrentCameraSettings();
				
				if(currentCamera == null) {
					newItemPosition = V3.Set(item.transform.position);
				}
				else {
					Vector3 currentCameraPosition = V3.Set(currentCamera.transform.position);
					
					float presentationHalfYScale;
					float presentationOffSetY;
					float presentationBackOffsetZ;
					float presentationUpOffSetY;
					float presentationDownOffSetY;
					float presentationDistanceY;
					float presentationViewY;
					float temporaryForTakeItemOutFromPresentation;
					
					presentationHalfYScale = item.showingPresentation.lossyScale.y * 0.5F;
					presentationOffSetY = item.showingPresentation.localPosition.y;
					presentationBackOffsetZ = item.showingPresentation.localPosition.z;
					
					presentationUpOffSetY = presentationOffSetY + presentationHalfYScale;
					presentationDownOffSetY = presentationOffSetY - presentationHalfYScale;
					
					// Swaps the two edges when the presentation has a negative Y scale, so the
					// height stays positive.
					if(presentationDownOffSetY > presentationUpOffSetY) {
						temporaryForTakeItemOutFromPresentation = presentationUpOffSetY;
						presentationUpOffSetY = presentationDownOffSetY;
						presentationDownOffSetY = temporaryForTakeItemOutFromPresentation;
					}
					
					presentationDistanceY = (presentationUpOffSetY - presentationDownOffSetY);
					
					presentationViewY = 2F * (currentCamera.nearClipPlane * (Mathf.Tan(currentCamera.fieldOfView / 2F * Mathf.PI / 180F)));
					presentationViewY = presentationDistanceY * currentCamera.nearClipPlane / presentationViewY;
					
					currentCamera.transform.localEulerAngles = V3.ResetX(currentCamera.transform.localEulerAngles);
					currentCamera.transform.localPosition = V3.AddZ(currentCamera.transform.localPosition, presentationViewY - presentationBackOffsetZ);
					currentCamera.transform.localPosition = V3.AddY(currentCamera.transform.localPosition, presentationDownOffSetY + presentationDistanceY * 0.5F);
					
					newItemPosition = V3.Set(currentCamera.transform.position);
					
					currentCamera.transform.position = V3.Set(currentCameraPosition);
				}
			}
			
			return newItemPosition;
		}
		
		/// <summary>
		/// Ignores a group whose type is already owned; otherwise it inserts the group before the
		/// first one with a larger type value, keeping the array ordered by type. Worked example:
		/// types 1 and 3 plus a new 2 give 1, 2, 3, and a new 5 goes to the end.
		/// </summary>
		public void AddItemGroup(ItemGroup newItemGroup) {
			for(int index=0; index<itemGroups.Length; index++) {
				if(newItemGroup.groupType == itemGroups[index].groupType) {
					return;
				}
			}
			
			ItemGroup[] itemGroupList = new ItemGroup[itemGroups.Length];
			
			for(int index=0; index<itemGroupList.Length; index++) {
				if(itemGroups[index] == newItemGroup) {
					return;
				}
				
				itemGroupList[index] = itemGroups[index];
			}
			
			itemGroups = new ItemGroup[itemGroupList.Length + 1];
			
			bool added = false;
			
			for(int index=0, index2=0; index<itemGroupList.Length; index++, index2++) {
				if(!added && newItemGroup.groupType < itemGroupList[index].groupType) {
					itemGroups[index2] = newItemGroup;
					index2 ++;
					added = true;
				}
				
				itemGroups[index2] = itemGroupList[index];
			}
			
			if(!added) {
				itemGroups[itemGroupList.Length] = newItemGroup;
			}
		}
		
		/// <summary>
		/// Ignores an item of type None and an item whose group type is not owned.
		/// </summary>
		public void AddItem(Item newItem) {
			if(newItem == null) {
				return;
			}
			
			if(newItem.groupType != ItemGroup.Type.None) {
				ItemGroup newItemGroup = null;
				
				for(int i=0; i<itemGroups.Length; i++) {
					if(newItem.groupType == itemGroups[i].groupType) {
						newItemGroup = itemGroups[i];
						break;
					}
				}
				
				if(newItemGroup != null) {
					newItemGroup.Add(newItem);
				}
			}
		}
		
		/// <summary>
		/// Clears the current item if it is the one removed, then removes it from every group.
		/// </summary>
		public void RemoveItem(Item item) {
			if(itemCurrent != null && itemCurrent == item){
				itemCurrent = null;
				showingAll = false;
			}
			
			for(int index=0; index<itemGroups.Length; index++) {
				itemGroups[index].Remove(item);
			}
		}
		
		public void RemoveItem(Item.Type itemType) {
			if(itemCurrent != null && itemCurrent.itemType == itemType){
				itemCurrent = null;
				showingAll = false;
			}
			
			for(int index=0; index<itemGroups.Length; index++) {
				itemGroups[index].Remove(itemType);
			}
		}
		
		public bool IsUsingItem() {
			if(itemCurrent == null) {
				return false;
			}

			return itemCurrent.IsAvailableToUse();
		}

		public bool IsAlmostUsingItem() {
			if(itemCurrent == null) {
				return false;
			}

			return itemCurrent.IsInUseTransition();
		}
		
		public bool IsShowingUsingItem() {
			if(itemCurrent == null) {
				return false;
			}
			
			return itemCurrent.IsInUseShowTransition();
		}
		
		public bool IsHidingUsingItem() {
			if(itemCurrent == null) {
				return false;
			}
			
			return itemCurrent.IsInUseHideTransition();
		}

		public Item GetUsingItem() {
			if(!IsUsingItem()) {
				return null;
			}
			
			return itemCurrent;
		}
		
		public Item.Type GetUsingItemType() {
			if(!IsUsingItem()) {
				return Item.Type.None;
			}
			
			return itemCurrent.itemType;
		}
		
		/// <summary>
		/// Returns the index of the group that holds the item, and also returns 0 when no group
		/// holds it.
		/// </summary>
		public int GetItemIndex(Item item) {
			for(int i=0; i<itemGroups.Length; i++) {
				for(int j=0; j<itemGroups[i].items.Length; j++) {
					if(itemGroups[i].items[j] == item) {
						return i;
					}
				}   
			}
			
			return 0;
		}

		/// <summary>
		/// HideItemCurrent clears the group before HideItems runs, so only a lone current item is
		/// hidden; HideAllItemsNow clears both references without hiding anything.
		/// </summary>
		public void HideItemCurrent() {
			showingAll = false;
			onPickup = OnPickup.Off;
			itemGroupCurrent = null;
			HideItems();
		}

		public void HideUsingItem() {
			showingAll = false;
			onPickup = OnPickup.Off;
			
			if(itemCurrent != null) {
				itemCurrent.Hide();
			}
		}
		
		public void HideAllItemsNow() {
			showingAll = false;
			onPickup = OnPickup.Off;
			itemGroupCurrent = null;
			itemCurrent = null;
		}
		
		public bool HasItemGroupType(ItemGroup.Type itemGroupType) {
			for(int i=0; i<itemGroups.Length;i++) {
				if(itemGroups[i].groupType == itemGroupType) {
					return true;
				}
			}
			
			return false;
		}
		
		public bool HasItemType(Item.Type itemType) {
			for(int i=0; i<itemGroups.Length;i++) {
				for(int j=0; j<itemGroups[i].items.Length; j++) {
					if(itemGroups[i].items[j].itemType == itemType) {
						return true;
					}
				}
			}
			
			return false;
		}
		
		public Item GetItemFromIndex(ItemGroup.Type itemIndexFromGroup, int itemIndex) {
			for(int i=0; i<itemGroups.Length;i++) {
				if(itemGroups[i].groupType != itemIndexFromGroup) {
					continue;
				}
				
				if(itemIndex >= itemGroups[i].items.Length) {
					continue;
				}
				
				return itemGroups[i].items[itemIndex];
			}
			
			return null;
		}
		
		/// <summary>
		/// Refused while anything is open or in hand. A group opens the menu on it, with the item
		/// at firstItemIndex placed in front of the camera. An item from any group is pressed and
		/// put into use at once, and the rest of the row is hidden. A group with no items, or an
		/// entry that is already current, gives null.
		/// </summary>
		public ItemBase ShowItemBase(ItemBase itemBase) {
			if(IsWorking() || IsUsingItem() || IsAlmostUsingItem()) {
				return null;
			}
			
			for(int i=0; i<itemGroups.Length; i++) {
				if(itemBase == itemGroups[i] && itemBase != itemGroupCurrent) {
					if(itemGroups[i].items.Length > 0) {
						onPickup = OnPickup.Off;
						itemsTransitionType = Transition.None;
						
						showingAll = true;
						
						groupCurrentIndex = i;
						itemGroupCurrent = itemGroups[groupCurrentIndex];
						itemCurrentIndex = itemGroupCurrent.firstItemIndex;
						itemCurrent = itemGroupCurrent.items[itemCurrentIndex];
						
						itemCurrent.transform.position = GetItemPresentationFirstPosition(itemCurrent, itemGroupCurrent.items);
						
						openFromMenu = true;
						
						ResetItemsPages();
						
						AudioManager.PlaySound(itemGroupCurrent.soundOpening);
						
						return itemCurrent;
					}
				}
				else {
					for(int j=0; j<itemGroups[i].items.Length; j++) {
						if(itemBase == itemGroups[i].items[j] && itemBase != itemCurrent) {
							showingAll = false;
							openFromMenu = false;
							onPickup = OnPickup.Off;
							
							itemGroupCurrent = itemGroups[i];
							itemCurrentIndex = j;
							itemCurrent = itemGroupCurrent.items[itemCurrentIndex];
							
							UpdateItemsPosition(itemCurrentIndex);
							
							itemCurrent.Press();
							itemCurrent.StartUsing();
							HideItems(itemCurrent);
							return itemCurrent;
						}
					}
				}
			}
			
			return null;
		}
		
		public void ModifyUsingItem(Item.Type type, bool applyModifier, int modifierIndex, bool changeMoment, int moment) {
			if(itemCurrent == null) {
				return;
			}
			
			itemCurrent.Modify(type, applyModifier, modifierIndex, changeMoment, moment);
		}
		
		public ItemGroup GetItemGroup(ItemGroup.Type itemGroupType) {
			foreach(ItemGroup itemGroupCurrent in itemGroups) {
				if(itemGroupCurrent == null) {
					continue;
				}
				
				if(itemGroupCurrent.groupType != itemGroupType) {
					continue;
				}
				
				return itemGroupCurrent;
			}
			
			return null;
		}

		/// <summary>
		/// Draws only while the mask alpha is above zero, so the light keeps the last intensity it
		/// was given once the mask has faded out. The texture's opacity is maskTextureOpacityMax ×
		/// alpha, the light's intensity is the level's mask intensity × alpha, and the GUI colour
		/// is restored afterwards.
		/// </summary>
		public void Paint() {
			if(maskAlphaCurrent <= 0F) {
				return;
			}
			
			Color originalColor;
			
			Color saveGUIColor = GUI.color;
			
			originalColor = new Color(saveGUIColor.r, GUI.color.g, GUI.color.b, GUI.color.a);
			
			if(maskTexture != null) {
				GUI.color = new Color(1F, 1F, 1F, maskTextureOpacityMax * maskAlphaCurrent);
				GUI.DrawTexture(new Rect(0F, 0F, Screen.width, Screen.height), maskTexture);
			}
			
			if(maskLight != null) {
				LevelManager.Variables levelManagerVariables = LevelManager.GetVariables();
				
				if(levelManagerVariables != null) {
					maskLight.intensity = levelManagerVariables.player.inventory.maskLightIntensity * maskAlphaCurrent;
				}
			}
			
			GUI.color = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a);
		}
	}

	[System.Serializable]
	public class InteractingItems {
		[SerializeField][FormerlySerializedAs("defaultColors")] public ColorTransition defaultColors;
		[SerializeField][FormerlySerializedAs("switchesColors")] public ColorTransition switchesColors;
		[SerializeField][FormerlySerializedAs("moveablesColors")] public ColorTransition moveablesColors;
		[SerializeField][FormerlySerializedAs("itemNotesColors")] public ColorTransition itemNotesColors;
		[SerializeField][FormerlySerializedAs("itemMenusColors")] public ColorTransition itemMenusColors;
		[SerializeField][FormerlySerializedAs("itemToolsColors")] public ColorTransition itemToolsColors;
		[SerializeField][FormerlySerializedAs("itemCollectiblesColor")] public ColorTransition itemCollectiblesColor;
		[SerializeField][FormerlySerializedAs("soundCannotTake")] public Sound soundCannotTake;

		public InteractingItems() {
		}

		public void Start() {
			defaultColors.Start();
			switchesColors.Start();
			moveablesColors.Start();
			itemNotesColors.Start();
			itemMenusColors.Start();
			itemToolsColors.Start();
			itemCollectiblesColor.Start();
		}

		/// <summary>
		/// Only the transition matching the selection type gets true and all the others get false;
		/// with no selection, all of them get false.
		/// </summary>
		public void Update(Interactive selected) {
			bool selectionDefault, selectionSwitches, selectionMovables, selectionItemNotes, selectionItemMenus, selectionItemTools, selectionItemCollectibles;
			
			if(selected != null) {
				selectionDefault = (selected.selectionType == Interactive.SelectionType.Default);
				selectionSwitches = (selected.selectionType == Interactive.SelectionType.Switches);
				selectionMovables = (selected.selectionType == Interactive.SelectionType.Movables);
				selectionItemNotes = (selected.selectionType == Interactive.SelectionType.ItemNotes);
				selectionItemMenus = (selected.selectionType == Interactive.SelectionType.ItemMenus);
				selectionItemTools = (selected.selectionType == Interactive.SelectionType.ItemTools);
				selectionItemCollectibles = (selected.selectionType == Interactive.SelectionType.ItemCollectibles);
			}
			else {
				selectionDefault = false;
				selectionSwitches = false;
				selectionMovables = false;
				selectionItemNotes = false;
				selectionItemMenus = false;
				selectionItemTools = false;
				selectionItemCollectibles = false;
			}
			
			defaultColors.UpdatePingPong(selectionDefault);
			switchesColors.UpdatePingPong(selectionSwitches);
			moveablesColors.UpdatePingPong(selectionMovables);
			itemNotesColors.UpdatePingPong(selectionItemNotes);
			itemMenusColors.UpdatePingPong(selectionItemMenus);
			itemToolsColors.UpdatePingPong(selectionItemTools);
			itemCollectiblesColor.UpdatePingPong(selectionItemCollectibles);
		}

		public void CannotTake() {
			AudioManager.PlaySound(soundCannotTake);
		}
	}

	[System.Serializable]
	public class Structure {
		[SerializeField][FormerlySerializedAs("root")] public Transform root;
		[SerializeField][FormerlySerializedAs("body")] public Transform body;
		[SerializeField][FormerlySerializedAs("torso")] public Transform torso;
		[SerializeField][FormerlySerializedAs("neck")] public Transform neck;
		[SerializeField][FormerlySerializedAs("head")] public Transform head;
		[SerializeField][FormerlySerializedAs("eyes")] public Transform eyes;
		[SerializeField][FormerlySerializedAs("interactor")] public Transform interactor;
		[SerializeField][FormerlySerializedAs("inventoryItems")] public Transform inventoryItems;
		[SerializeField][FormerlySerializedAs("abilities")] public Transform abilities;

		public Structure() {

		}

		/// <summary>
		/// Resets the local angles of every part except the neck, whose pitch the look code sets.
		/// </summary>
		public void Reset() {
			root.localEulerAngles = V3.Reset();
			body.localEulerAngles = V3.Reset();
			torso.localEulerAngles = V3.Reset();
			head.localEulerAngles = V3.Reset();
			eyes.localEulerAngles = V3.Reset();
			interactor.localEulerAngles = V3.Reset();
			inventoryItems.localEulerAngles = V3.Reset();
            abilities.localEulerAngles = V3.Reset();
		}
	}

	[System.Serializable]
	public class References {
		[SerializeField][FormerlySerializedAs("bodyMax")] public Transform bodyMax;
		[SerializeField][FormerlySerializedAs("bodyMin")] public Transform bodyMin;

	   	[SerializeField][FormerlySerializedAs("crouchCollisionsCheck")] public LayerMask crouchCollisionsCheck;
	   	[SerializeField][FormerlySerializedAs("spawnCollisionsCheck")] public LayerMask spawnCollisionsCheck;

		public References() {

		}
	}

	[System.Serializable]
	public class ValuesAtStart {
		[SerializeField][FormerlySerializedAs("controllerRadius")] public float controllerRadius;
		[SerializeField][FormerlySerializedAs("controllerHeight")] public float controllerHeight;
		[SerializeField][FormerlySerializedAs("controllerCenter")] public Vector3 controllerCenter;

		public ValuesAtStart() {

		}

		public void SetCharacterController(CharacterController newCharacterController) {
			controllerRadius = newCharacterController.radius;
			controllerHeight = newCharacterController.height;
			controllerCenter = V3.Set(newCharacterController.center);
		}
	}

	[System.Serializable]
	public class KeyCodes {
		[SerializeField][FormerlySerializedAs("inventoryOpenMenu")] public Inputs inventoryOpenMenu;
		[SerializeField][FormerlySerializedAs("inventoryClose")] public Inputs inventoryClose;
		[SerializeField][FormerlySerializedAs("inventoryEnter")] public Inputs inventoryEnter;
		[SerializeField][FormerlySerializedAs("inventoryBack")] public Inputs inventoryBack;
		[SerializeField][FormerlySerializedAs("inventoryLeft")] public Inputs inventoryLeft;
		[SerializeField][FormerlySerializedAs("inventoryRight")] public Inputs inventoryRight;
		[SerializeField][FormerlySerializedAs("inventoryItemPageNext")] public Inputs inventoryItemPageNext;
		[SerializeField][FormerlySerializedAs("inventoryItemPagePrevious")] public Inputs inventoryItemPagePrevious;
		[SerializeField][FormerlySerializedAs("debugAddMouseLookSpeed")] public Inputs debugAddMouseLookSpeed;
		[SerializeField][FormerlySerializedAs("debugRemoveMouseLookSpeed")] public Inputs debugRemoveMouseLookSpeed;

		public KeyCodes() {

		}
	}

	[System.Serializable]
	public class ShakeStep {
		[SerializeField][FormerlySerializedAs("duration")] public float duration;
		[SerializeField][FormerlySerializedAs("openingSize")] public float openingSize;
		
		public ShakeStep() {
			
		}
	}

	//Only debug
	[System.Serializable]
	public class Debugs {
		[SerializeField][FormerlySerializedAs("controller")] public Transform controller;

		public Debugs() {

		}
	}
	//
	//##############################################################################################################
}
