/*
 * At player start, activates this object and all its descendants, then moves its direct children
 * up to its own parent and destroys itself, leaving the children in place. In the editor it does
 * nothing and stays in the hierarchy.
 */
using UnityEngine;

public class Dissociator : MonoBehaviour
{
	#region Behaviours

	private void Start()
	{
		if ( Application.isEditor) return;
		GameObjectTools.SetActive( gameObject, true);

		Transform[] parentsChilds = gameObject.GetComponentsInChildren<Transform>( true);
		for ( int i = 0 ; i < parentsChilds.Length ; i++)
		{
			// Only direct children are reparented; deeper descendants move along with them.
			if ( parentsChilds[i] != null && parentsChilds[i].parent == transform)
			{
				parentsChilds[i].parent = transform.parent;
			}
		}
		Destroy( gameObject);
	}

	#endregion
}
