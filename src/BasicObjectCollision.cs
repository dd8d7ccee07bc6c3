using UnityEngine;

public class BasicObjectCollision : BasicObject {
	
	[System.Serializable]
	public class Layer{
		public Collider[] colliders;
		
		public int quantity = 1;
		public float offsetX;
		public float offsetY;
		public float offsetZ;
		
		/// <summary>
		/// Each copy is shifted by one more offset step, so copy i sits at (i+1) times the offset;
		/// with quantity 3 and offsetY 2 the copies sit 2, 4 and 6 units up. The position argument
		/// is not used.
		/// </summary>
		public void Create(Vector3 position){
			if(quantity <= 0){
				return;
			}
			
			Vector3 offsetFull = V3.Reset ();
			for(int i = 0; i < quantity; i++){
				offsetFull = V3.AddXYZ (offsetFull, offsetX, offsetY, offsetZ);
				foreach(Collider r in colliders){
					GameObject copyCollider = Instantiate (r.gameObject, r.transform.position + offsetFull, r.transform.rotation) as GameObject;
					copyCollider.name = r.gameObject.name + "Layer" + (i + 1);
					// Copies share the source's parent, so each Layer call also copies colliders
					// made by earlier Layers if those are listed.
					copyCollider.transform.parent = r.transform.parent;
					
					copyCollider.transform.localScale = r.transform.localScale;
				}
			}
		}
	}

	public Layer[] layers;

	public bool initialized;

	void Start () {
		StartBase ();
					
		// The flag prevents the copies from being made again when an instance that already has it
		// set runs Start. It is set before the copies are made, so that a copy of this object
		// itself, which a layer makes when it lists a collider of this object, has it set too.
		if(!initialized){
			initialized = true;
			foreach(Layer sp in layers){
				sp.Create (transform.position);
			}
		}
	}
	
	void Update () {
		
		if(!UpdateBase ()){
			return;
		}
	}

	public Collider[] Get(){
		// Includes colliders on inactive children.
		return GetComponentsInChildren<Collider>(true);
	}

	public void TurnOn(){
		Collider[] cs = Get ();
		foreach(Collider c in cs){
			c.enabled = true;
		}
	}

	public void TurnOff(){
		Collider[] cs = Get ();
		foreach(Collider c in cs){
			c.enabled = false;
		}
	}
}
