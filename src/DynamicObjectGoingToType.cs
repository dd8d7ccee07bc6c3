/*
 * Computes one axis coordinate of a circuit movement from elapsed time, the start and end
 * coordinates and a move style.
 */
using UnityEngine;

[System.Serializable]
public class DynamicObjectGoingToType {
	public DynamicObjectGoingToStyle moveStyle;

	public float GetNewPosition(float timeCurrent, float startLocation, float endLocation, float timeEnd){
		
		// Time is clamped to the range 0 to timeEnd before the style applies, so 7 with timeEnd 5
		// becomes 5 and the tweens get at most timeEnd.
		if(timeCurrent < 0){
			timeCurrent = 0;
		}
		else if(timeCurrent > timeEnd){
			timeCurrent = timeEnd;
		}
		
		if(moveStyle == DynamicObjectGoingToStyle.StartToEndLinear){
			return SSUtils.LinearTween (timeCurrent, startLocation, endLocation, timeEnd);
		}
		else if(moveStyle == DynamicObjectGoingToStyle.StartToEndWithAcceleration){
			return SSUtils.AccelerationTween (timeCurrent, startLocation, endLocation, timeEnd);
		}
		else if(moveStyle == DynamicObjectGoingToStyle.StartToEndWithDeceleration){
			return SSUtils.DeccelerationTween (timeCurrent, startLocation, endLocation, timeEnd);
		}
		else if(moveStyle == DynamicObjectGoingToStyle.AllStart){
			return startLocation;
		}
		else{//Todo o resto (AllEnd e padrão)
			return endLocation;
		}
		
	}
}
