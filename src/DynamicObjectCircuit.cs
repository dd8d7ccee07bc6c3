/*
 * Holds one circuit: two endpoint transforms, a move style per axis, an optional timer and what
 * happens when it finishes. Positions are computed axis by axis from the endpoints' world
 * positions, the timer's current and end times and each axis's style.
 */
using UnityEngine;

[System.Serializable]
public class DynamicObjectCircuit{
	public ActionsGroup actionsWhenStart;
	public Transform startLocation;
	public Transform endLocation;
	public DynamicObjectGoingToType xMoveType;
	public DynamicObjectGoingToType yMoveType;
	public DynamicObjectGoingToType zMoveType;
	public Timer timer;
	public DynamicObjectState nextStateWhenFinish = DynamicObjectState.Idle;
	public bool goToNextCircuitWhenFinish = true;
	public int nextCircuitIndex = 0;
	public ActionsGroup actionsWhenFinish;
	
	Vector3 GetPosition(float newTimeCurrent, float newTimeEnd){ 
		return V3.SetXYZ (xMoveType.GetNewPosition (newTimeCurrent, startLocation.position.x, endLocation.position.x, newTimeEnd), 
		                    yMoveType.GetNewPosition (newTimeCurrent, startLocation.position.y, endLocation.position.y, newTimeEnd),
		                    zMoveType.GetNewPosition (newTimeCurrent, startLocation.position.z, endLocation.position.z, newTimeEnd)
		                 );
	}
	
	/// <summary>
	/// With no timer the position is taken at time 1 of 1, the finished point, for example the end
	/// location on a linear axis.
	/// </summary>
	public Vector3 GetNewPosition(){ 
		float timeCurrent, timeEnd;
		if(timer == null){
			timeCurrent = 1;
			timeEnd = 1;
		}
		else{
			timeCurrent = timer.timeCurrent;
			timeEnd = timer.timeEnd;
		}
		
		return GetPosition (timeCurrent, timeEnd);
	}
	
	/// <summary>
	/// Time 0 of 1 gives the start on tweened axes.
	/// </summary>
	public Vector3 GetStartPosition(){
		return GetPosition (0, 1);
	}

	public Vector3 GetEndPosition(){
		return GetPosition (1, 1);
	}
	
	public void MakeActionsWhenStart(){
		actionsWhenStart.Make ();
	}

	public void MakeActionsWhenFinish(){
		actionsWhenFinish.Make ();
	}
}
