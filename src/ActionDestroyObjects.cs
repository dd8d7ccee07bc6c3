using UnityEngine;

/// <summary>
/// Controls actions of destroy objects.
/// </summary>

[System.Serializable]
public class ActionDestroyObjects 
{
	public string name;										// Name of this action.
	public GameObject[] objects;				    		// References to the objects to destroy.
	
	public ActionDestroyObjects()
	{}
	
	/// <summary>
	/// Destroys the objects.
	/// </summary>
	public void Make()
	{
		for(int i = 0; i < objects.Length; i++)
		{
			if(objects[i] != null)
			{
				Object.Destroy(objects[i]);
				// The slot is cleared so a second Make does not try to destroy it again.
				objects[i] = null;
			}
		}
	}
}
