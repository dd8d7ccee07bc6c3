// Stand-in for the Unity engine: the built-in components and assets; what would be drawn or heard
// is kept as state, and sounds, animations, movies, particles and bodies run on the frame clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each clocked component moves its own time, particles or body on in Advance(dt), and starting
	/// a sound, animation or movie adds a line to EngineHost.events; collisions use axis-aligned
	/// boxes and a floor at y = 0.
	/// </summary>
	public class Texture : Object
	{
	}

	public class Font : Object
	{
	}

	public class Material : Object
	{
		internal Color colorValue = Color.white;

		public Color color
		{
			get { return this.colorValue; }
			set { this.colorValue = value; }
		}

		/// <summary>
		/// Only "_Color" is kept, and any other property name is ignored, unlike Unity, where
		/// SetColor stores the value under the named property.
		/// </summary>
		public void SetColor(string propertyName, Color color)
		{
			if (propertyName == "_Color")
			{
				this.colorValue = color;
			}
		}
	}

	public class Renderer : Component
	{
		internal bool isEnabled = true;
		internal Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		public bool enabled
		{
			get { return this.isEnabled; }
			set { this.isEnabled = value; }
		}

		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public bool useLightProbes { get; set; }
		public Transform lightProbeAnchor { get; set; }

		/// <summary>Like Unity, the first access gives this renderer its own copies of the materials.</summary>
		public Material[] materials
		{
			get
			{
				if (!this.instanced)
				{
					this.instanced = true;
					for (int i = 0; i < this.sharedMaterials.Length; i++)
					{
						if (this.sharedMaterials[i] != null)
						{
							this.sharedMaterials[i] = (Material)Object.Instantiate(this.sharedMaterials[i]);
						}
					}
				}
				return this.sharedMaterials;
			}
			set
			{
				this.sharedMaterials = value;
				this.instanced = true;
			}
		}

		public Material material
		{
			get
			{
				Material[] all = this.materials;
				return all.Length > 0 ? all[0] : null;
			}
			set
			{
				this.sharedMaterials = new Material[] { value };
				this.instanced = true;
			}
		}
	}

	public class MeshFilter : Component
	{
	}

	public class TextMesh : Component
	{
		internal string textValue = "";

		public string text
		{
			get { return this.textValue; }
			set { this.textValue = value; }
		}

		public Font font { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public bool richText { get; set; }
		public float characterSize { get; set; }
		public float lineSpacing { get; set; }
		public float offsetZ { get; set; }
		public float tabSize { get; set; }
		public int fontSize { get; set; }
	}

	public class Light : Behaviour
	{
		internal float intensityValue = 1;

		public float intensity
		{
			get { return this.intensityValue; }
			set { this.intensityValue = value; }
		}
	}

	public class Camera : Behaviour
	{
		internal float fieldOfViewValue = 60;
		internal float nearClipPlaneValue = 0.3f;

		public float fieldOfView
		{
			get { return this.fieldOfViewValue; }
			set { this.fieldOfViewValue = value; }
		}

		public float nearClipPlane
		{
			get { return this.nearClipPlaneValue; }
			set { this.nearClipPlaneValue = value; }
		}
	}

	public class AudioClip : Object
	{
		internal float lengthValue;

		public float length { get { return this.lengthValue; } }
	}

	/// <summary>Plays until its clip's length unless it loops; each start is recorded.</summary>
	public class AudioSource : Behaviour, IClocked
	{
		internal AudioClip clipValue;
		internal bool loopValue;
		internal float volumeValue = 1;
		internal float pitchValue = 1;
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float timeValue;

		public AudioClip clip
		{
			get { return this.clipValue; }
			set { this.clipValue = value; }
		}

		public bool loop
		{
			get { return this.loopValue; }
			set { this.loopValue = value; }
		}

		public float volume
		{
			get { return this.volumeValue; }
			set { this.volumeValue = Mathf.Clamp(value, 0, 1); }
		}

		public float pitch
		{
			get { return this.pitchValue; }
			set { this.pitchValue = value; }
		}

		public float time
		{
			get { return this.timeValue; }
			set { this.timeValue = value; }
		}

		public bool isPlaying { get { return this.playing && !this.paused; } }

		public void Play()
		{
			if (this.clipValue == null)
			{
				return;
			}
			if (!this.paused)
			{
				this.timeValue = 0;
			}
			this.playing = true;
			this.paused = false;
			EngineHost.events.Add("play " + this.clipValue.name);
		}

		public void Pause()
		{
			this.paused = this.playing;
		}

		public void Stop()
		{
			this.playing = false;
			this.paused = false;
			this.timeValue = 0;
		}

		void IClocked.Advance(float dt)
		{
			if (!this.isPlaying || !this.enabled)
			{
				return;
			}
			this.timeValue += dt * Math.Abs(this.pitchValue);
			if (this.timeValue >= this.clipValue.length)
			{
				if (this.loopValue && this.clipValue.length > 0)
				{
					this.timeValue %= this.clipValue.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this()
		{
			this.time = time;
			this.value = value;
		}

		public float time { get; set; }
		public float value { get; set; }
	}

	/// <summary>Keys made by Keyframe(time, value) have flat tangents: the curve eases from key to key and holds beyond its ends.</summary>
	public class AnimationCurve
	{
		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys { get; set; }

		public float Evaluate(float time)
		{
			Keyframe[] k = this.keys;
			for (int i = 1; i < k.Length; i++)
			{
				if (time < k[i].time)
				{
					float t = Mathf.Clamp((time - k[i - 1].time) / (k[i].time - k[i - 1].time), 0, 1);
					return k[i - 1].value + (k[i].value - k[i - 1].value) * t * t * (3 - 2 * t);
				}
			}
			return k.Length > 0 ? k[k.Length - 1].value : 0;
		}
	}

	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class AnimationClip : Object
	{
		internal float lengthValue;
		internal List<Curve> curves = new List<Curve>();
		internal List<AnimationEvent> events = new List<AnimationEvent>();

		internal class Curve
		{
			internal string path;
			internal Type type;
			internal string property;
			internal AnimationCurve curve;
		}

		public float length { get { return this.lengthValue; } }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			this.curves.Add(new Curve { path = relativePath, type = type, property = propertyName, curve = curve });
		}

		public void AddEvent(AnimationEvent evt)
		{
			this.events.Add(evt);
		}
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		internal bool playing;

		public float time { get; set; }
	}

	/// <summary>
	/// Plays one clip at a time by name; its state's time runs and stops at the clip's length. Each
	/// frame the playing clip's curves are written at its time, and the events its time went past
	/// send their message to this object.
	/// </summary>
	public class Animation : Behaviour, IClocked
	{
		internal AnimationClip clipValue;
		internal List<AnimationClip> clips = new List<AnimationClip>();
		[NonSerialized] Dictionary<string, AnimationState> states;

		public AnimationClip clip
		{
			get { return this.clipValue; }
			set { this.clipValue = value; }
		}

		/// <summary>One state a clip, made on first use, so a clip set later plays too.</summary>
		Dictionary<string, AnimationState> States()
		{
			if (this.states == null)
			{
				this.states = new Dictionary<string, AnimationState>();
			}
			foreach (AnimationClip c in this.clips)
			{
				if (c != null && !this.states.ContainsKey(c.name))
				{
					this.states[c.name] = new AnimationState { clip = c };
				}
			}
			if (this.clipValue != null && !this.states.ContainsKey(this.clipValue.name))
			{
				this.states[this.clipValue.name] = new AnimationState { clip = this.clipValue };
			}
			return this.states;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				return States().TryGetValue(name, out state) ? state : null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States().Values)
				{
					if (state.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.playing;
		}

		public bool Play()
		{
			return this.clipValue != null && Play(this.clipValue.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return false;
			}
			Stop();
			state.playing = true;
			EngineHost.events.Add("animate " + animation);
			return true;
		}

		/// <summary>
		/// In this stub the fade is instant and fadeLength is ignored, unlike Unity, which blends
		/// the clip weights over fadeLength.
		/// </summary>
		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f);
		}

		/// <summary>A clip already playing goes on where it is; the others stop.</summary>
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return;
			}
			if (!state.playing)
			{
				Play(animation);
				return;
			}
			foreach (AnimationState other in States().Values)
			{
				if (other != state)
				{
					other.playing = false;
					other.time = 0;
				}
			}
		}

		public void Stop()
		{
			foreach (AnimationState state in States().Values)
			{
				state.playing = false;
				state.time = 0;
			}
		}

		void IClocked.Advance(float dt)
		{
			if (!this.enabled)
			{
				return;
			}
			foreach (AnimationState state in new List<AnimationState>(States().Values))
			{
				if (state.playing)
				{
					float before = state.time;
					state.time += dt;
					// A clip always clamps to its length and stops here, unlike Unity, where the
					// state's wrap mode can loop or ping-pong it.
					if (state.time >= state.clip.length)
					{
						state.time = state.clip.length;
						state.playing = false;
					}
					Sample(state.clip, state.time);
					float after = state.time;
					bool ended = !state.playing;
					foreach (AnimationEvent e in state.clip.events)
					{
						if (e.time >= before && (e.time < after || ended))
						{
							foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
							{
								World.Send(behaviour, e.functionName);
							}
						}
					}
				}
			}
		}

		/// <summary>A transform's localPosition.x/y/z or localRotation.x/y/z/w, or a behaviour's float, int or bool field (on above 0.5).</summary>
		void Sample(AnimationClip clip, float time)
		{
			List<Transform> posed = new List<Transform>();
			foreach (AnimationClip.Curve c in clip.curves)
			{
				Transform target = this.transform;
				foreach (string part in c.path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					target = target == null ? null : target.children.Find(child => child.name == part);
				}
				if (target == null)
				{
					continue;
				}
				float value = c.curve.Evaluate(time);
				if (c.type == typeof(Transform))
				{
					Vector3 p = target.localPositionValue;
					Quaternion q = target.localRotationValue;
					switch (c.property)
					{
						case "localPosition.x": p.x = value; break;
						case "localPosition.y": p.y = value; break;
						case "localPosition.z": p.z = value; break;
						case "localRotation.x": q.x = value; break;
						case "localRotation.y": q.y = value; break;
						case "localRotation.z": q.z = value; break;
						case "localRotation.w": q.w = value; break;
					}
					target.localPositionValue = p;
					target.localRotationValue = q;
					posed.Add(target);
					continue;
				}
				Component component = target.owner.components.Find(k => c.type.IsInstanceOfType(k) && !k.destroyed);
				System.Reflection.FieldInfo field = component == null ? null : component.GetType().GetField(c.property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (field != null)
				{
					field.SetValue(component, field.FieldType == typeof(bool) ? value > 0.5f : field.FieldType == typeof(int) ? (object)Mathf.RoundToInt(value) : value);
				}
			}
			foreach (Transform t in posed)
			{
				Quaternion q = t.localRotationValue;
				double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
				t.localRotationValue = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
			}
		}
	}

	public class MovieTexture : Texture
	{
		internal static List<MovieTexture> playing = new List<MovieTexture>();
		internal float duration;
		[NonSerialized] float time;
		[NonSerialized] bool isPaused;

		public bool isPlaying { get { return playing.Contains(this) && !this.isPaused; } }

		public void Play()
		{
			if (!playing.Contains(this))
			{
				this.time = 0;
				playing.Add(this);
			}
			this.isPaused = false;
			EngineHost.events.Add("movie " + this.name);
		}

		public void Pause()
		{
			this.isPaused = true;
		}

		public void Stop()
		{
			playing.Remove(this);
			this.isPaused = false;
			this.time = 0;
		}

		internal void Advance(float dt)
		{
			if (this.isPaused)
			{
				return;
			}
			this.time += dt;
			if (this.time >= this.duration)
			{
				Stop();
			}
		}
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
	}

	public class Collider : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return this.isEnabled; }
			set { this.isEnabled = value; }
		}

		/// <summary>
		/// Only this object is searched, unlike Unity, which also finds a Rigidbody on a parent.
		/// </summary>
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	/// <summary>A solid box, axis-aligned: the unit cube around its object's position, sized by its scale.</summary>
	public class BoxCollider : Collider
	{
		internal Vector3 min { get { return this.transform.position - Half(); } }
		internal Vector3 max { get { return this.transform.position + Half(); } }

		/// <summary>
		/// The box's centre and size are not modelled and rotation is ignored, unlike Unity's
		/// oriented BoxCollider with its own center and size.
		/// </summary>
		Vector3 Half()
		{
			Vector3 scale = this.transform.lossyScale;
			return new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)) * 0.5f;
		}

		/// <summary>Overlapping the given box by more than the margin on each axis (a negative margin counts touching).</summary>
		internal bool Overlaps(Vector3 min, Vector3 max, float margin)
		{
			Vector3 a = this.min;
			Vector3 b = this.max;
			return min.x < b.x - margin && a.x < max.x - margin && min.y < b.y - margin && a.y < max.y - margin && min.z < b.z - margin && a.z < max.z - margin;
		}
	}

	/// <summary>
	/// Moves its transform axis by axis, as the box around its capsule: it stops at the boxes in its way
	/// (not those it starts in) and its bottom on the floor at y = 0, then tells its object of each box met.
	/// </summary>
	public class CharacterController : Collider
	{
		internal Vector3 centerValue;
		internal float heightValue = 2;
		internal float radiusValue = 0.5f;
		internal bool detectCollisionsValue = true;
		[NonSerialized] CollisionFlags flags;

		public Vector3 center
		{
			get { return this.centerValue; }
			set { this.centerValue = value; }
		}

		public float height
		{
			get { return this.heightValue; }
			set { this.heightValue = value; }
		}

		public float radius
		{
			get { return this.radiusValue; }
			set { this.radiusValue = value; }
		}

		public bool detectCollisions
		{
			get { return this.detectCollisionsValue; }
			set { this.detectCollisionsValue = value; }
		}

		public CollisionFlags collisionFlags { get { return this.flags; } }

		public bool isGrounded { get { return (this.flags & CollisionFlags.Below) != 0; } }

		public CollisionFlags Move(Vector3 motion)
		{
			float scale = this.transform.lossyScale.y;
			Vector3 half = new Vector3(this.radiusValue, this.heightValue * 0.5f, this.radiusValue) * scale;
			Vector3 offset = this.centerValue * scale;
			Vector3 centre = this.transform.position + offset;
			List<BoxCollider> boxes = Physics.Boxes(~0);
			List<BoxCollider> met = new List<BoxCollider>();
			this.flags = CollisionFlags.None;
			foreach (Vector3 axis in new Vector3[] { Vector3.rightAxis, Vector3.up, Vector3.forwardAxis })
			{
				float step = Physics.Along(motion, axis);
				if (step == 0)
				{
					continue;
				}
				Vector3 from = centre;
				centre = centre + axis * step;
				foreach (BoxCollider box in boxes)
				{
					if (InTheWay(box, from, centre, half))
					{
						float face = step > 0 ? Physics.Along(box.min - half, axis) : Physics.Along(box.max + half, axis);
						centre = centre + axis * (face - Physics.Along(centre, axis));
					}
				}
				// What the move ends against, the nearest of the boxes in its way.
				Vector3 reach = centre + axis * (step > 0 ? 0.001f : -0.001f);
				foreach (BoxCollider box in boxes)
				{
					if (InTheWay(box, from, reach, half))
					{
						this.flags |= axis.y == 0 ? CollisionFlags.Sides : (step > 0 ? CollisionFlags.Above : CollisionFlags.Below);
						met.Add(box);
					}
				}
			}
			Vector3 position = centre - offset;
			float bottom = centre.y - half.y;
			// Unity has no built-in floor; here a downward or still move whose bottom ends at or
			// below y = 0 is lifted onto it and counts as grounded.
			if (bottom < 0.0001f && motion.y <= 0)
			{
				position.y -= bottom;
				this.flags |= CollisionFlags.Below;
			}
			this.transform.position = position;
			foreach (BoxCollider box in met)
			{
				Physics.Send(this.gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = box });
			}
			return this.flags;
		}

		static bool InTheWay(BoxCollider box, Vector3 from, Vector3 to, Vector3 half)
		{
			Vector3 min, max;
			Physics.Bounds(from, to, half, out min, out max);
			return !box.Overlaps(from - half, from + half, Physics.skin) && box.Overlaps(min, max, Physics.skin);
		}
	}

	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return this.collider.gameObject; } }
		public Transform transform { get { return this.collider.transform; } }
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	/// <summary>
	/// A non-kinematic body moves by its velocity and gravity and stops on the floor; when its box comes
	/// to touch another, both objects are told.
	/// </summary>
	public class Rigidbody : Component, IClocked
	{
		internal Vector3 velocityValue;
		internal Vector3 angularVelocityValue;
		internal bool isKinematicValue;
		internal bool useGravityValue = true;
		internal float dragValue;
		internal float angularDragValue = 0.05f;
		internal float massValue = 1;
		[NonSerialized] Vector3 force;
		[NonSerialized] List<BoxCollider> touching = new List<BoxCollider>();

		public Vector3 velocity { get { return this.velocityValue; } set { this.velocityValue = value; } }
		public Vector3 angularVelocity { get { return this.angularVelocityValue; } set { this.angularVelocityValue = value; } }
		public bool isKinematic { get { return this.isKinematicValue; } set { this.isKinematicValue = value; } }
		public bool useGravity { get { return this.useGravityValue; } set { this.useGravityValue = value; } }
		public float drag { get { return this.dragValue; } set { this.dragValue = value; } }
		public float angularDrag { get { return this.angularDragValue; } set { this.angularDragValue = value; } }
		public float mass { get { return this.massValue; } set { this.massValue = value; } }

		public void AddForce(Vector3 force)
		{
			this.force = this.force + force;
		}

		/// <summary>Pushes away from the centre, weaker with distance, nothing beyond the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = this.transform.position - explosionPosition;
			float distance = away.magnitude;
			if (distance > explosionRadius)
			{
				return;
			}
			float strength = explosionRadius > 0 ? explosionForce * (1 - distance / explosionRadius) : explosionForce;
			AddForce(away.normalized * strength);
		}

		/// <summary>
		/// angularVelocity and angularDrag are stored but never turn the body, unlike Unity, where
		/// they rotate it each physics step.
		/// </summary>
		void IClocked.Advance(float dt)
		{
			if (this.isKinematicValue)
			{
				this.force = Vector3.zero;
				this.touching.Clear();
				return;
			}
			Vector3 v = this.velocityValue + this.force * (dt / this.massValue);
			this.force = Vector3.zero;
			if (this.useGravityValue)
			{
				v = v + Physics.gravity * dt;
			}
			v = v * (1f / (1f + this.dragValue * dt));
			Vector3 position = this.transform.position + v * dt;
			// Unity has no floor plane; here the body is held at y = 0 and loses only its downward
			// speed.
			if (position.y < 0)
			{
				position.y = 0;
				if (v.y < 0)
				{
					v.y = 0;
				}
			}
			this.velocityValue = v;
			this.transform.position = position;
			Touch();
		}

		/// <summary>
		/// Only OnCollisionEnter is sent, and only to boxes newly touched this step; Unity also
		/// sends OnCollisionStay and OnCollisionExit.
		/// </summary>
		void Touch()
		{
			BoxCollider own = GetComponent<BoxCollider>();
			if (own == null || !own.enabled)
			{
				return;
			}
			List<BoxCollider> touching = new List<BoxCollider>();
			foreach (BoxCollider box in Physics.Boxes(~0))
			{
				if (box != own && box.Overlaps(own.min, own.max, -Physics.skin))
				{
					touching.Add(box);
					if (!this.touching.Contains(box))
					{
						Physics.Send(this.gameObject, "OnCollisionEnter", new Collision { gameObject = box.gameObject });
						Physics.Send(box.gameObject, "OnCollisionEnter", new Collision { gameObject = this.gameObject });
					}
				}
			}
			this.touching = touching;
		}
	}

	public enum ParticleRenderMode
	{
		Billboard,
		Stretch,
	}

	public class ParticleRenderer : Renderer
	{
		public ParticleRenderMode particleRenderMode { get; set; }
		public float cameraVelocityScale { get; set; }
		public float lengthScale { get; set; }
		public float maxParticleSize { get; set; }
		public float uvAnimationCycles { get; set; }
		public float velocityScale { get; set; }
		public int uvAnimationXTile { get; set; }
		public int uvAnimationYTile { get; set; }
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation { get; set; }
		public Vector3 force { get; set; }
		public Vector3 localRotationAxis { get; set; }
		public Vector3 rndForce { get; set; }
		public Vector3 worldRotationAxis { get; set; }
		public bool autodestruct { get; set; }
		public bool doesAnimateColor { get; set; }
		public float damping { get; set; }
		public float sizeGrow { get; set; }
	}

	/// <summary>The older emitter: while it emits, particles are born at its rate and live their energy.</summary>
	public class ParticleEmitter : Component, IClocked
	{
		internal bool emitValue = true;
		internal float minEmissionValue = 50;
		internal float maxEmissionValue = 50;
		internal float minEnergyValue = 3;
		internal float maxEnergyValue = 3;
		[NonSerialized] List<float> energies = new List<float>();
		[NonSerialized] float toEmit;

		public bool emit { get { return this.emitValue; } set { this.emitValue = value; } }
		public float minEmission { get { return this.minEmissionValue; } set { this.minEmissionValue = value; } }
		public float maxEmission { get { return this.maxEmissionValue; } set { this.maxEmissionValue = value; } }
		public float minEnergy { get { return this.minEnergyValue; } set { this.minEnergyValue = value; } }
		public float maxEnergy { get { return this.maxEnergyValue; } set { this.maxEnergyValue = value; } }
		public float minSize { get; set; }
		public float maxSize { get; set; }
		public float emitterVelocityScale { get; set; }
		public Vector3 worldVelocity { get; set; }
		public Vector3 localVelocity { get; set; }
		public Vector3 rndVelocity { get; set; }
		public bool useWorldSpace { get; set; }
		public bool rndRotation { get; set; }
		public float angularVelocity { get; set; }
		public float rndAngularVelocity { get; set; }

		public int particleCount { get { return this.energies.Count; } }

		void IClocked.Advance(float dt)
		{
			for (int i = this.energies.Count - 1; i >= 0; i--)
			{
				this.energies[i] -= dt;
				if (this.energies[i] <= 0)
				{
					this.energies.RemoveAt(i);
				}
			}
			if (this.emitValue)
			{
				// Emitted particles carry only a remaining energy, with no position or velocity,
				// unlike Unity's emitter.
				this.toEmit += Random.Range(this.minEmissionValue, this.maxEmissionValue) * dt;
				for (; this.toEmit >= 1; this.toEmit -= 1)
				{
					this.energies.Add(Random.Range(this.minEnergyValue, this.maxEnergyValue));
				}
			}
		}
	}

	/// <summary>
	/// The newer particle system: while it plays and emission is on, particles are born at its rate
	/// and fall by its gravity; one that does not loop stops playing after its duration.
	/// </summary>
	public class ParticleSystem : Component, IClocked
	{
		internal bool enableEmissionValue = true;
		internal float gravityModifierValue;
		internal float rate = 10;
		internal float startLifetime = 5;
		internal bool loop = true;
		internal float duration = 5;
		/// <summary>
		/// Starts as playing, as with Unity's default play on awake.
		/// </summary>
		[NonSerialized] bool playing = true;
		[NonSerialized] float time;
		[NonSerialized] List<Particle> particles = new List<Particle>();
		[NonSerialized] float toEmit;

		public struct Particle
		{
			public Vector3 position { get; set; }
			public float lifetime { get; set; }
			internal Vector3 velocity;
		}

		public bool enableEmission { get { return this.enableEmissionValue; } set { this.enableEmissionValue = value; } }
		public float gravityModifier { get { return this.gravityModifierValue; } set { this.gravityModifierValue = value; } }
		public int particleCount { get { return this.particles.Count; } }

		public void Play()
		{
			this.playing = true;
			this.time = 0;
		}

		/// <summary>Still playing, so more particles will be born, or some still live.</summary>
		public bool IsAlive()
		{
			return this.playing || this.particles.Count > 0;
		}

		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			this.particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
			{
				this.particles.Add(particles[i]);
			}
		}

		void IClocked.Advance(float dt)
		{
			for (int i = this.particles.Count - 1; i >= 0; i--)
			{
				Particle p = this.particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0)
				{
					this.particles.RemoveAt(i);
					continue;
				}
				p.velocity = p.velocity + Physics.gravity * (this.gravityModifierValue * dt);
				p.position = p.position + p.velocity * dt;
				this.particles[i] = p;
			}
			if (!this.playing)
			{
				return;
			}
			this.time += dt;
			if (this.enableEmissionValue)
			{
				this.toEmit += this.rate * dt;
				for (; this.toEmit >= 1; this.toEmit -= 1)
				{
					// A new particle starts at the zero position with zero velocity, unlike Unity,
					// which gives it the system's start speed, shape and position.
					this.particles.Add(new Particle { lifetime = this.startLifetime });
				}
			}
			if (!this.loop && this.time >= this.duration)
			{
				this.playing = false;
			}
		}
	}
}
