/*
 * Plays one random sound from each group on a repeating timer, from a random point inside a volume
 * given by the object's own position, rotation and lossy scale. Timer handling matches Shooter:
 * the interval is drawn from timeToGenerate, and startType chooses whether the first wait starts
 * at zero, at its end, or at a random point. Generate moves and turns the object itself to the
 * chosen point, plays the groups from there, then puts the saved position and rotation back.
 */
using UnityEngine;

public class SoundGenerator : BasicObject
{
	public Sound.Group[] soundGroups;
	
	public Type type;
	
	public Transform soundsParent;
	
	
	public StartType startType;
	
	public RangeFloat timeToGenerate;
	
	public float timeCurrent;
	public float timeEnd;
	
	public bool initialized;
	
	public bool test = false;
	
	
	public enum Type
	{
		Sphere,
		Cylinder,
		Cube
	}
	
	
	public enum StartType
	{
		FromZero,
		Dropping,
		Random
	}
	
	
	void Start ()
	{
		StartBase ();
	}
	
	
	void Update ()
	{
		if (!UpdateBase ())
		{
			return;
		}
		
		if (!initialized)
		{
			Initialize ();
		}
		
		timeCurrent += GameController.GetDTWithGameSpeed ();
		
		
		if (timeCurrent >= timeEnd)
		{
			Generate ();
			
			ResetTimer ();
			SetNewTimer ();
		}
		
		if (test)
		{
			Generate ();
			test = false;
		}
	}
	
	
	void Initialize ()
	{
		SetNewTimer ();
		
		switch (startType)
		{
			case StartType.FromZero:
				ResetTimer ();
				break;
			case StartType.Dropping:
				SetTimerFromEnd ();
				break;
			case StartType.Random:
				SetTimerRandomValue ();
				break;
		}
		
		initialized = true;
	}
	
	
	void ResetTimer ()
	{
		timeCurrent = 0.0f;
	}
	
	
	void SetTimerRandomValue ()
	{
		timeCurrent = Random.Range (0.0f, timeEnd);
	}
	
	
	void SetTimerFromEnd ()
	{
		timeCurrent = timeEnd;
	}
	
	
	void SetNewTimer ()
	{
		timeEnd = timeToGenerate.GetRandomVal ();
	}
	
	
	/// <summary>
	/// Sphere and Cylinder turn the object by random angles from 0 to 360 and translate it in local
	/// space by a random distance up to SSUtils.GetBiggestScale3DHalf of the lossy scale, Cylinder
	/// adding a height within plus or minus half the Y scale. Cube offsets each axis within the
	/// scale: x scale 4 at x = 10 gives x from 8 to 12.
	/// </summary>
	void Generate ()
	{
		Vector3 originalPosition = V3.Set (transform.position);
		Vector3 originalRotation = V3.Set (transform.eulerAngles);
		
		Vector3 lossyScale = transform.lossyScale;
		
		Vector3 scaleDecrease = lossyScale * 0.5f;
		
		switch (type)
		{
			case Type.Sphere:
				transform.eulerAngles = V3.SetXY (transform.eulerAngles, Random.Range (0.0f, 360.0f), Random.Range (0.0f, 360.0f));
				
				transform.Translate (V3.SetZResetXY (Random.Range (0.0f, SSUtils.GetBiggestScale3DHalf (transform.lossyScale))), Space.Self);
				
				break;
			case Type.Cylinder:
				transform.eulerAngles = V3.SetY (transform.eulerAngles, Random.Range (0.0f, 360.0f));
				
				float scaleDecreaseY = transform.lossyScale.y * 0.5f;
				
				transform.Translate (V3.SetYZResetX (Random.Range (-scaleDecreaseY, scaleDecreaseY), Random.Range (0.0f, SSUtils.GetBiggestScale3DHalf (transform.lossyScale))), Space.Self);
				
				break;
			case Type.Cube:
				
				transform.position = V3.SetXYZ (originalPosition.x - scaleDecrease.x + Random.Range (0, lossyScale.x), originalPosition.y - scaleDecrease.y + Random.Range (0, lossyScale.y), originalPosition.z - scaleDecrease.z + Random.Range (0, lossyScale.z));
				
				break;
		}
		
		foreach (Sound.Group soundGroup in soundGroups)
		{
			soundGroup.Play (transform, soundsParent);
		}
		
		transform.position = V3.Set (originalPosition);
		transform.eulerAngles = V3.Set (originalRotation);
	}
}
