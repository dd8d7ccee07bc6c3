using UnityEngine;

/// <summary>
/// Controls actions of shaking the view.
/// </summary>

[System.Serializable]
public class ActionShakeView
{
	public bool shake;										// Shakes the view.
	public Transform location;								// Shake view only if location is near of character.
	public int stepsQuantity = 12;							// Quantity of steps/ movements of shake.
	public float stepsMaxDuration = 0.1f;					// Maximum duration of a shake step/movement.
	public float openingSizeMax = 1.25f;					// Opening/closing max size.
		
	public ActionShakeView()
	{}
	
	public void Make()
	{
		PlayerController player = PlayerController.Get();
		if(player != null)
		{
			if(location != null)
			{
				float distance = SSUtils.GetDistance3D(player.transform.position, location.position);
				// The shake reaches only as far as a range derived from half the largest scale
				// axis of location; at or beyond it nothing shakes.
				float distanceMax = SSUtils.GetRangeQuad(SSUtils.GetBiggestScale3DHalf(location.lossyScale));
				if(distance >= distanceMax)
				{
					return;
				}
				
				float factorOfView = SSUtils.LinearTween(distance, 1f, 0f, distanceMax);
				
				// factorOfView scales step count, step duration and opening size together, and the
				// count is truncated; a factor of 0.5 gives 6 steps, 0.05 and 0.625.
				player.ShakeView((int)((float)stepsQuantity * factorOfView), stepsMaxDuration * factorOfView, openingSizeMax * factorOfView);
			}
			else
			{
				player.ShakeView(stepsQuantity, stepsMaxDuration, openingSizeMax);
			}
		}
	}
}
