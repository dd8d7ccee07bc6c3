/*
 * Moves an object along a list of circuits, each a timed path between two locations. In the
 * InCircuit state every frame places the object from the current circuit. When its timer arrives,
 * or it has none, the object may switch to the next circuit index, enters the circuit's next state
 * and runs its finish actions. Entering InCircuit runs start actions and creates any missing
 * endpoints.
 */
using UnityEngine;

public class DynamicObject : BasicObject {
	
	public DynamicObjectCircuit[] circuits;
	public DynamicObjectState state = DynamicObjectState.Idle;
	public int currentCircuitIndex = 0;
	
	// Use this for initialization
	void Start () {
		StartBase ();
	}

	/// <summary>
	/// This does not skip the current state, so finishing a circuit whose next state is InCircuit
	/// starts a circuit again at once.
	/// </summary>
	void SetState(DynamicObjectState newState){
		switch(newState){
		case DynamicObjectState.Idle:
			break;
		case DynamicObjectState.InCircuit:
			StartCurrentCircuit();
			break;
		}

		state = newState;
	}

	/// <summary>
	/// Ignores a repeat of the current state, so turning the circuit on while it runs does not
	/// restart it.
	/// </summary>
	public void CheckAndSetState(DynamicObjectState newState){
		if(state == newState){
			return;
		}

		SetState (newState);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!UpdateBase ()){
			return;
		}
		
		switch (state) {
		case DynamicObjectState.Idle:
			break;
		case DynamicObjectState.InCircuit:
			UpdateCircuit();
			break;
		}
	}

	bool CircuitIsAvailable(int newCircuitIndex){
		if(circuits == null){
			return false;
		}

		if(newCircuitIndex >= circuits.Length){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Missing endpoints are filled with generated locations at the object's current position, so
	/// that circuit stays in place until locations are assigned. With no circuit manager none can
	/// be generated: the endpoint stays missing and the object stays where it is.
	/// </summary>
	void CheckAndCreateLocations(DynamicObjectCircuit circuit){
		CircuitLocation location;
		if(circuit.startLocation == null){
			location = CircuitManager.CreateLocation(transform.position, transform.rotation, name + "StartLocation", CircuitManager.AutoLocation.Start);
			circuit.startLocation = (location != null) ? location.transform : null;
		}
		if(circuit.endLocation == null){
			location = CircuitManager.CreateLocation(transform.position, transform.rotation, name + "EndLocation", CircuitManager.AutoLocation.End);
			circuit.endLocation = (location != null) ? location.transform : null;
		}
	}

	void StartCurrentCircuit(){
		DynamicObjectCircuit circuit = circuits[currentCircuitIndex];
		circuit.MakeActionsWhenStart ();

		CheckAndCreateLocations (circuit);	

		SetPositionFromCircuit (circuit);
	}

	void UpdateCircuit(){
		if(!CircuitIsAvailable(currentCircuitIndex)){
			return;
		}
		DynamicObjectCircuit circuit = circuits[currentCircuitIndex];
		
		SetPositionFromCircuit (circuit);
		
		// The index switches before SetState, so an InCircuit next state starts the new circuit:
		// nextCircuitIndex 2 starts circuits[2]. With goToNextCircuitWhenFinish false, the same
		// circuit starts again. The finished circuit's actions run after that start.
		if(circuit.timer == null || circuit.timer.HasArrived ()){
			if(circuit.goToNextCircuitWhenFinish){
				SetCurrentCircuit (circuit.nextCircuitIndex);
			}
			
			SetState(circuit.nextStateWhenFinish);

			circuit.MakeActionsWhenFinish ();
		}
	}

	/// <summary>
	/// The position is left alone while either endpoint is missing, as when no circuit manager
	/// could create it.
	/// </summary>
	void SetPositionFromCircuit(DynamicObjectCircuit circuit){
		if(circuit.startLocation != null && circuit.endLocation != null){
			transform.position = V3.Set (circuit.GetNewPosition ());
		}
	}

	public void SetCurrentCircuit(int newCircuitIndex){
		if(!CircuitIsAvailable(newCircuitIndex)){
			return;
		}
		currentCircuitIndex = newCircuitIndex;
	}

	public void TurnOnCircuit(){
		CheckAndSetState (DynamicObjectState.InCircuit);
	}
	
	public void TurnOffCircuit(){
		CheckAndSetState (DynamicObjectState.Idle);
	}

	/// <summary>
	/// Only when both indices are valid, this rewrites the current circuit so that on finishing it
	/// moves to the given index and keeps running.
	/// </summary>
	public void SetToCurrentCircuitNextCircuitIndex(int newCircuitIndex){
		if(CircuitIsAvailable(currentCircuitIndex) && CircuitIsAvailable(newCircuitIndex)){
			DynamicObjectCircuit circuit = circuits[currentCircuitIndex];
			circuit.nextStateWhenFinish = DynamicObjectState.InCircuit;
			circuit.goToNextCircuitWhenFinish = true;
			circuit.nextCircuitIndex = newCircuitIndex;
		}
	}

	/// <summary>
	/// Snaps to the current circuit at time 0 of 1, which follows each axis's move style.
	/// SetCurrentEndLocation does the same at time 1 of 1.
	/// </summary>
	public void SetCurrentStartLocation(){
		if(CircuitIsAvailable(currentCircuitIndex)){
			DynamicObjectCircuit circuit = circuits[currentCircuitIndex];
			CheckAndCreateLocations (circuit);	
			if(circuit.startLocation != null && circuit.endLocation != null){
				transform.position = V3.Set (circuit.GetStartPosition());
			}
		}
	}

	public void SetCurrentEndLocation(){
		if(CircuitIsAvailable(currentCircuitIndex)){
			DynamicObjectCircuit circuit = circuits[currentCircuitIndex];
			CheckAndCreateLocations (circuit);	
			if(circuit.startLocation != null && circuit.endLocation != null){
				transform.position = V3.Set (circuit.GetEndPosition());
			}
		}
	}
	
	public bool IsIdle(){
		return state == DynamicObjectState.Idle;
	}
}
