/*
 * Keeps this object parented to the chosen transform, reapplying the assignment at Start and on
 * every frame. Reparenting done elsewhere is therefore undone by the next Update, and a null
 * parent keeps the object at the scene root.
 */
using UnityEngine;

public class ParentSet : MonoBehaviour
{
	#region Properties

	// Public
	public Transform parent;

	#endregion

	#region Behaviours

	private void Start()
	{
		CheckAndSet();
	}

	private void Update()
	{
		CheckAndSet();
	}

	#endregion

	#region Methods

	private void CheckAndSet()
	{
		if ( transform.parent == parent) return;
		transform.parent = parent;
	}

	#endregion
}
