using UnityEngine;

/// <summary>
/// The camera manager. Its own transform is the view: it follows the player's eyes, moves to a
/// location and back to the player, or is posed by a clip. Of the CameraObjects, one renders at a
/// time: the current one, or a temporary one while an area keeps asking for it.
/// </summary>
public class Cameras : MonoBehaviour
{
	private static Cameras instance;

	/// <summary>
	/// On at start, and whenever no temporary camera is on.
	/// </summary>
	public CameraObject cameraCurrent;

	/// <summary>
	/// Following eases towards the eyes by followLerpSpeed per second instead of sitting on them.
	/// </summary>
	public bool followUsingLerp;
	public float followLerpSpeed = 10f;

	/// <summary>
	/// Plays Animate's clips, which pose this object's transform.
	/// </summary>
	public Animation animator;

	public State state = State.FollowingPlayer;

	private CameraObject cameraTemporary;
	private bool cameraTemporaryRenewed;

	private bool moveToPlayer;
	private Transform moveLocation;
	private bool move;
	private bool rotate;
	private Vector3 moveStartPosition;
	private Vector3 moveStartEulerAngles;
	private float moveTime;
	private float moveDuration;
	private bool moveUseGameSpeed;
	private InterpolationType moveStyleInX;
	private InterpolationType moveStyleInY;
	private InterpolationType moveStyleInZ;
	private InterpolationType rotateStyleInX;
	private InterpolationType rotateStyleInY;
	private InterpolationType rotateStyleInZ;
	private bool moveGoBackToPlayerWhenFinish;
	private Shooter moveWhenFinish;

	private Shooter animationWhenFinish;
	private bool angleLockX;
	private bool angleLockY;
	private bool angleLockZ;
	private Vector3 angleLocked;

	public enum State
	{
		FollowingPlayer,
		Moving,
		Animating,
		Idle
	}

	public static Cameras Get()
	{
		return instance;
	}

	void Start()
	{
		instance = this;

		// Only the current camera renders.
		foreach (CameraObject cameraObject in GetComponentsInChildren<CameraObject>(true))
		{
			if (cameraObject != this.cameraCurrent)
			{
				cameraObject.DeactivateSettings();
			}
		}

		SwitchCamera(null, this.cameraCurrent);
	}

	/// <summary>
	/// Runs after the updates, so the view takes the eyes where the player left them this frame,
	/// and after the clip has posed the transform.
	/// </summary>
	void LateUpdate()
	{
		UpdateTemporaryCamera();

		switch (this.state)
		{
			case State.FollowingPlayer:
				UpdateFollowing();
				break;

			case State.Moving:
				UpdateMoving();
				break;

			case State.Animating:
				UpdateAnimating();
				break;
		}
	}

	/// <summary>
	/// Draws the masks of the camera on over the whole screen, at the masks depth of the settings.
	/// </summary>
	void OnGUI()
	{
		CameraObject cameraOn = GetCameraOn();
		Settings settings = Settings.Get();

		if (cameraOn == null || settings == null)
		{
			return;
		}

		int defaultGuiDepth = GUI.depth;
		GUI.depth = settings.cameras.masksDepth;

		foreach (CameraObject.Mask mask in cameraOn.masks)
		{
			GUI.color = mask.color;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mask.texture);
		}

		GUI.depth = defaultGuiDepth;
	}

	//cameras

	/// <summary>
	/// Turns off the camera on now, temporary or not, and makes camera the current one.
	/// </summary>
	public void TurnOnCamera(CameraObject camera)
	{
		SwitchCamera(GetCameraOn(), camera);

		this.cameraCurrent = camera;
		this.cameraTemporary = null;
	}

	/// <summary>
	/// The camera stays on while this is called every frame; the first frame without a call turns
	/// the current camera back on.
	/// </summary>
	public void TurnOnTemporaryCamera(CameraObject camera)
	{
		if (this.cameraTemporary != camera)
		{
			SwitchCamera(GetCameraOn(), camera);
			this.cameraTemporary = camera;
		}

		this.cameraTemporaryRenewed = true;
	}

	/// <summary>
	/// After a restart: resets the rigs of its CameraObjects and follows the player again.
	/// </summary>
	public void ResetCameras()
	{
		foreach (CameraObject cameraObject in GetComponentsInChildren<CameraObject>(true))
		{
			cameraObject.ResetCameras();
		}

		FollowPlayer();
	}

	/// <summary>
	/// The Unity camera of the camera on now, or null.
	/// </summary>
	public Camera GetCurrentCameraSettings()
	{
		CameraObject cameraOn = GetCameraOn();

		if (cameraOn == null)
		{
			return null;
		}

		return cameraOn.cameraSettings;
	}

	private CameraObject GetCameraOn()
	{
		if (this.cameraTemporary != null)
		{
			return this.cameraTemporary;
		}

		return this.cameraCurrent;
	}

	private void SwitchCamera(CameraObject cameraOff, CameraObject cameraOn)
	{
		if (cameraOff != null && cameraOff != cameraOn)
		{
			cameraOff.DeactivateSettings();
		}

		if (cameraOn != null)
		{
			cameraOn.ActivateSettings();
		}
	}

	private void UpdateTemporaryCamera()
	{
		if (this.cameraTemporary == null)
		{
			return;
		}

		if (this.cameraTemporaryRenewed)
		{
			this.cameraTemporaryRenewed = false;
			return;
		}

		SwitchCamera(this.cameraTemporary, this.cameraCurrent);
		this.cameraTemporary = null;
	}

	//states

	public bool IsFollowingPlayer()
	{
		return this.state == State.FollowingPlayer;
	}

	/// <summary>
	/// True while going to a location, going back to the player or playing a clip.
	/// </summary>
	public bool IsMoving()
	{
		return this.state == State.Moving || this.state == State.Animating;
	}

	/// <summary>
	/// True when it stays where a move or a clip left it.
	/// </summary>
	public bool IsIdle()
	{
		return this.state == State.Idle;
	}

	private void SetState(State newState)
	{
		// A clip still playing would go on posing the transform.
		if (this.state == State.Animating && newState != State.Animating)
		{
			this.animator.Stop();
		}

		this.state = newState;
	}

	//following

	/// <summary>
	/// Follows the player's eyes again from this frame on.
	/// </summary>
	public void FollowPlayer()
	{
		this.moveWhenFinish = null;
		this.animationWhenFinish = null;

		SetState(State.FollowingPlayer);
	}

	private void UpdateFollowing()
	{
		PlayerController player = PlayerController.Get();

		if (player == null)
		{
			return;
		}

		Transform eyes = player.structure.eyes;

		if (this.followUsingLerp)
		{
			// Example: speed 10 and a 0.02 s frame close a fifth of the gap.
			float factor = this.followLerpSpeed * GameController.GetDT();

			if (factor > 1f)
			{
				factor = 1f;
			}

			transform.position = V3.Add(transform.position, (eyes.position - transform.position) * factor);
			transform.rotation = Quaternion.Slerp(transform.rotation, eyes.rotation, factor);
		}
		else
		{
			transform.position = V3.Set(eyes.position);
			transform.rotation = eyes.rotation;
		}
	}

	//moving

	/// <summary>
	/// Moves the view to location's position if move and to its rotation if rotate, each axis with
	/// its own style; whenFinish fires on arrival. With goBackToPlayerWhenFinish it then goes back
	/// to the player in the same time and styles. A null location keeps the view where it is
	/// for the duration.
	/// </summary>
	public void Goto(Transform location, bool move, bool rotate, float duration, bool useGameSpeed, InterpolationType moveStyleInX, InterpolationType moveStyleInY, InterpolationType moveStyleInZ, InterpolationType rotateStyleInX, InterpolationType rotateStyleInY, InterpolationType rotateStyleInZ, bool goBackToPlayerWhenFinish, Shooter whenFinish)
	{
		StartMove(false, location, move, rotate, duration, useGameSpeed, moveStyleInX, moveStyleInY, moveStyleInZ, rotateStyleInX, rotateStyleInY, rotateStyleInZ, goBackToPlayerWhenFinish, whenFinish);
	}

	/// <summary>
	/// Moves the view to the player's eyes, which may move meanwhile, and then follows them;
	/// whenFinish fires on arrival.
	/// </summary>
	public void GoBackToPlayer(float duration, bool useGameSpeed, InterpolationType moveStyleInX, InterpolationType moveStyleInY, InterpolationType moveStyleInZ, InterpolationType rotateStyleInX, InterpolationType rotateStyleInY, InterpolationType rotateStyleInZ, Shooter whenFinish)
	{
		StartMove(true, null, true, true, duration, useGameSpeed, moveStyleInX, moveStyleInY, moveStyleInZ, rotateStyleInX, rotateStyleInY, rotateStyleInZ, false, whenFinish);
	}

	private void StartMove(bool toPlayer, Transform location, bool move, bool rotate, float duration, bool useGameSpeed, InterpolationType moveStyleInX, InterpolationType moveStyleInY, InterpolationType moveStyleInZ, InterpolationType rotateStyleInX, InterpolationType rotateStyleInY, InterpolationType rotateStyleInZ, bool goBackToPlayerWhenFinish, Shooter whenFinish)
	{
		this.moveToPlayer = toPlayer;
		this.moveLocation = location;
		this.move = move;
		this.rotate = rotate;
		this.moveDuration = duration;
		this.moveUseGameSpeed = useGameSpeed;
		this.moveStyleInX = moveStyleInX;
		this.moveStyleInY = moveStyleInY;
		this.moveStyleInZ = moveStyleInZ;
		this.rotateStyleInX = rotateStyleInX;
		this.rotateStyleInY = rotateStyleInY;
		this.rotateStyleInZ = rotateStyleInZ;
		this.moveGoBackToPlayerWhenFinish = goBackToPlayerWhenFinish;
		this.moveWhenFinish = whenFinish;
		this.animationWhenFinish = null;

		this.moveStartPosition = V3.Set(transform.position);
		this.moveStartEulerAngles = V3.Set(transform.eulerAngles);
		this.moveTime = 0f;

		SetState(State.Moving);
	}

	private Transform GetMoveTarget()
	{
		if (!this.moveToPlayer)
		{
			return this.moveLocation;
		}

		PlayerController player = PlayerController.Get();

		if (player == null)
		{
			return null;
		}

		return player.structure.eyes;
	}

	/// <summary>
	/// The target is read every frame. Each end angle is taken as the turn nearest to the start
	/// one, so rotations go the short way round: from 350 to 10 through 360.
	/// </summary>
	private void UpdateMoving()
	{
		this.moveTime += GameController.GetDT(this.moveUseGameSpeed);

		Vector3 endPosition = this.moveStartPosition;
		Vector3 endEulerAngles = this.moveStartEulerAngles;
		Transform target = GetMoveTarget();

		if (target != null)
		{
			if (this.move)
			{
				endPosition = V3.Set(target.position);
			}

			if (this.rotate)
			{
				endEulerAngles = V3.Set(target.eulerAngles);
			}
		}

		if (this.moveTime >= this.moveDuration)
		{
			transform.position = endPosition;
			transform.eulerAngles = endEulerAngles;

			FinishMove();
			return;
		}

		transform.position = V3.SetXYZ(
			Interpolation.GetValue(this.moveStyleInX, this.moveTime, this.moveStartPosition.x, endPosition.x, this.moveDuration),
			Interpolation.GetValue(this.moveStyleInY, this.moveTime, this.moveStartPosition.y, endPosition.y, this.moveDuration),
			Interpolation.GetValue(this.moveStyleInZ, this.moveTime, this.moveStartPosition.z, endPosition.z, this.moveDuration));

		transform.eulerAngles = V3.SetXYZ(
			Interpolation.GetValue(this.rotateStyleInX, this.moveTime, this.moveStartEulerAngles.x, SSUtils.GetClosestAngleFinalRestricted360(this.moveStartEulerAngles.x, endEulerAngles.x), this.moveDuration),
			Interpolation.GetValue(this.rotateStyleInY, this.moveTime, this.moveStartEulerAngles.y, SSUtils.GetClosestAngleFinalRestricted360(this.moveStartEulerAngles.y, endEulerAngles.y), this.moveDuration),
			Interpolation.GetValue(this.rotateStyleInZ, this.moveTime, this.moveStartEulerAngles.z, SSUtils.GetClosestAngleFinalRestricted360(this.moveStartEulerAngles.z, endEulerAngles.z), this.moveDuration));
	}

	private void FinishMove()
	{
		Shooter whenFinish = this.moveWhenFinish;
		this.moveWhenFinish = null;

		if (this.moveToPlayer)
		{
			SetState(State.FollowingPlayer);
		}
		else if (this.moveGoBackToPlayerWhenFinish)
		{
			GoBackToPlayer(this.moveDuration, this.moveUseGameSpeed, this.moveStyleInX, this.moveStyleInY, this.moveStyleInZ, this.rotateStyleInX, this.rotateStyleInY, this.rotateStyleInZ, null);
		}
		else
		{
			SetState(State.Idle);
		}

		// Fired last, so a shooter that starts another camera move keeps it.
		if (whenFinish != null)
		{
			whenFinish.Shoot();
		}
	}

	//animating

	/// <summary>
	/// Plays the clip on the animator, cross-faded over fadeLength if useFade. The locked axes keep
	/// the angles the view had when it started; whenFinish fires when the clip stops, and the view
	/// then stays where the clip left it.
	/// </summary>
	public void Animate(AnimationClip animation, Shooter whenFinish, bool useFade, float fadeLength, bool angleLockX, bool angleLockY, bool angleLockZ)
	{
		this.animator.clip = animation;

		if (useFade)
		{
			this.animator.CrossFade(animation.name, fadeLength);
		}
		else
		{
			this.animator.Play();
		}

		this.animationWhenFinish = whenFinish;
		this.moveWhenFinish = null;
		this.angleLockX = angleLockX;
		this.angleLockY = angleLockY;
		this.angleLockZ = angleLockZ;
		this.angleLocked = V3.Set(transform.eulerAngles);

		SetState(State.Animating);
	}

	private void UpdateAnimating()
	{
		Vector3 eulerAngles = transform.eulerAngles;

		if (this.angleLockX)
		{
			eulerAngles = V3.SetX(eulerAngles, this.angleLocked.x);
		}

		if (this.angleLockY)
		{
			eulerAngles = V3.SetY(eulerAngles, this.angleLocked.y);
		}

		if (this.angleLockZ)
		{
			eulerAngles = V3.SetZ(eulerAngles, this.angleLocked.z);
		}

		transform.eulerAngles = eulerAngles;

		if (this.animator.IsPlaying(this.animator.clip.name))
		{
			return;
		}

		Shooter whenFinish = this.animationWhenFinish;
		this.animationWhenFinish = null;

		SetState(State.Idle);

		if (whenFinish != null)
		{
			whenFinish.Shoot();
		}
	}
}
