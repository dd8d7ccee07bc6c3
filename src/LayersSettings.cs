/*
 * Names the project's layers, each as a LayerMask plus a layer name whose index Id looks up when
 * called.
 */
using UnityEngine;

public class LayersSettings : MonoBehaviour
{
	[System.Serializable]
	public class Single
	{
		public LayerMask mask;
		public string name = string.Empty;
		public int Id ()
		{
			// NameToLayer returns -1 when the name matches no layer, and it does not consult the
			// mask field.
			return LayerMask.NameToLayer (name);
		}
	}
	
	public Single defaultLayer;
	public Single player;
	public Single inventory;
	public Single basicCollisions;
	public Single movingCollisions;
	public Single ignoreRaycast;
	public Single interactives;
	public Single interactivesSelectionObjects;
	public Single interactivesSelectionEffects;
}
