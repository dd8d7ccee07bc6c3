/*
 * Maps an interactive's selection type to a material and particle emitter set in the inspector.
 * GetMaterial and GetParticleSystem both go through GetSelection, which picks the matching
 * Selection group for the interactive.
 */
using UnityEngine;

public class InteractivesSettings : MonoBehaviour
{
	[System.Serializable]
	public class Selections
	{
		[System.Serializable]
		public class Selection
		{
			public Material material = null;
			public ParticleEmitter particleSystem = null;
		}
		
		public Selection defaultSelection;
	
		public Selection switches;
		public Selection movables;
		public Selection itemNotes;
		public Selection itemMenus;
		public Selection itemTools;
		public Selection itemCollectibles;
		public Selection itemGroups;
		
		private Selection GetSelection (Interactive interactive)
		{
			switch (interactive.selectionType)
			{
				case Interactive.SelectionType.Switches:
					return switches;
				case Interactive.SelectionType.Movables:
					return movables;
				case Interactive.SelectionType.ItemNotes:
					return itemNotes;
				case Interactive.SelectionType.ItemMenus:
					return itemMenus;
				case Interactive.SelectionType.ItemTools:
					return itemTools;
				case Interactive.SelectionType.ItemCollectibles:
					return itemCollectibles;
				case Interactive.SelectionType.ItemGroup:
					return itemGroups;
			}
			// Any selection type without a case above falls back to defaultSelection.
			return defaultSelection;
		}
		
		public Material GetMaterial (Interactive interactive)
		{
			// A Selection whose material was never assigned gives null here, and the same holds
			// for the particle system below.
			return GetSelection (interactive).material;
		}
		
		public ParticleEmitter GetParticleSystem (Interactive interactive)
		{
			return GetSelection (interactive).particleSystem;
		}
	}
	
	public Selections selections;
}
