/*
 * Describes one menu entry: its actions, its renderers and whether it is on. On each frame that
 * UpdateBase allows, Update recomputes on from onConditions, all of which must pass.
 * IsAvailableToSelect then rejects entries that are off or are spacers.
 */
using UnityEngine;

public class MenuOption : BasicObject
{
	[System.Serializable]
	public class Condition
	{
		public enum Type
		{
			None,
			UnlockedStageIdIsMinorTo,
			UnlockedStageIdIsMayorTo
		}
		
		public Type type = Type.None;
		public int unlockedStageId = 0;
		
		public bool Check ()
		{
			Settings settings = Settings.Get ();
			// A missing Settings instance lets either comparison pass, as does type None.
			switch (type)
			{
				case Type.UnlockedStageIdIsMinorTo:
					if (settings == null)
						break;
					// With unlocks.sceneId 2 and unlockedStageId 3, MinorTo passes and MayorTo
					// fails; with equal values both fail.
					return settings.unlocks.sceneId < unlockedStageId;
				case Type.UnlockedStageIdIsMayorTo:
					if (settings == null)
						break;
					return settings.unlocks.sceneId > unlockedStageId;
			}
			return true;
		}
	}
	
	public Condition[] onConditions;
	
	public bool isImportant = false;
	public bool isASpace = false;
	public Menu.Action actionEnter = Menu.Action.None;
	public int actionEnterSection;
	public Language actionEnterLanguage;
	public Menu.Action actionLeft = Menu.Action.None;
	public Menu.Action actionRight = Menu.Action.None;
	
	public Renderer[] renderers;
	public LanguageRenderer languageRenderers = null;
	
	public bool on = true;
	
	public enum Actions
	{
		Enter,
		Left,
		Right
	}
	
	void Update ()
	{
		if (!UpdateBase ())
			return;
		
		// With no conditions, on keeps its inspector value instead of being forced true.
		if (onConditions.Length > 0)
		{
			on = true;
			foreach (Condition condition in onConditions)
				if (!condition.Check ())
				{
					on = false;
					break;
				}
		}
	}
	
	public void SetOpacy (float value)
	{
		Renderers.SetRenderersOpacy (renderers, value);
		// Language renderers are faded only while that component is enabled.
		if (languageRenderers != null && languageRenderers.enabled)
			Renderers.SetRenderersOpacy (languageRenderers.Set (), value);
	}
	
	public bool IsAvailableToSelect ()
	{
		if (!on)
			return false;
		if (isASpace)
			return false;
		return true;
	}
}
