// Stand-in for the Unity engine: the scene, the frame loop, destruction and level loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class World
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Component> pendingFill = new List<Component>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string levelToLoad;
		internal static string loadedLevel;

		/// <summary>Every component of the scene, parents before children, in creation order.</summary>
		internal static List<T> All<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject root in roots.ToArray())
			{
				found.AddRange(root.GetComponentsInChildren<T>(true));
			}
			return found;
		}

		static bool IsLive(Behaviour behaviour)
		{
			return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Each frame sends Start, Update, LateUpdate and OnGUI but never FixedUpdate, which Unity
		/// also runs on its fixed time step.
		/// </summary>
		internal static void Step()
		{
			Input.NextFrame();
			GUI.draws.Clear();
			FillPending();
			List<MonoBehaviour> behaviours = All<MonoBehaviour>();
			Awaken(behaviours);
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (!behaviour.started && IsLive(behaviour))
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.started && IsLive(behaviour))
				{
					Send(behaviour, "Update");
				}
			}
			float dt = Time.deltaTime;
			foreach (Component component in All<Component>())
			{
				IClocked clocked = component as IClocked;
				if (clocked != null && component.gameObject.activeInHierarchy)
				{
					clocked.Advance(dt);
				}
			}
			foreach (MovieTexture movie in MovieTexture.playing.ToArray())
			{
				movie.Advance(dt);
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.started && IsLive(behaviour))
				{
					Send(behaviour, "LateUpdate");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.started && IsLive(behaviour))
				{
					GUI.color = Color.white;
					GUI.depth = 0;
					// OnGUI is sent once per frame here, whereas Unity calls it for each GUI
					// event, at least layout and repaint.
					Send(behaviour, "OnGUI");
				}
			}
			foreach (Object obj in destroyQueue.ToArray())
			{
				DestroyNow(obj);
			}
			destroyQueue.Clear();
			if (levelToLoad != null)
			{
				LoadNow();
			}
		}

		/// <summary>Awake, once, for each behaviour of an active object, disabled ones included.</summary>
		internal static void Awaken(IEnumerable<MonoBehaviour> behaviours)
		{
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (!behaviour.awoken && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.awoken = true;
					Send(behaviour, "Awake");
				}
			}
		}

		internal static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
		{
			try
			{
				Messages.Send(behaviour, message, arguments);
			}
			catch (Exception e)
			{
				if (EngineHost.throwErrors)
				{
					throw;
				}
				EngineHost.errors.Add(behaviour.GetType().Name + "." + message + ": " + e);
			}
		}

		internal static void FillPending()
		{
			foreach (Component component in pendingFill.ToArray())
			{
				if (!component.destroyed)
				{
					Serializer.Fill(component);
				}
			}
			pendingFill.Clear();
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Transform t = go.transform;
				if (t.parentTransform != null)
				{
					t.parentTransform.children.Remove(t);
				}
				roots.Remove(go);
				// No OnDestroy is sent to the behaviours removed here or below, though Unity sends
				// it.
				MarkDestroyed(go);
				return;
			}
			Component component = obj as Component;
			if (component is Transform)
			{
				return;
			}
			if (component != null)
			{
				component.owner.components.Remove(component);
			}
			obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component component in go.components)
			{
				component.destroyed = true;
			}
			foreach (Transform child in go.transform.children)
			{
				MarkDestroyed(child.owner);
			}
		}

		/// <summary>Every root not kept by DontDestroyOnLoad goes; the registered scene is built.</summary>
		internal static void LoadNow()
		{
			string name = levelToLoad;
			levelToLoad = null;
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				// An unknown name throws in this stub, while Unity logs an error and loads
				// nothing.
				throw new InvalidOperationException("No scene registered as " + name);
			}
			foreach (GameObject root in roots.ToArray())
			{
				if (!root.keptOnLoad)
				{
					DestroyNow(root);
				}
			}
			loadedLevel = name;
			EngineHost.events.Add("load " + name);
			build();
			FillPending();
			Awaken(All<MonoBehaviour>());
		}

		internal static void Clear()
		{
			foreach (GameObject root in roots.ToArray())
			{
				DestroyNow(root);
			}
			roots.Clear();
			destroyQueue.Clear();
			pendingFill.Clear();
			scenes.Clear();
			levelToLoad = null;
			loadedLevel = null;
		}
	}

	/// <summary>A component whose clock runs each frame (sound, animation, particles, bodies).</summary>
	internal interface IClocked
	{
		void Advance(float dt);
	}
}
