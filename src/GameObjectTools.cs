/*
 * Sets a game object, and by default every descendant, active or inactive. Inactive descendants
 * are included because GetComponentsInChildren is called with true.
 */
using UnityEngine;

class GameObjectTools
{
	#region All Methods

	public static void SetActive( GameObject gameObject, bool state, bool includeChildren)
	{
		gameObject.SetActive(state);
		if ( includeChildren)
		{
			// The array also holds the root's own transform, so the root is set a second time.
			Transform[] soldiers = gameObject.GetComponentsInChildren<Transform>( true);
			foreach ( Transform soldier in soldiers)
			{
				soldier.gameObject.SetActive( state);
			}
		}
	}

	public static void SetActive( GameObject gameObject, bool state)
	{
		SetActive( gameObject, state, true);
	}

	#endregion
}
