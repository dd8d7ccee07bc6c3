/*
 * Drives a collectible item's on-screen life as a state machine. SetState applies a state's entry
 * effects, such as animations, sounds, page content and fade durations, and Update polls the
 * current state to advance it. After pickup the item may present itself, then either saves
 * straight away or fades in its current page and idles. Page navigation closes the current page
 * and opens pageNext, or saves when pageNext falls outside the pages. Use goes from UseShow to
 * Using to UseHide. Show and Hide, overridden from ItemBase, start or end the visible sequence,
 * and ItemPage does the per-page fading, sound and menu work.
 */
using UnityEngine;

public class Item : ItemBase
{
	public enum Type 
	{
		None,
		CaveCenterDoorKey,
		CaveSlot02,
		CaveSlot03,
		CaveSlot04,
		CaveSlot05,
		CaveSlot06,
		CaveSlot07,
		CaveSlot08,
		CaveSlot09,
		CaveSlot10,
		StakesTorch,
		StakesHouseTortureToolForBoots,
		StakesHouseTortureToolForGarrote,
		StakesHouseTortureToolForWheel01,
		StakesHouseTortureToolForWheel02,
		StakesHouseTortureToolForHeadcrusher,
		StakesHouseTortureToolForChair,
		StakesHouseShelterKey,
		StakesSlot09,
		StakesSlot10,
		AuditoriumElevatorsKey,
		AuditoriumPowerBatteryOff,
		AuditoriumPowerBatteryOn,
		AuditoriumLeverGear,
		AuditoriumRune01,
		AuditoriumRune02,
		AuditoriumRune03,
		AuditoriumSlor08,
		AuditoriumSlor09,
		AuditoriumSlor10,
		UnderworldCellKey,
		UnderworldSewerKey,
		UnderworldExperimentAKey,
		UnderworldExperimentBKey,
		UnderworldExperimentCKey,
		UnderworldExperimentASheet,
		UnderworldExperimentBSheet,
		UnderworldExperimentCSheet,
		UnderworldExperimentDSheet,
		Underworld10,
		Abyss01,
		Abyss02,
		Abyss03,
		Abyss04,
		Abyss05,
		Abyss06,
		Abyss07,
		Abyss08,
		Abyss09,
		Abyss10,
	}
	
	public enum UsableType 
	{
		None,
		InfiniteTimes,
		SpecificTimes,
	}
	
	public enum ExternalMessage
	{
		None,
		ResumeGame,
		ExitToMainMenu,
		QuitGame,
	}

	public enum State 
	{
		Off,
		Pickuping,
		Presenting,
		Saving,
		UseShow,
		Using,
		UseHide,
		Showing,
		ShowFadeOn,
		ShowIdle,
		ShowCloseCurrentPage,
		ShowOpenNextPage,
		ShowFadeOff,
		Hiding,
		Hide,
	}
	
	public ItemGroup.Type groupType;
	public int itemId;
	public Type itemType;
	public int moment;
	public UsableType usableType;
	/// <summary>
	/// Decremented by Use only when usableType is SpecificTimes.
	/// </summary>
	public int usableSpecificTimesQuantity = 1;
	public bool hideAfterUser;
	public ActionsGroup actionsWhenPress;
	public ActionsGroup actionsAfterUse;
	public ActionsGroup modifierActions;
	public ItemPage[] pages;
	public AnimationClip animationUseShow;
	public AnimationClip animationUsing;
	public AnimationClip animationUseHide;
	public AnimationClip animationUseShowFromHidden;
	public Sound soundPageNext;
	public Sound soundPagePrevious;
	public ExternalMessage externalMessage;
	public State state;
	/// <summary>
	/// Fade clock counting from 0 up to showFadeCurrentDuration when opening and back down to 0
	/// when closing.
	/// </summary>
	public float showFadeCurrentTime;
	public float showFadeCurrentDuration;
	public int pageCurrent;
	/// <summary>
	/// Target page for the close or open transition; any value outside 0 to pages.Length-1 means
	/// the item saves instead of opening a page.
	/// </summary>
	public int pageNext;

	void Start () 
	{
		StartBase();
		// Every page's renderers start hidden until a show state reveals them.
		HideContent();
	}

	void Update () 
	{
		if (!UpdateBase()) {
			return;
		}
		
		if (state == State.Off) {
			return;
		}
		
		switch (state) {
		case State.Pickuping:
			// Pickup continues to the presenting clip if there is one, otherwise it behaves as
			// presenting does when finished.
			if (AnimationEnds()) {
				if (animationPresenting != null) {
					SetState(State.Presenting);
				} else {
					if (hideAfterPickup) {
						Save();
					} else {
						SetState(State.ShowFadeOn);
					}
				}
			}
			break;
		case State.Presenting:
			if (AnimationEnds()) {
				if (hideAfterPickup) {
					Save();
				} else {
					SetState(State.ShowFadeOn);
				}
			}
			break;
		case State.Saving:
			if (AnimationEnds()) {
				SetState(State.Hide);
			}
			break;
		case State.UseShow:
			if (AnimationEnds()) {
				SetState(State.Using);
			}
			break;
		case State.UseHide:
			if (AnimationEnds()) {
				SetState(State.Hide);
			}
			break;
		case State.Showing:
			if (AnimationEnds()) {
				SetState(State.ShowFadeOn);
			}
			break;
		case State.ShowFadeOn:
		case State.ShowOpenNextPage:
			// The time is clamped so the last frame draws the full opacity before the switch. For
			// example, with duration 0.5 and steps of 0.2, the time runs 0.2, 0.4, then 0.5 after
			// clamping, and the item moves to ShowIdle.
			showFadeCurrentTime += GameController.GetDTWithGameSpeed();
			if (showFadeCurrentTime > showFadeCurrentDuration) {
				showFadeCurrentTime = showFadeCurrentDuration;
			}
			UpdateContentFade();
			if (showFadeCurrentTime >= showFadeCurrentDuration) {
				SetState(State.ShowIdle);
			}
			break;
		case State.ShowIdle:
			// Only ResumeGame from the page's menu is taken; it is consumed on the menu and copied
			// into this item's externalMessage for its caller.
			if (pageCurrent < pages.Length) {
				Menu menu = pages[pageCurrent].menu;
				if (menu != null) {
					switch (menu.externalMessage) {
					case Menu.ExternalMessage.ResumeGame:
						menu.ResetExternalMessage();
						externalMessage = ExternalMessage.ResumeGame;
						break;
					}
				}
			}
			break;
		case State.ShowCloseCurrentPage:
		case State.ShowFadeOff:
			// Closing runs the same clock in reverse and also clamps it so the fade ends exactly
			// at zero.
			showFadeCurrentTime -= GameController.GetDTWithGameSpeed();
			if (showFadeCurrentTime < 0.0F) {
				showFadeCurrentTime = 0.0F;
			}
			UpdateContentFade();
			if (showFadeCurrentTime <= 0.0F) {
				// A full fade-off ends in Hiding. A page close ends in Saving when pageNext is out
				// of range, or else opens that page.
				if (state == State.ShowFadeOff) {
					SetState(State.Hiding);
				} else {
					if (pageNext < 0 || pageNext >= pages.Length) {
						SetState(State.Saving);
					} else {
						SetState(State.ShowOpenNextPage);
					}
				}
			}
			break;
		case State.Hiding:
			if (AnimationEnds()) {
				SetState(State.Hide);
			}
			break;
		case State.Hide:
			break;
		}
	}
	
	private void SetState(State newState)
	{
		// Off and Hide hide the visual, and every other state shows it.
		if (newState == State.Off || newState == State.Hide) {
			HideVisual();
		} else {
			ShowVisual();
		}
		
		switch (newState) {
		case State.Off:
			HideContent();
			OwnDeactivate();
			break;
		case State.Pickuping:
			OwnActivate();
			// The pickup sequence restarts at the first page, and page sounds play only while
			// pickuping stays set.
			pickuping = true;
			pageCurrent = 0;
			HideContent();
			PlayAnimation(animationPickuping);
			AudioManager.PlaySound(soundPickup, transform);
			break;
		case State.Presenting:
			OwnActivate();
			HideContent();
			PlayAnimation(animationPresenting);
			break;
		case State.Saving:
			HideContent();
			if (animationSaving == null) {
				PlayAnimation(animationHiding);
			} else {
				PlayAnimation(animationSaving);
			}
			AudioManager.PlaySound(soundSave);
			break;
		case State.UseShow:
			OwnActivate();
			HideContent();
			// state still holds the previous state here, because it is assigned only at the end.
			// Coming from ShowIdle, or with no dedicated clip, it uses animationUseShow, and
			// otherwise it uses animationUseShowFromHidden.
			if (state == State.ShowIdle || animationUseShowFromHidden == null) {
				PlayAnimation(animationUseShow);
			} else {
				PlayAnimation(animationUseShowFromHidden);
			}
			break;
		case State.Using:
			OwnActivate();
			HideContent();
			PlayAnimation(animationUsing);
			break;
		case State.UseHide:
			OwnActivate();
			HideContent();
			PlayAnimation(animationUseHide);
			break;
		case State.Showing:
			OwnActivate();
			HideContent();
			PlayAnimation(animationShowing);
			break;
		case State.ShowFadeOn:
		case State.ShowOpenNextPage:
			if (newState == State.ShowFadeOn) {
				showFadeCurrentDuration = Settings.Get().items.contentFadeOnDuration;
			} else if (newState == State.ShowOpenNextPage) {
				// Opening a page makes pageNext current before the fade starts.
				pageCurrent = pageNext;
				showFadeCurrentDuration = Settings.Get().items.pageNewOpenDuration;
			}
			if (pickuping) {
				// During pickup, only the opened page's sound plays and all other pages are
				// stopped.
				for (int i = 0; i < pages.Length; i++) {
					if (i == pageCurrent) {
						pages[i].PlaySound(transform);
					} else {
						pages[i].StopSound();
					}
				}
			}
			ShowContent();
			showFadeCurrentTime = 0.0F;
			// The bounds checks let an item with no pages pass through the show states without
			// touching the page array.
			if (pageCurrent < pages.Length) {
				pages[pageCurrent].Show();
			}
			UpdateContentFade();
			PlayAnimation(animationShow);
			break;
		case State.ShowIdle:
			ShowContent();
			if (pageCurrent < pages.Length) {
				pages[pageCurrent].ShowNow();
			}
			break;
		case State.ShowCloseCurrentPage:
		case State.ShowFadeOff:
			ShowContent();
			// Closing toward a page past the end, as Save arranges, or fading off uses the longer
			// content fade-off duration; an ordinary page turn uses the page close duration.
			if (newState == State.ShowFadeOff || pageNext >= pages.Length) {
				showFadeCurrentDuration = Settings.Get().items.contentFadeOffDuration;
			} else if (newState == State.ShowCloseCurrentPage) {
				showFadeCurrentDuration = Settings.Get().items.pageCurrentCloseDuration;
			}
			if (pickuping) {
				if (pages.Length > 0) {
					for (int i = 0; i < pages.Length; i++) {
						pages[i].StopSound();
					}
				}
			}
			// Closing begins at full opacity and counts down in Update.
			showFadeCurrentTime = showFadeCurrentDuration;
			if (pageCurrent < pages.Length) {
				pages[pageCurrent].StopIdle();
			}
			UpdateContentFade();
			break;
		case State.Hiding:
			HideContent();
			PlayAnimation(animationHiding);
			// Hiding and Hide both end the pickup sequence, which stops later page-sound handling.
			if (pickuping) {
				pickuping = false;
			}
			break;
		case State.Hide:
			HideContent();
			PlayAnimation(animationHide);
			OwnDeactivate();
			if (pickuping) {
				pickuping = false;
			}
			break;
		}
		
		// Assigned last so the entry logic above can still read the previous state.
		state = newState;
	}
	
	private void UpdateContentFade()
	{
		// An item with no pages, or a page index out of range, skips the fade.
		if (pageCurrent >= pages.Length) {
			return;
		}
		
		pages[pageCurrent].UpdateContentOpacy(showFadeCurrentTime, showFadeCurrentDuration);
	}

	private void ShowContent()
	{
		for (int i = 0; i < pages.Length; i++) {
			ItemPage itemPage = pages[i];
			if (i == pageCurrent) {
				ShowRenders(itemPage.contentRenderers);
				foreach (LanguageRenderer languageRenderer in itemPage.languagesRenderers) {
					if (languageRenderer == null) {
						continue;
					}
					languageRenderer.OwnActivate();
					languageRenderer.Set();
				}
			} else {
				// Language renderers shared with the current page are skipped, so a renderer used
				// by both pages is not turned off while the other page is hidden.
				HideRenders(itemPage.contentRenderers, pages[pageCurrent].contentRenderers);
				foreach (LanguageRenderer languageRenderer in itemPage.languagesRenderers) {
					if (languageRenderer == null) {
						continue;
					}
					bool skip = false;
					foreach (LanguageRenderer languageRendererCurrent in pages[pageCurrent].languagesRenderers) {
						if (languageRenderer == languageRendererCurrent) {
							skip = true;
							break;
						}
					}
					if (skip) {
						continue;
					}
					languageRenderer.Set();
					languageRenderer.OwnDeactivate();
				}
			}
		}
	}
	
	private void HideContent()
	{
		for (int i = 0; i < pages.Length; i++) {
			ItemPage itemPage = pages[i];
			HideRenders(itemPage.contentRenderers, null);
			foreach (LanguageRenderer languageRenderer in itemPage.languagesRenderers) {
				if (languageRenderer == null) {
					continue;
				}
				languageRenderer.Set();
				languageRenderer.OwnDeactivate();
			}
		}
	}
	
	
	public bool IsInUseShowTransition()
	{
		return state == State.UseShow;
	}
	
	public bool IsInUseHideTransition()
	{
		return state == State.UseHide;
	}
	
	public bool IsInUseTransition()
	{
		return IsInUseShowTransition() || IsInUseHideTransition();
	}
	
	public bool IsAvailableToUse()
	{
		return state == State.Using;
	}
	
	public void Press()
	{
		actionsWhenPress.Make();
	}
	
	public void StartUsing()
	{
		SetState(State.UseShow);
	}
	
	/// <summary>
	/// The after-use actions always run. The return value is true only when a limited item runs
	/// out: a quantity of 1 becomes 0 and returns true. The count never drops below zero, and other
	/// usable types always return false.
	/// </summary>
	public bool Use()  
	{
		actionsAfterUse.Make();
		if (usableType == UsableType.SpecificTimes) {
			usableSpecificTimesQuantity--;
			if (usableSpecificTimesQuantity < 0) {
				usableSpecificTimesQuantity = 0;
			}
			return usableSpecificTimesQuantity <= 0;
		}
		return false;
	}
	
	public void Save()
	{
		if (pages.Length > 0) {
			// Setting pageNext past the last page makes the close end in Saving instead of opening
			// a page.
			pageNext = pages.Length;
			SetState(State.ShowCloseCurrentPage);
		} else {
			SetState(State.Saving);
		}
	}
	
	public void Modify(Type typeComparation, bool applyModifier, int modifierIndex, bool changeMoment, int newMoment)
	{
		// Modifying works only while the item is in use and only for the matching item type.
		if (!IsAvailableToUse()) {
			return;
		}
		
		if (itemType != typeComparation) {
			return;
		}
		
		if (applyModifier) {
			modifierActions.Make(modifierIndex);
		}
		if (changeMoment) {
			ChangeMoment(newMoment);
		}
	}
	
	public void ChangeMoment(int newMoment)
	{
		moment = newMoment;
	}
	
	public void ResetPages()
	{
		pageCurrent = 0;
	}
	
	public bool HasPages()
	{
		return pages.Length > 0;
	}
	
	public bool GoToNextPage(bool closeWhenFinish)
	{
		// With 3 pages on page 2, pageNext becomes 3. If closeWhenFinish is set, the page closes,
		// this returns true, and Update then saves. Without it, pageNext is clamped back to 2 and
		// nothing changes.
		pageNext = pageCurrent + 1;
		if (pageNext < pages.Length) {
			AudioManager.PlaySound(soundPageNext, transform);
		}
		// The page-turn sound plays only when a real next page exists.
		if (closeWhenFinish) {
			SetState(State.ShowCloseCurrentPage);
			return (pageNext >= pages.Length);
		} else {
			if (pageNext >= pages.Length) {
				pageNext = pages.Length - 1;
			} else {
				SetState(State.ShowCloseCurrentPage);
			}
		}
		return false;
	}
	
	public bool GoToPreviousPage(bool closeWhenFinish)
	{
		// Mirrors GoToNextPage: from page 0 with closeWhenFinish set, the close leads to Saving
		// and this returns true; without it, pageNext stays 0 and the page stays open.
		pageNext = pageCurrent - 1;
		if (pageNext >= 0) {
			AudioManager.PlaySound(soundPagePrevious, transform);
		}
		if (closeWhenFinish) {
			SetState(State.ShowCloseCurrentPage);
			return (pageNext < 0);
		} else {
			if (pageNext < 0) {
				pageNext = 0;
			} else {
				SetState(State.ShowCloseCurrentPage);
			}
		}
		return false;
	}
	
	public void ResetExternalMessage()
	{
		externalMessage = ExternalMessage.None;
	}

	public override void Pickup (Transform newParent) 
	{
		base.Pickup(newParent);
		// The item's transform is reparented here, in addition to whatever base.Pickup does,
		// before pickup starts.
		transform.parent = newParent;
		SetState(State.Pickuping);
	}
	
	public override bool IsAvailableToInteract ()
	{
		// Interaction is allowed only while a page is idle and that page has no menu.
		if (base.IsAvailableToInteract() && state == State.ShowIdle) {
			if (pageCurrent < pages.Length && pages[pageCurrent].menu != null) {
				return false;
			}
			return true;
		}
		return false;
	}
	
	public override bool IsSaving ()
	{
		if (!base.IsSaving()) {
			return false;
		}
		return state == State.Saving;
	}
	
	public override bool IsHiding ()
	{
		if (!base.IsHiding()) {
			return false;
		}
		return state == State.Hiding;
	}

	public override bool IsHidden ()
	{
		if (!base.IsHidden()) {
			return false;
		}
		return state == State.Hide;
	}

	public override void Show ()
	{
		base.Show();
		SetState(State.Showing);
	}

	public override void Hide ()
	{
		base.Hide();
		// An item in use plays its use-hide clip, and any other item fades its content off first.
		if (state == State.Using) {
			SetState(State.UseHide);
		} else {
			SetState(State.ShowFadeOff);
		}
	}

	public override void HideNow ()
	{
		base.HideNow();
		// Skips every transition and goes straight to the hidden state.
		SetState(State.Hide);
	}
}
