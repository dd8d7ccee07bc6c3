/*
 * Holds localized GUI content for the web player's full-screen prompts, together with their style,
 * GUI depth, trigger keys and transition duration. GetContent picks the first Content entry whose
 * language matches, defaulting to the Settings singleton's language. It returns that entry's piece
 * for the requested type, or null when no entry, singleton or type matches.
 */
using UnityEngine;

public class WebPlayerSettings : MonoBehaviour
{
	#region Properties

	// Public
	public Inputs keysToGoFullScreen;
	public GUIStyle screenGUIStyle;
	public int guiDepth = 0;
	public Content[] contentLanguages;
	public float transitionToFullScreenDuration = 5.5f;
	
	#endregion

	#region Methods

	public GUIContent GetContent( Content.Type type, Language language)
	{
		// The first match wins, so later entries for the same language are never reached.
		for ( int i = 0 ; i < contentLanguages.Length ; i++)
		{
			if ( contentLanguages[i].language == language)
			{
				return contentLanguages[i].Get( type);
			}
		}
		return null;
	}

	public GUIContent GetContent( Content.Type type)
	{
		Settings settings = Settings.Get();
		if ( settings == null) return null;
		return GetContent( type, settings.language);
	}

	#endregion

	#region Structures

	// // // Content
	[System.Serializable]
	public class Content
	{
		// // // Type
		public enum Type
		{
			FirstTime,
			Transition,
			InGame,
		};

		// Public
		public Language language;
		public GUIContent firstTime;
		public GUIContent transition;
		public GUIContent inGame;

		public GUIContent Get( Content.Type type)
		{
			switch ( type)
			{
			case Content.Type.FirstTime: return firstTime;
			case Content.Type.Transition: return transition;
			case Content.Type.InGame: return inGame;
			}
			return null;
		}
	}

	#endregion
}
