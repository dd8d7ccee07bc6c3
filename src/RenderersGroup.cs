/*
 * Returns every renderer on this object and its descendants, inactive ones included.
 */
using UnityEngine;

public class RenderersGroup : MonoBehaviour
{
	#region Methods

	public Renderer[] Get()
	{
		return GetComponentsInChildren<Renderer>( true);
	}

	#endregion
}
