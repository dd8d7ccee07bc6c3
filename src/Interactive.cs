/*
 * Base for objects the player can select and use. Each update it registers the object with
 * InteractiveManager until that succeeds, hides its selection visuals once on the first run, and
 * ages the holding flag. The manager chooses a selection through CheckConditionsToSelect, the two
 * height checks and CheckPlayerState, then calls Activate on the winner and Deactivate on the
 * rest. Activate and Deactivate swap the idle and selected renderers and switch each
 * SelectionRenderer, which copies particle settings from a prefab taken from Settings. The WorkAt
 * methods fire the configured Action, ActionsGroup, Shooter.Group and item-specific groups for
 * take, hold and leave.
 */
using UnityEngine;

public class Interactive : BasicObject 
{
	public enum SelectionType
	{
		Default = 0,
		Switches,
		Movables,
		ItemNotes,
		ItemMenus,
		ItemTools,
		ItemCollectibles,
		ItemGroup
	}

	/// <summary>
	/// Three-way switch read by CheckPlayerState: Off ignores that player state, OnIfTrue requires
	/// it, and OnIfFalse requires its absence.
	/// </summary>
	public enum Check
	{
		Off = 0,
		OnIfTrue,
		OnIfFalse
	}

	public Transform checker;
	public Transform minCharacterBasePosition;
	public Transform maxCharacterTopPosition;
	/// <summary>
	/// Defaults to requiring a grounded player. checkPlayerCrouch defaults to Off (value 0), so a
	/// fresh component ignores crouching.
	/// </summary>
	public Check checkPlayerGrounded = Interactive.Check.OnIfTrue;
	public Check checkPlayerCrouch;
	/// <summary>
	/// Every entry must pass Check for CheckRestrictions to succeed; an empty array passes.
	/// </summary>
	public TriggerCondition[] triggersCondition;
	/// <summary>
	/// Read by CheckConditionsToSelect before the manager considers this object at all; an empty
	/// array passes.
	/// </summary>
	public TriggerCondition[] triggersConditionToSelect;
	/// <summary>
	/// An empty array accepts any item or none. A None entry lets the player use this object with
	/// empty hands.
	/// </summary>
	public Item.Type[] usingItemRestrictions;
	public Action whenSelect;
	public ActionsGroup whenSelectActions;
	public Shooter.Group whenSelectShooters;
	public Action whenTake;
	public ActionsGroup whenTakeActions;
	public Shooter.Group whenTakeShooters;
	public Interactive.ActionsWhenUsingSpecificItem whenTakeUsingItems;
	public Action whenHold;
	public ActionsGroup whenHoldActions;
	public Shooter.Group whenHoldShooters;
	public Interactive.ActionsWhenUsingSpecificItem whenHoldUsingItems;
	public Action whenLeave;
	public ActionsGroup whenLeaveActions;
	public Shooter.Group whenLeaveShooters;
	public Interactive.ActionsWhenUsingSpecificItem whenLeaveUsingItems;
	public RenderersWithFade idleRenderers;
	public RenderersWithFade selectedRenderers;
	/// <summary>
	/// When false, the manager skips this object in its distance checks and deactivates it.
	/// InteractiveItem clears it after a pickup.
	/// </summary>
	public bool checking = true;
	public Interactive.SelectionRenderer[] selections;
	public Transform selectionsLocation;
	public Interactive.SelectionType selectionType;
	/// <summary>
	/// Set by WorkAtHold. While it is set, the manager deactivates this object instead of
	/// activating it.
	/// </summary>
	public bool holding;
	public bool holdingPrevious;
	public bool hasBeenInitialized;
	public bool addedToManager;
	/// <summary>
	/// Tracks whether the selected visuals and select actions are applied; Activate and Deactivate
	/// act only on its transitions.
	/// </summary>
	public bool activated;
	
	// Use this for initialization
	protected void StartInteractiveBase () 
	{
		StartBase();
	}
	
	// Update is called once per frame
	protected bool UpdateInteractiveBase () 
	{
		
		// Stops here whenever the base update reports false, so registration, initialization and
		// the holding timer all wait until it succeeds.
		if (!UpdateBase()) 
		{
			return false;
		}

		// WorkAtHold sets holding and clears holdingPrevious. The first update after that sets
		// holdingPrevious, and the next one clears both, unless WorkAtHold runs again in between
		// and restarts the count.
		if (holding) 
		{
			if (!holdingPrevious) 
			{
				holdingPrevious = true;
			}
			else 
			{
				holding = false;
				holdingPrevious = false;
			}
		}

		// Retried every update, because InteractiveManager.Add returns false while no manager
		// instance exists yet.
		if (!addedToManager) 
		{
			if (InteractiveManager.Add(this)) 
			{
				addedToManager = true;
			}
		}

		if (!hasBeenInitialized) 
		{
			// Setting activated first forces Deactivate past its guard, so the idle renderers show
			// and every selection is turned off once at startup.
			activated = true;
			Deactivate(false);
			hasBeenInitialized = true;
		}

		return true;
	}

	/// <summary>
	/// Each renderer group is optional; a null group is skipped. HideSelectedRenderers below does
	/// the reverse swap.
	/// </summary>
	private void ShowSelectedRenderers()
	{
		if (idleRenderers != null) 
		{
			idleRenderers.Disappear();
		}

		if (selectedRenderers != null) 
		{
			selectedRenderers.Appear();
		}
	}

	private void HideSelectedRenderers()
	{
		if (idleRenderers != null) 
		{
			idleRenderers.Appear();
		}
		
		if (selectedRenderers != null) 
		{
			selectedRenderers.Disappear();
		}
	}

	/// <summary>
	/// Returns false at the first failing condition; an empty array returns true.
	/// </summary>
	private bool CheckTriggersCondition()
	{
		for(int i=0; i < triggersCondition.Length; i++)
		{
			if (!triggersCondition[i].Check()) 
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The select actions and the renderer swap run only on the inactive-to-active transition, but
	/// every SelectionRenderer is turned on at each call. The manager calls this on every check, so
	/// TurnOn reapplies its settings each time.
	/// </summary>
	public void Activate()
	{
		if (!activated) 
		{
			whenSelect.Make();
			whenSelectActions.Make();
			whenSelectShooters.Shoot();
			ShowSelectedRenderers();
			activated = true;
		}

		for(int i=0; i < selections.Length; i++)
		{
			selections[i].TurnOn(this);
		}
	}

	/// <summary>
	/// Mirrors Activate: the renderers swap back only while activated, and every selection is
	/// turned off on each call. No actions fire on deselection.
	/// </summary>
	public void Deactivate(bool deselect)
	{
		if (activated) 
		{
			HideSelectedRenderers();
			activated = false;
		}

		for(int i=0; i < selections.Length; i++)
		{
			selections[i].TurnOff(this);
		}
	}

	/// <summary>
	/// Uses the checker's world (lossy) scale, so scaling on parents counts; checker must be
	/// assigned.
	/// </summary>
	public float GetCheckerScale()
	{
		return SSUtils.GetBiggestScale3D(checker.lossyScale);
	}

	public float GetCheckerScaleHalf()
	{
		return GetCheckerScale() * 0.5f;
	}

	/// <summary>
	/// Passes when the entity is at or below the marker's height, and always passes with no marker.
	/// Example: with the marker at y 1, an entity at 0.5 passes and one at 1.2 fails.
	/// </summary>
	public bool CheckMinCharacterBasePosition(Transform entity)
	{
		if (minCharacterBasePosition == null) 
		{
			return true;
		}

		return (entity.position.y <= minCharacterBasePosition.position.y);
	}


	/// <summary>
	/// Passes when the entity is at or above the marker's height, and always passes with no marker.
	/// </summary>
	public bool CheckMaxCharacterTopPosition(Transform entity)
	{
		if (maxCharacterTopPosition == null) 
		{
			return true;
		}

		return (entity.position.y >= maxCharacterTopPosition.position.y);
	}

	/// <summary>
	/// A missing external checker or a failed height check returns false first. The radius given to
	/// SSUtils.CheckDistance3D is the distance from externalCenter to externalChecker plus half of
	/// each checker's scale value. Example: 2 units + 0.5 + 1 gives 3.5.
	/// </summary>
	public bool CheckDistance(Transform entity, Vector3 externalCenter, Transform externalChecker)
	{
		if (externalChecker == null) 
		{
			return false;
		}

		if (!CheckMinCharacterBasePosition(entity)) 
		{
			return false;
		}
		if (!CheckMaxCharacterTopPosition(entity)) 
		{
			return false;
		}
		return SSUtils.CheckDistance3D (externalCenter, this.checker.position, SSUtils.GetDistance3D (externalCenter, externalChecker.position) + SSUtils.GetBiggestScale3DHalf (externalChecker.lossyScale) + GetCheckerScaleHalf ());
	}

	/// <summary>
	/// Each switch returns false as soon as a required state is missing; Off matches no case and
	/// falls through. Example: the defaults (OnIfTrue, Off) accept a grounded player whether
	/// crouching or not and reject one in the air.
	/// </summary>
	public bool CheckPlayerState(PlayerController player)
	{

		if (player == null) 
		{
			return false;
		}

		switch(checkPlayerGrounded)
		{
			case Interactive.Check.OnIfFalse:
			{
				if (player.IsGrounded()) 
				{
					return false;
				}

			} break;


			case Interactive.Check.OnIfTrue:
			{
				if (!player.IsGrounded()) 
				{
					return false;
				}
				
			} break;
		}

		switch(checkPlayerCrouch)
		{
			case Interactive.Check.OnIfFalse:
			{
				
				if (player.IsCrouch()) 
				{
					return false;
				}
				
			} break;

			
			case Interactive.Check.OnIfTrue:
			{
				
				if (!player.IsCrouch()) 
				{
					return false;
				}
				
			} break;
		}
		return true;
	}

	/// <summary>
	/// With no item held, the check passes only when there are no restrictions or one of them is
	/// None. With an item held, that item must be available to use and its type must be listed.
	/// Example: with restrictions {None, X}, empty hands pass, and a held X passes only if it is
	/// available.
	/// </summary>
	public bool CheckItemsRestriction(Item item)
	{
		if (item == null) 
		{
			if (usingItemRestrictions.Length <= 0) 
			{
				return true;
			}
		
			for(int i=0; i < usingItemRestrictions.Length; i++)
			{
				if (usingItemRestrictions[i] == Item.Type.None) 
				{
					return true;
				}
			}
			
			return false;
		}

		// Exact type comparison, so subclasses of InteractiveItem are not caught here; an
		// InteractiveItem refuses any held item.
		if (this.GetType() == typeof(InteractiveItem)) 
		{
			return false;
		}

		if (usingItemRestrictions.Length <= 0) 
		{
			return true;
		}

		// Availability is checked only when restrictions exist.
		if (!item.IsAvailableToUse()) 
		{
			return false;
		}
		
		for(int i=0; i < usingItemRestrictions.Length; i++)
		{
			if (usingItemRestrictions[i] == item.itemType) 
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Both the triggers conditions and the inventory's current item must pass.
	/// </summary>
	public bool CheckRestrictions(PlayerController.Inventory inventory)
	{
		if (!CheckTriggersCondition()) 
		{
			return false;
		}

		if (!CheckItemsRestriction(inventory.itemCurrent)) 
		{
			return false;
		}
		
		return true;
	}

	public bool CheckConditionsToSelect()
	{
		for(int i=0; i < triggersConditionToSelect.Length; i++)
		{
			if (!triggersConditionToSelect[i].Check()) 
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The item-specific take groups run first, then the held item is consumed if it matches a
	/// restriction, and then the take actions fire. The result is always true.
	/// </summary>
	public virtual bool WorkAtTake(PlayerController.Inventory inventory)
	{
		whenTakeUsingItems.CheckAndWork(inventory.itemCurrent);
	
		// Only the first restriction that matches the held item's type is handled. If Use returns
		// true, the item is removed and all items are hidden. Otherwise, the item is hidden when
		// hideAfterUser is set.
		if (inventory.IsUsingItem()) 
		{
			for(int i=0; i < usingItemRestrictions.Length; i++)
			{
				if (usingItemRestrictions[i] == inventory.itemCurrent.itemType) 
				{
					if (inventory.itemCurrent.Use())
					{
						inventory.RemoveItem(inventory.itemCurrent);
						inventory.HideAllItemsNow();
					}
					else if (inventory.itemCurrent.hideAfterUser) 
					{

						inventory.HideUsingItem();
					}
					break;
				}
			}
		}
		
		// The take actions group and shooters fire only when whenTake is assigned. The same holds
		// for hold and leave.
		if (whenTake != null) 
		{
			whenTake.Make();
			whenTakeActions.Make();
			whenTakeShooters.Shoot();
		}

		return true;
	}

	public virtual bool WorkAtHold(PlayerController.Inventory inventory)
	{
		whenHoldUsingItems.CheckAndWork(inventory.itemCurrent);
		
		if (whenHold != null) 
		{
			whenHold.Make();
			whenHoldActions.Make();
			whenHoldShooters.Shoot();
		}

		// Restarts the aging in UpdateInteractiveBase, so repeated calls keep holding set and the
		// manager keeps this object deselected.
		holding = true;
		holdingPrevious = false;

		return true;
	}

	public virtual bool WorkAtLeave(PlayerController.Inventory inventory)
	{
		whenLeaveUsingItems.CheckAndWork(inventory.itemCurrent);
		
		if (whenLeave != null) 
		{
			whenLeave.Make();
			whenLeaveActions.Make();
			whenLeaveShooters.Shoot();
		}

		return true;
	}

	/// <summary>
	/// Selection highlight for one renderer: it moves the renderer between the interactives layers
	/// and drives its particle emitters.
	/// </summary>
	[System.Serializable]
	public class SelectionRenderer
	{		
		public bool showReferenceOnlyWhenSelected;
		public Renderer reference;
		
		public ParticleEmitter[] particleSystems;
		
		public ParticleSystemAttributeFactors particleSystemsAttributeFactors;
		public bool useCurrentPosition;
		public bool useCurrentRotation;
		public bool useCurrentScale;
		
		public void TurnOn(Interactive interactive)
		{
			if (reference == null) 
			{
				return;
			}
			
			// The particle setup needs Settings. Without it, the reference is only enabled and the
			// emitters are left untouched.
			if (Settings.Get() != null) 
			{
				reference.gameObject.layer = Settings.Get().layers.interactivesSelectionObjects.Id();
			}
			reference.enabled = true;
			
			Settings settings = Settings.Get();

			if (settings != null) 
			{
				InteractivesSettings interactivesSettings = settings.interactives;
				ParticleEmitter particleSystemPrefab;
				ParticleAnimator particleSystemPrefabAnimator;
				ParticleAnimator particleSystemAnimator;
				ParticleRenderer particleSystemPrefabRenderer;
				ParticleRenderer particleSystemRenderer;
				foreach (ParticleEmitter particleSystem in particleSystems)
				{
					particleSystem.gameObject.SetActive(true);
					if (settings != null) 
					{
						particleSystem.gameObject.layer = settings.layers.interactivesSelectionEffects.Id();
					}
					// Each useCurrent flag keeps the emitter's own transform value; otherwise that
					// value is snapped to the reference renderer.
					if (!useCurrentPosition) 
					{
						particleSystem.transform.position = reference.transform.position;
					}
					if (!useCurrentRotation)
					{
						particleSystem.transform.eulerAngles = V3.Set(reference.transform.eulerAngles);
					}
					if (!useCurrentScale)
					{
						particleSystem.transform.localScale = reference.transform.localScale;
					}
					particleSystem.emit = true;
					// The prefab is looked up for this interactive, and its values are copied
					// fresh at each call. The attribute factors are applied after this copy, so
					// they scale the prefab values and do not compound over repeated TurnOn calls.
					particleSystemPrefab = interactivesSettings.selections.GetParticleSystem(interactive);
					particleSystem.minSize = particleSystemPrefab.minSize;			
					particleSystem.maxSize = particleSystemPrefab.maxSize;			
					particleSystem.minEnergy = particleSystemPrefab.minEnergy;		
					particleSystem.maxEnergy = particleSystemPrefab.maxEnergy;		
					particleSystem.minEmission = particleSystemPrefab.minEmission;	
					particleSystem.maxEmission = particleSystemPrefab.maxEmission;	
					particleSystem.emitterVelocityScale = particleSystemPrefab.emitterVelocityScale;                                
					particleSystem.worldVelocity = particleSystemPrefab.worldVelocity;                                              
					particleSystem.localVelocity = particleSystemPrefab.localVelocity;                                              
					particleSystem.rndVelocity = particleSystemPrefab.rndVelocity;
					particleSystem.useWorldSpace = particleSystemPrefab.useWorldSpace;								
					particleSystem.rndRotation = particleSystemPrefab.rndRotation;									
					particleSystem.angularVelocity = particleSystemPrefab.angularVelocity;							
					particleSystem.rndAngularVelocity = particleSystemPrefab.rndAngularVelocity;	
					particleSystemsAttributeFactors.Apply(particleSystem);
					particleSystemPrefabAnimator = particleSystemPrefab.GetComponent<ParticleAnimator>();
					particleSystemAnimator = particleSystem.GetComponent<ParticleAnimator>();
					// A missing animator or renderer component is added first, so the copy below
					// always has a target.
					if (particleSystemAnimator == null) 
					{
						particleSystem.gameObject.AddComponent<ParticleAnimator>();
						particleSystemAnimator = particleSystem.GetComponent<ParticleAnimator>();
					}
					particleSystemAnimator.doesAnimateColor = particleSystemPrefabAnimator.doesAnimateColor;     
					particleSystemAnimator.worldRotationAxis = particleSystemPrefabAnimator.worldRotationAxis;   
					particleSystemAnimator.localRotationAxis = particleSystemPrefabAnimator.localRotationAxis;   
					particleSystemAnimator.sizeGrow = particleSystemPrefabAnimator.sizeGrow;                     
					particleSystemAnimator.rndForce = particleSystemPrefabAnimator.rndForce;                     
					particleSystemAnimator.force = particleSystemPrefabAnimator.force;                           
					particleSystemAnimator.damping = particleSystemPrefabAnimator.damping;                       
					particleSystemAnimator.autodestruct = particleSystemPrefabAnimator.autodestruct;             
					particleSystemAnimator.colorAnimation = particleSystemPrefabAnimator.colorAnimation;
					particleSystemPrefabRenderer = particleSystemPrefab.gameObject.GetComponent<ParticleRenderer>();
					particleSystemRenderer = particleSystem.gameObject.GetComponent<ParticleRenderer>();
					if (particleSystemRenderer == null) 
					{
						particleSystem.gameObject.AddComponent<ParticleRenderer>();
						particleSystemRenderer = particleSystem.gameObject.GetComponent<ParticleRenderer>();
					}
					particleSystemRenderer.castShadows = particleSystemPrefabRenderer.castShadows;
					particleSystemRenderer.receiveShadows = particleSystemPrefabRenderer.receiveShadows;
					// The material comes from the settings for this interactive, not from the
					// prefab renderer.
					particleSystemRenderer.material = interactivesSettings.selections.GetMaterial (interactive);
					particleSystemRenderer.useLightProbes = particleSystemPrefabRenderer.useLightProbes;
					particleSystemRenderer.lightProbeAnchor = particleSystemPrefabRenderer.lightProbeAnchor;
					particleSystemRenderer.cameraVelocityScale = particleSystemPrefabRenderer.cameraVelocityScale;
					particleSystemRenderer.particleRenderMode = particleSystemPrefabRenderer.particleRenderMode;
					particleSystemRenderer.lengthScale = particleSystemPrefabRenderer.lengthScale;
					particleSystemRenderer.velocityScale = particleSystemPrefabRenderer.velocityScale;
					particleSystemRenderer.cameraVelocityScale = particleSystemPrefabRenderer.cameraVelocityScale;
					particleSystemRenderer.maxParticleSize = particleSystemPrefabRenderer.maxParticleSize;
					particleSystemRenderer.uvAnimationXTile = particleSystemPrefabRenderer.uvAnimationXTile;
					particleSystemRenderer.uvAnimationYTile = particleSystemPrefabRenderer.uvAnimationYTile;
					particleSystemRenderer.uvAnimationCycles = particleSystemPrefabRenderer.uvAnimationCycles;
				}
			}
		}
		
		/// <summary>
		/// Puts the reference back on the normal interactives layer. It stays visible unless
		/// showReferenceOnlyWhenSelected is set, and the emitter objects are deactivated even
		/// without Settings.
		/// </summary>
		public void TurnOff(Interactive interactive)
		{
			if (reference == null) 
			{
				return;
			}
			
			Settings settings = Settings.Get();
			
			if (settings != null) 
			{
				reference.gameObject.layer = settings.layers.interactives.Id();
			}
			
			if (showReferenceOnlyWhenSelected) 
			{
				reference.enabled = false;
			}
			
			foreach(ParticleEmitter particleSystem in particleSystems)
			{
				particleSystem.gameObject.SetActive(false);
			}
		}

		[System.Serializable]
		public class ParticleSystemAttributeFactors
		{
			public float size = 1f;
			public float energy = 1f;
			public float quantity = 1f;

			/// <summary>
			/// Example: a copied minSize of 0.2 with size 1.5 becomes 0.3. The default factors of 1
			/// leave every value unchanged.
			/// </summary>
			public void Apply(ParticleEmitter particleSystem)
			{
				particleSystem.minSize *= size;			
				particleSystem.maxSize *= size;			
				particleSystem.minEnergy *= energy;		
				particleSystem.maxEnergy *= energy;		
				particleSystem.minEmission *= quantity;	
				particleSystem.maxEmission *= quantity;	
			}
		}
	}

	[System.Serializable]
	public class ActionsWhenUsingSpecificItem
	{
		/// <summary>
		/// Every group is checked on each call, so several groups can fire for the same item.
		/// </summary>
		public ActionsWhenUsingSpecificItem.Group[] groups;

		public void CheckAndWork(Item item)
		{
			foreach(ActionsWhenUsingSpecificItem.Group group in groups)
			{
				group.CheckAndWork(item);
			}
		}

		[System.Serializable]
		public class Group 
		{
			public Item.Type[] itemTypes;
			public bool checkMoment;
			public int moment;
			public ActionsGroup actions;
			public Shooter.Group shooters;

			/// <summary>
			/// Fires the actions and shooters at most once per call, on the first matching entry.
			/// With no item, an entry must be None; with an item, the entry must match its type,
			/// and its moment too when checkMoment is set. Example: with types {X, None} and no
			/// item held, the None entry matches.
			/// </summary>
			public void CheckAndWork(Item item)
			{
				for(int i=0; i < itemTypes.Length; i++)
				{
					if (item == null) 
					{
						if (itemTypes[i] != Item.Type.None) 
						{
							continue;
						}
					}
					else 
					{
						if (item.itemType != itemTypes[i]) 
						{
							continue;
						}
						if (checkMoment && item.moment != moment) 
						{
							continue;
						}
					}

					actions.Make();
					shooters.Shoot();
					break;
				}
			}
		}
	}
}
