/*
 * Spawns a copy of an Effect, parents it to the given parent or else to the shared EffectsBox,
 * then calls Show on the copy. A null effect does nothing.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionDropEffect
{
	public Effect effect;
	public Transform location;
	public Transform parent;
		
	// - - -
	
	public void Drop()
	{
		if (effect != null)
		{	
			Effect effectToShow;
			
			// Without a location, the copy keeps the prefab's own position and rotation.
			if (location == null)
			{
				effectToShow = Object.Instantiate(effect) as Effect;
			}
			else
			{
				effectToShow = Object.Instantiate(effect, location.position, location.rotation) as Effect;
			}
				
			if (parent == null)
			{
				effectToShow.transform.parent = EffectsBox.Get().transform;
			}
			else
			{
				effectToShow.transform.parent = parent;
			}	
			
			effectToShow.Show();
		}
	}					
}
