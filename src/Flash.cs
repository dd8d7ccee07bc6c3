/*
 * Plays a timed full-screen flash. Drop copies a FlashAttributes set onto the shared Flash and
 * resets its timer. Update then advances the timer by the game's delta time, and OnGUI draws the
 * image tinted by a color interpolated channel by channel from start to end. On the frame the
 * timer reaches the duration, the stored actions run and the shooters fire once. After that both
 * methods return early until the next Drop, and neither works while the game is not playing.
 */
using UnityEngine;

[System.Serializable]
public class FlashAttributes
{
	public Texture image;
	public InterpolationType interpolationType;
	public ActionsGroup actions;
	public Shooter.Group shooters;
	public float duration = 1;
	public Color colorStart = new Color (1, 1, 1, 1);
	public Color colorEnd = new Color (1, 1, 1, 0);
}

public class Flash : MonoBehaviour
{
	public static Flash instance;
	
	public Texture defaultImage;
	private Texture currentImage;
	public int guiDepth = 128;
	private float fadeCurrentDuration;
	private float fadeCurrentTime;
	private InterpolationType interpolationType;
	private Color currentColorStart;
	private Color currentColorEnd;
	private ActionsGroup actions;
	private Shooter.Group shooters;
	
	public static Flash Get ()
	{
		return instance;
	}
	
	void Start ()
	{
		instance = this;
	}
	
	void Update ()
	{
		if (!GameController.IsPlaying ())
			return;
		
		// Both timer fields start at zero, so nothing runs before the first Drop.
		if (fadeCurrentTime >= fadeCurrentDuration)
			return;
		
		fadeCurrentTime += GameController.GetDT ();
		// The test comes after the step, so the actions and shooters fire once, on the frame the
		// time crosses the duration.
		if (fadeCurrentTime >= fadeCurrentDuration)
		{
			actions.Make ();
			shooters.Shoot ();
		}
	}
	
	void OnGUI ()
	{
		if (!GameController.IsPlaying ())
			return;
		
		if (fadeCurrentTime >= fadeCurrentDuration)
			return;
		
		int defaultGuiDepth = GUI.depth;
		
		GUI.depth = guiDepth;
		GUI.color = new Color (
			Interpolation.GetValue (
				interpolationType,
				fadeCurrentTime,
				currentColorStart.r,
				currentColorEnd.r,
				fadeCurrentDuration
			),
			Interpolation.GetValue (
				interpolationType,
				fadeCurrentTime,
				currentColorStart.g,
				currentColorEnd.g,
				fadeCurrentDuration
			),
			Interpolation.GetValue (
				interpolationType,
				fadeCurrentTime,
				currentColorStart.b,
				currentColorEnd.b,
				fadeCurrentDuration
			),
			Interpolation.GetValue (
				interpolationType,
				fadeCurrentTime,
				currentColorStart.a,
				currentColorEnd.a,
				fadeCurrentDuration
			)
		);
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), currentImage);
		
		GUI.depth = defaultGuiDepth;
	}
	
	public void Drop (FlashAttributes attributes)
	{
		// A zero or negative duration is ignored and leaves any running flash untouched.
		if (attributes.duration <= 0)
			return;
		
		if (attributes.image == null)
			currentImage = defaultImage;
		else
			currentImage = attributes.image;
		
		fadeCurrentDuration = attributes.duration;
		interpolationType = attributes.interpolationType;
		currentColorStart = attributes.colorStart;
		currentColorEnd = attributes.colorEnd;
		actions = attributes.actions;
		shooters = attributes.shooters;
		// Zeroing the time last restarts the flash, so a Drop during a flash replaces the one in
		// progress.
		fadeCurrentTime = 0;
	}
}
