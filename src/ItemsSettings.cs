/*
 * Holds inspector-tuned layout for item pages: local transform values and TextMesh font values
 * keyed by enum, the item reference arrays, and timings for content fades and page turns. In each
 * group, a public setter takes an enum Type and a Transform. It looks up the matching Member
 * through a private switch and copies that Member's values onto the transform or onto its TextMesh
 * components. Type.None, or any value without a case, makes the setters do nothing.
 */
using UnityEngine;

public class ItemsSettings : MonoBehaviour
{
	[System.Serializable]
	public class TransformLocalValuesGroup
	{
		public enum Type
		{
			None,
			NotesGenericVisual,
			NotesGenericPresentation,
			NotesGenericContentText,
			NotesGenericContentFooterCenter,
			NotesGenericContentFooterLeft,
			NotesGenericContentFooterRight,
			NotesGenericSelection,
			CollectiblesPresentation,
			ToolsCavePresentation,
			ToolsStakesPresentation,
			ToolsAuditoriumPresentation,
			ToolsUnderworldPresentation,
			ToolsAbyssPresentation
		}

		[System.Serializable]
		public class Member
		{
			public Vector3 position;
			public Vector3 eulerAngles;
			public Vector3 scale;
			/// <summary>
			/// Each setter writes one property only, so a caller can apply the position while
			/// keeping the object's current rotation and scale.
			/// </summary>
			public void SetPosition (Transform transform) {transform.localPosition = V3.Set (position);}
			public void SetEulerAngles (Transform transform) {transform.localEulerAngles = V3.Set (eulerAngles);}
			public void SetScale (Transform transform) {transform.localScale = V3.Set (scale);}
		}
		
		public Member notesGenericVisual;
		public Member notesGenericPresentation;
		public Member notesGenericContentText;
		public Member notesGenericContentFooterCenter;
		public Member notesGenericContentFooterLeft;
		public Member notesGenericContentFooterRight;
		public Member notesGenericSelection;
		public Member collectiblesPresentation;
		public Member toolsCavePresentation;
		public Member toolsStakesPresentation;
		public Member toolsAuditoriumPresentation;
		public Member toolsUnderworldPresentation;
		public Member toolsAbyssPresentation;
		
		/// <summary>
		/// Returns null for None and for any type without a case; the public setters rely on that
		/// null to skip.
		/// </summary>
		private Member GetTransform (Type type)
		{
			switch (type)
			{
				case Type.NotesGenericVisual:
					return notesGenericVisual;
				case Type.NotesGenericPresentation:
					return notesGenericPresentation;
				case Type.NotesGenericContentText:
					return notesGenericContentText;
				case Type.NotesGenericContentFooterCenter:
					return notesGenericContentFooterCenter;
				case Type.NotesGenericContentFooterLeft:
					return notesGenericContentFooterLeft;
				case Type.NotesGenericContentFooterRight:
					return notesGenericContentFooterRight;
				case Type.NotesGenericSelection:
					return notesGenericSelection;
				case Type.CollectiblesPresentation:
					return collectiblesPresentation;
				case Type.ToolsCavePresentation:
					return toolsCavePresentation;
				case Type.ToolsStakesPresentation:
					return toolsStakesPresentation;
				case Type.ToolsAuditoriumPresentation:
					return toolsAuditoriumPresentation;
				case Type.ToolsUnderworldPresentation:
					return toolsUnderworldPresentation;
				case Type.ToolsAbyssPresentation:
					return toolsAbyssPresentation;
			}
			return null;
		}
		
		public void SetPosition (Type type, Transform transform)
		{
			// None is rejected before the lookup, although GetTransform would return null for it
			// anyway.
			if (type == Type.None)
				return;
			Member member = GetTransform (type);
			if (member == null)
				return;
			member.SetPosition (transform);
		}
		
		public void SetEulerAngles (Type type, Transform transform)
		{
			if (type == Type.None)
				return;
			Member member = GetTransform (type);
			if (member == null)
				return;
			member.SetEulerAngles (transform);
		}
		
		public void SetScale (Type type, Transform transform)
		{
			if (type == Type.None)
				return;
			Member member = GetTransform (type);
			if (member == null)
				return;
			member.SetScale (transform);
		}
	}
	
	[System.Serializable]
	public class FontValuesGroup
	{
		public enum Type
		{
			None,
			NotesGenericContentText,
			NotesGenericContentFooterCenter,
			NotesGenericContentFooterLeft,
			NotesGenericContentFooterRight,
			NotesProfilesContentTextStats,
			NotesProfilesContentTextInformation
		}

		[System.Serializable]
		public class Member
		{
			public float offsetZ;
			public float characterSize = 1;
			public float lineSpacing = 1;
			public TextAnchor anchor = TextAnchor.MiddleCenter;
			public TextAlignment alignment = TextAlignment.Center;
			public float tabSize = 0;
			/// <summary>
			/// A fontSize of 0 makes TextMesh use the font's own default size.
			/// </summary>
			public int fontSize = 0;
			public FontStyle fontStyle = 0;
			public bool richText = true;
			public Font font;
			/// <summary>
			/// Every listed property is overwritten, including font, so an unassigned font field
			/// sets the component's font to null.
			/// </summary>
			public void SetValues (TextMesh component)
			{
				component.offsetZ = offsetZ;
				component.characterSize = characterSize;
				component.lineSpacing = lineSpacing;
				component.anchor = anchor;
				component.alignment = alignment;
				component.tabSize = tabSize;
				component.fontSize = fontSize;
				component.fontStyle = fontStyle;
				component.richText = richText;
				component.font = font;
			}
		}
		
		public Member notesGenericContentText;
		public Member notesGenericContentFooterCenter;
		public Member notesGenericContentFooterLeft;
		public Member notesGenericContentFooterRight;
		public Member notesProfilesContentTextStats;
		public Member notesProfilesContentTextInformation;
		
		private Member GetValues (Type type)
		{
			switch (type)
			{
				case Type.NotesGenericContentText:
					return notesGenericContentText;
				case Type.NotesGenericContentFooterCenter:
					return notesGenericContentFooterCenter;
				case Type.NotesGenericContentFooterLeft:
					return notesGenericContentFooterLeft;
				case Type.NotesGenericContentFooterRight:
					return notesGenericContentFooterRight;
				case Type.NotesProfilesContentTextStats:
					return notesProfilesContentTextStats;
				case Type.NotesProfilesContentTextInformation:
					return notesProfilesContentTextInformation;
			}
			return null;
		}
		
		public void SetValues (Type type, Transform transform)
		{
			if (type == Type.None)
				return;
			Member member = GetValues (type);
			if (member == null)
				return;
			// GetComponents looks only at this transform's own GameObject, not its children. Every
			// TextMesh found gets the same values, and if none is found nothing changes.
			TextMesh [] texts = transform.GetComponents <TextMesh> ();
			foreach (TextMesh component in texts)
				member.SetValues (component);
		}
	}
	
	public TransformLocalValuesGroup transformLocalValues;
	public FontValuesGroup fontValues;
	
	public Item [] referencesNotes;
	public Item [] referencesTools;
	public Item [] referencesCollectibles;
	
	public float contentFadeOnDuration = 0.25f;
	public float contentFadeOffDuration = 0.25f;
	public float pageCurrentCloseDuration = 0.1f;
	public float pageNewOpenDuration = 0.1f;
	public float pageSoundStartDelay = 1;
	public float pageSoundStopFadeDuration = 0.5f;
}
