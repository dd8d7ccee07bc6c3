using UnityEngine;

/// <summary>
/// Controls actions of create objects.
/// </summary>

[System.Serializable]
public class ActionCreateObjects 
{
	public string name;										// Name of this action.
	public GameObject[] objects;				    		// References to the objects to create.
	public Transform location;								// Location of the objects.
	public Transform parent;								// Parent of the instantiated gameObject.
	
	public ActionCreateObjects()
	{}
	
	/// <summary>
	/// Creates the objects.
	/// </summary>
	public void Make()
	{
		for(int i = 0; i < objects.Length; i++)
		{
			// Empty slots are skipped.
			if(objects[i] == null) continue;
			
			GameObject gameObject;
			// Without a location, each copy keeps its prefab's own position and rotation.
			if(location == null)
			{
				gameObject = Object.Instantiate(objects[i]) as GameObject;
			}
			else
			{
				gameObject = Object.Instantiate(objects[i], location.position, location.rotation) as GameObject;
			}
			
			// Parenting comes after placement and keeps the world position, so copies stay where
			// they were created.
			if(parent != null)
			{
				gameObject.transform.parent = parent;
			}
		}
	}
}
