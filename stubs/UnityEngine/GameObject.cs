// Stand-in for the Unity engine: game objects, components and behaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Game objects keep a component list that starts with their own Transform and join the world's
	/// roots unless they are prefabs; components reach their siblings through their owner, and
	/// Messages finds message methods by name and parameter count through reflection and caches
	/// what it finds.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform transformComponent;
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool keptOnLoad;
		internal bool active = true;
		internal int layerIndex;

		internal GameObject(string name, bool isAsset)
		{
			this.objectName = name;
			this.isAsset = isAsset;
			this.transformComponent = new Transform();
			this.transformComponent.owner = this;
			this.components.Add(this.transformComponent);
			if (!isAsset)
			{
				World.roots.Add(this);
			}
		}

		public Transform transform { get { return this.transformComponent; } }

		public int layer
		{
			get { return this.layerIndex; }
			set { this.layerIndex = value; }
		}

		public bool activeSelf { get { return this.active; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = this.transformComponent.parentTransform;
				return this.active && (parent == null || parent.owner.activeInHierarchy);
			}
		}

		/// <summary>
		/// This only sets the flag, whereas Unity also calls OnEnable or OnDisable on the object's
		/// behaviours when they become active or inactive.
		/// </summary>
		public void SetActive(bool value)
		{
			this.active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.owner = this;
			this.components.Add(component);
			Serializer.Fill(component);
			World.pendingFill.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in this.components)
			{
				if (component is T && !component.destroyed)
				{
					return (T)component;
				}
			}
			return null;
		}

		internal void GetComponents<T>(List<T> found)
		{
			foreach (Component component in this.components)
			{
				if (component is T && !component.destroyed)
				{
					found.Add((T)(object)component);
				}
			}
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			if (includeInactive || this.activeInHierarchy)
			{
				Collect(this, includeInactive, found);
			}
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (go.destroyed || (!includeInactive && !go.active))
			{
				return;
			}
			go.GetComponents(found);
			foreach (Transform child in go.transformComponent.children.ToArray())
			{
				Collect(child.owner, includeInactive, found);
			}
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return this.owner; } }

		public Transform transform { get { return this.owner.transformComponent; } }

		public override string name
		{
			get { return this.owner.name; }
			set { this.owner.name = value; }
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component
		{
			return this.owner.GetComponent<T>();
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			this.owner.GetComponents(found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return this.owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return this.owner.GetComponentsInChildren<T>(includeInactive);
		}

		/// <summary>Calls the method on every behaviour of this object and its active children.</summary>
		public void BroadcastMessage(string methodName, object parameter)
		{
			foreach (MonoBehaviour behaviour in this.owner.GetComponentsInChildren<MonoBehaviour>(false))
			{
				MethodInfo method = Messages.Find(behaviour.GetType(), methodName, 1);
				if (method != null)
				{
					method.Invoke(behaviour, new object[] { parameter });
				}
			}
		}
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		/// <summary>
		/// Setting this only changes the flag; Unity also calls OnEnable or OnDisable on the
		/// behaviour.
		/// </summary>
		public bool enabled
		{
			get { return this.isEnabled; }
			set { this.isEnabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;
	}

	/// <summary>Finds the message methods (Start, Update, ...) that a behaviour declares, whatever their access.</summary>
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == name && method.GetParameters().Length == parameters)
					{
						found = method;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			cache[key] = found;
			return found;
		}

		internal static void Send(MonoBehaviour behaviour, string name, params object[] arguments)
		{
			MethodInfo method = Find(behaviour.GetType(), name, arguments.Length);
			if (method != null)
			{
				try
				{
					method.Invoke(behaviour, arguments);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}
}
