// Stand-in for the Unity engine: the host calls that the example and the tests make in place of the
// editor and the player (scenes, frames, keys, assets, and what was drawn and heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static Dictionary<string, int> layers = new Dictionary<string, int>();
		internal static bool quit;
		internal static bool throwErrors;
		internal static List<string> events = new List<string>();
		internal static List<string> errors = new List<string>();

		/// <summary>One GUI.DrawTexture call of the frame.</summary>
		public struct Draw
		{
			public Rect rect;
			public Texture texture;
			public Color color;
			public int depth;

			internal Draw(Rect rect, Texture texture, Color color, int depth)
			{
				this.rect = rect;
				this.texture = texture;
				this.color = color;
				this.depth = depth;
			}
		}

		static EngineHost()
		{
			Reset();
		}

		/// <summary>Ends every object and scene and puts the engine back as at launch.</summary>
		public static void Reset()
		{
			World.Clear();
			Input.Clear();
			MovieTexture.playing.Clear();
			GUI.draws.Clear();
			events.Clear();
			errors.Clear();
			layers.Clear();
			layers["Default"] = 0;
			layers["Ignore Raycast"] = 2;
			quit = false;
			throwErrors = false;
			Time.deltaTime = 1f / 60f;
			Screen.width = 1280;
			Screen.height = 720;
			Screen.lockCursor = false;
			Screen.showCursor = true;
			Physics.gravity = new Vector3(0, -9.81f, 0);
			GUI.color = Color.white;
			GUI.depth = 0;
			Random.generator = new System.Random(0);
			Application.dataPath = System.IO.Path.GetTempPath();
		}

		// Scenes and frames

		public static void RegisterScene(string name, Action build)
		{
			World.scenes[name] = build;
		}

		/// <summary>Builds the registered scene now, as the player does with the first scene.</summary>
		public static void LoadScene(string name)
		{
			World.levelToLoad = name;
			World.LoadNow();
		}

		public static string LoadedScene { get { return World.loadedLevel; } }

		public static void Step()
		{
			World.Step();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !quit; i++)
			{
				World.Step();
			}
		}

		public static float DeltaTime
		{
			get { return Time.deltaTime; }
			set { Time.deltaTime = value; }
		}

		public static bool Quit { get { return quit; } }

		/// <summary>When on, an exception in a message stops the frame instead of being recorded.</summary>
		public static bool ThrowErrors
		{
			get { return throwErrors; }
			set { throwErrors = value; }
		}

		/// <summary>Exceptions raised by the game's messages, as Unity's console would show them.</summary>
		public static List<string> Errors { get { return errors; } }

		/// <summary>Scenes loaded, sounds, animations and movies started, logs and quitting, in order.</summary>
		public static List<string> Events { get { return events; } }

		public static void SetDataPath(string path)
		{
			Application.dataPath = path;
		}

		public static void SetSeed(int seed)
		{
			Random.generator = new System.Random(seed);
		}

		public static void SetLayer(string name, int index)
		{
			layers[name] = index;
		}

		/// <summary>A layer mask of the named layers, as a scene sets one.</summary>
		public static LayerMask LayerMask(params string[] layerNames)
		{
			int value = 0;
			foreach (string name in layerNames)
			{
				value |= 1 << layers[name];
			}
			return new LayerMask { value = value };
		}

		// Input

		public static void Hold(params KeyCode[] keys)
		{
			Input.held.UnionWith(keys);
		}

		public static void Release(params KeyCode[] keys)
		{
			Input.held.ExceptWith(keys);
		}

		public static void ReleaseAll()
		{
			Input.held.Clear();
		}

		/// <summary>Holds the key for one frame, then lets it go for one frame.</summary>
		public static void Press(KeyCode key)
		{
			Hold(key);
			Step();
			Release(key);
			Step();
		}

		/// <summary>"Mouse X", "Mouse Y" or "Mouse ScrollWheel"; the value holds until changed.</summary>
		public static void SetAxis(string axisName, float value)
		{
			Input.axes[axisName] = value;
		}

		// Objects and assets

		public static GameObject Create(string name)
		{
			return new GameObject(name, false);
		}

		public static GameObject Create(string name, Transform parent)
		{
			GameObject go = new GameObject(name, false);
			if (parent != null)
			{
				go.transform.parent = parent;
				go.transform.localPositionValue = Vector3.zero;
				go.transform.localRotationValue = Quaternion.identity;
				go.transform.localScaleValue = new Vector3(1, 1, 1);
				go.isAsset = parent.gameObject.isAsset;
			}
			return go;
		}

		/// <summary>A prefab: kept out of the scene, it never runs; Instantiate makes live copies.</summary>
		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void SetActive(GameObject go, bool active)
		{
			go.SetActive(active);
		}

		public static AudioClip AudioClip(string name, float length)
		{
			return new AudioClip { objectName = name, lengthValue = length };
		}

		public static AnimationClip AnimationClip(string name, float length)
		{
			return new AnimationClip { objectName = name, lengthValue = length };
		}

		public static void AddClip(Animation animation, AnimationClip clip)
		{
			animation.clips.Add(clip);
			if (animation.clip == null)
			{
				animation.clip = clip;
			}
		}

		public static MovieTexture Movie(string name, float length)
		{
			return new MovieTexture { objectName = name, duration = length };
		}

		public static Texture Texture(string name)
		{
			return new Texture { objectName = name };
		}

		public static Material Material(string name, Color color)
		{
			return new Material { objectName = name, colorValue = color };
		}

		public static void SetMaterials(Renderer renderer, params Material[] materials)
		{
			renderer.sharedMaterials = materials;
		}

		/// <summary>Births a second, lifetime in seconds, and whether it loops or stops after duration.</summary>
		public static void SetParticles(ParticleSystem system, float rate, float lifetime, bool loop, float duration)
		{
			system.rate = rate;
			system.startLifetime = lifetime;
			system.loop = loop;
			system.duration = duration;
		}

		// What a player would see

		/// <summary>The GUI.DrawTexture calls of the last frame.</summary>
		public static List<Draw> Draws { get { return new List<Draw>(GUI.draws); } }

		/// <summary>Texts of the scene's text meshes that are shown: active, and with an enabled renderer if they have one.</summary>
		public static List<TextMesh> Texts()
		{
			List<TextMesh> shown = new List<TextMesh>();
			foreach (TextMesh text in World.All<TextMesh>())
			{
				Renderer renderer = text.GetComponent<Renderer>();
				if (text.gameObject.activeInHierarchy && (renderer == null || renderer.enabled))
				{
					shown.Add(text);
				}
			}
			return shown;
		}

		/// <summary>Every component of a type in the scene, inactive ones included.</summary>
		public static List<T> FindAll<T>() where T : Component
		{
			return World.All<T>();
		}
	}
}
