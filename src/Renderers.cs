/*
 * Writes the "_Color" property on every material of the given renderers, either as a whole colour
 * or as alpha only. The alpha variant keeps each material's current RGB. Overloads accept one
 * renderer or all renderers under a parent, and null renderers or materials are skipped.
 */
using UnityEngine;

public class Renderers
{
	#region Collor Methods

	public static void SetRenderersColor( Renderer[] renderersToSet, Color color)
	{
		foreach ( Renderer renderer in renderersToSet)
		{
			if ( renderer == null) continue;
			// Reading renderer.materials gives the renderer its own material instances, so shared
			// material assets are not changed.
			for ( int i = 0 ; i < renderer.materials.Length ; i++)
			{
				Material material = renderer.materials[i];
				if ( material != null)
				{
					material.SetColor( "_Color", new Color( color.r, color.g, color.b, color.a));
				}
			}
		}
	}

	public static void SetRenderersOpacy( Renderer[] renderersToSet, float value)
	{
		foreach ( Renderer renderer in renderersToSet)
		{
			if ( renderer == null) continue;
			for ( int i = 0 ; i < renderer.materials.Length ; i++)
			{
				Material material = renderer.materials[i];
				if ( material != null)
				{
					// Replaces only the alpha: a value of 0.25 turns (1,0,0,1) into (1,0,0,0.25).
					material.SetColor( "_Color", new Color( material.color.r, material.color.g, material.color.b, value));
				}
			}
		}
	}

	public static void SetRenderersOpacy( Renderer rendererToSet, float value)
	{
		SetRenderersOpacy( new Renderer[1]{rendererToSet}, value);
	}

	public static void SetRenderersOpacy( Transform renderersToSetParent, float value)
	{
		if ( renderersToSetParent == null) return;
		// Without includeInactive this finds only renderers on active objects, the parent's own
		// renderer included.
		Renderer[] renderersToSet = renderersToSetParent.GetComponentsInChildren<Renderer>();
		SetRenderersOpacy( renderersToSet, value);
	}

	#endregion
}
