/*
 * Holds one page of an item, with its renderers, translated renderers, optional menu and optional
 * sound. Item calls it to fade the page's content, start and stop its sound, and reset or show its
 * menu.
 */
using UnityEngine;

[System.Serializable] public class ItemPage 
{
	public Renderer[] contentRenderers;
	public LanguageRenderer[] languagesRenderers;
	public Menu menu;
	public Sound sound;
	public Sound soundCurrent;
	public float opacy = 1.0F;
	
	public void PlaySound(Transform parent)
	{
		Settings settings = Settings.Get();
		// A debug setting can silence page sounds.
		if (settings != null && settings.debugs.itemsPagesContentSoundOff) return;
		// The sound is created once, as a copy of the prefab parented at the given transform's
		// origin, and then reused. A copy that is already playing is not restarted.
		if (soundCurrent == null) {
			if (sound == null) {
				return;
			}
			soundCurrent = Object.Instantiate(sound) as Sound;
			soundCurrent.transform.parent = parent;
			soundCurrent.transform.localPosition = V3.Reset();
		} else {
			if (soundCurrent.IsPlaying()) {
				return;
			}
		}
		soundCurrent.Play(settings != null, settings != null ? settings.items.pageSoundStartDelay : 0.0F);
	}
	
	public void StopSound()
	{
		if (soundCurrent == null) {
			return;
		}
		if (soundCurrent.IsPlaying()) {
			Settings settings = Settings.Get();
			// A playing sound fades out over the settings duration, or over its own stop fade when
			// there are no settings; a silent one stops at once.
			soundCurrent.Stop(settings != null ? settings.items.pageSoundStopFadeDuration : soundCurrent.fadeDurationWhenStop, false);
		} else {
			soundCurrent.StopNow();
		}
	}
	
	
	public void UpdateContentOpacy(float showFadeCurrentTime, float showFadeCurrentDuration)
	{
		float valueOpacy;
		// Linear fade scaled by the page's opacity. For example, time 0.25 of duration 0.5 with
		// opacy 0.8 gives 0.4.
		if (showFadeCurrentTime <= 0.0F) {
			valueOpacy = 0.0F;
		} else if (showFadeCurrentTime >= showFadeCurrentDuration) {
			valueOpacy = opacy;
		} else {
			valueOpacy = opacy * (showFadeCurrentTime / showFadeCurrentDuration);
		}
	
		Renderers.SetRenderersOpacy(contentRenderers, valueOpacy);
		foreach (LanguageRenderer languageRenderer in languagesRenderers) {
			if (languageRenderer != null) {
				Renderers.SetRenderersOpacy(languageRenderer.Set(), valueOpacy);
			}
		}
		
		if (menu != null) {
			// The menu gets the raw time ratio, not scaled by opacy.
			menu.SetOpacy(showFadeCurrentTime / showFadeCurrentDuration);
		}
	}
	
	public void Show()
	{
		if (menu != null) {
			menu.Reset();
		}
		// Opening a page resets its menu and turns it off; ShowNow brings it up once the page is
		// idle.
		StopIdle();
	}
	
	public void ShowNow()
	{
		if (menu != null) {
			menu.ShowNow();
		}
	}
	
	public void StopIdle()
	{
		if (menu != null) {
			menu.TurnOffNow();
		}
	}
}
