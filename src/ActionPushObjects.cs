using UnityEngine;

/// <summary>
/// Controls actions of push objects.
/// </summary>

[System.Serializable]
public class ActionPushObjects 
{
	public bool on;	
	public Transform location;								// Location of explosion. 
	public bool affectStaticObjects;						// Affect objects that are static (non-rigidbody type).
	public Rigidbody[] objects;								// Objects to affect.
	public float power									= 100;	// Power of push.
	public float radius 								= 1;	// Radius of explosion.
	
	public ActionPushObjects()
	{}
	
	/// <summary>
	/// Pushes the objects.
	/// </summary>
	public void Make()
	{
		// Without a location nothing is pushed.
		if(location == null) return;
		
		foreach(Rigidbody objectToAffect in objects)
		{
			// Kinematic bodies are skipped unless affectStaticObjects is set; then they stay
			// non-kinematic afterwards so the force can move them.
			if(objectToAffect.isKinematic)
			{
				if(!affectStaticObjects) continue;
				
				objectToAffect.isKinematic = false;
			}
			
			objectToAffect.AddExplosionForce(power, location.position, radius);
		}
	}
}
