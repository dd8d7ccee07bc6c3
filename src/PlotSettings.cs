/*
 * Holds an inspector-set list of local positions, one per loader scene entry.
 */
using UnityEngine;

public class PlotSettings : MonoBehaviour
{
	[System.Serializable]
	public class Loader
	{
		[System.Serializable]
		public class Scene
		{
			public Vector3 localPosition;
		}
		
		public Scene [] scenes;
	}
	
	public Loader loader;
}
