// Stand-in for the Unity engine: what the inspector's serializer gives every component, and the
// deep copy that Instantiate makes of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Serializer picks the fields a component keeps, fills null ones as the inspector would and
	/// copies them; Cloner first rebuilds the hierarchy, mapping each original object to its copy,
	/// then copies fields so that references inside the hierarchy point at the copies, then fills
	/// and awakens the result.
	/// </summary>
	internal static class Serializer
	{
		internal const int MaxDepth = 7;

		static readonly Dictionary<Type, FieldInfo[]> fieldsCache = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineType(Type type)
		{
			return type.Assembly == typeof(Object).Assembly;
		}

		/// <summary>
		/// The fields Unity keeps: public or [SerializeField] ones of the game's types, every field not
		/// marked [NonSerialized] of the engine's own types.
		/// </summary>
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (fieldsCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (IsEngineType(t) || field.IsPublic || field.IsDefined(typeof(SerializeField), false))
					{
						if (IsEngineType(t) || IsSerializable(field.FieldType))
						{
							list.Add(field);
						}
					}
				}
			}
			fields = list.ToArray();
			fieldsCache[type] = fields;
			return fields;
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			}
			if (IsList(type))
			{
				return IsSerializableElement(type.GetGenericArguments()[0]);
			}
			return IsSerializableElement(type);
		}

		static bool IsSerializableElement(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false))
				|| IsSerializableClass(type);
		}

		static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static bool IsSerializableClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.IsGenericType && type != typeof(string)
				&& !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		internal static object New(Type type)
		{
			return Activator.CreateInstance(type, true);
		}

		/// <summary>
		/// A null field of a [Serializable] class type gets a new instance, a null array an empty one,
		/// a null string "", down to Unity's depth.
		/// </summary>
		internal static void Fill(Component component)
		{
			if (!IsEngineType(component.GetType()))
			{
				Fill(component, 1);
			}
		}

		static void Fill(object target, int depth)
		{
			foreach (FieldInfo field in Fields(target.GetType()))
			{
				Type type = field.FieldType;
				object value = field.GetValue(target);
				if (type == typeof(string))
				{
					if (value == null)
					{
						field.SetValue(target, "");
					}
				}
				else if (type.IsArray)
				{
					Type element = type.GetElementType();
					if (value == null)
					{
						field.SetValue(target, Array.CreateInstance(element, 0));
					}
					else
					{
						FillItems((IList)value, element, depth);
					}
				}
				else if (IsList(type))
				{
					if (value == null)
					{
						value = New(type);
						field.SetValue(target, value);
					}
					FillItems((IList)value, type.GetGenericArguments()[0], depth);
				}
				else if (IsSerializableClass(type) && depth < MaxDepth)
				{
					if (value == null)
					{
						value = New(type);
						field.SetValue(target, value);
					}
					Fill(value, depth + 1);
				}
			}
		}

		static void FillItems(IList items, Type element, int depth)
		{
			if (element == typeof(string))
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] == null)
					{
						items[i] = "";
					}
				}
			}
			else if (IsSerializableClass(element) && depth < MaxDepth)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] == null)
					{
						items[i] = New(element);
					}
					Fill(items[i], depth + 1);
				}
			}
		}

		/// <summary>
		/// Copies the kept fields: values as they are, [Serializable] instances and arrays deep, and
		/// references to objects inside the copied hierarchy pointed at their copies.
		/// </summary>
		internal static void Copy(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo field in Fields(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, depth));
			}
		}

		static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object)
			{
				object copy;
				return map.TryGetValue(value, out copy) ? copy : value;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					array.SetValue(CopyValue(source.GetValue(i), type.GetElementType(), map, depth), i);
				}
				return array;
			}
			if (IsList(type))
			{
				IList list = (IList)New(type);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, type.GetGenericArguments()[0], map, depth));
				}
				return list;
			}
			// The copy takes the instance's own type, so a derived object in a base-typed field
			// stays derived, whereas Unity's serializer, without SerializeReference, rebuilds it
			// as the declared type.
			Type actual = value.GetType();
			if (IsSerializableClass(actual) && !IsEngineType(actual))
			{
				if (depth >= MaxDepth)
				{
					return null;
				}
				object copy = New(actual);
				Copy(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}

	/// <summary>Instantiate: copies a GameObject hierarchy with all its components.</summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				// The copy here is shallow and keeps the original name, whereas Unity appends
				// "(Clone)" to the name of any object it instantiates.
				Object asset = (Object)((object)original).GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				return asset;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneObject(source, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				if (!(pair.Key is Transform))
				{
					Serializer.Copy(pair.Key, pair.Value, map, 1);
				}
			}
			clone.name = source.name + "(Clone)";
			clone.transform.localPositionValue = position ?? source.transform.position;
			clone.transform.localRotationValue = rotation ?? source.transform.rotation;
			clone.transform.localScaleValue = source.transform.lossyScale;
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Serializer.Fill(pair.Value);
				World.pendingFill.Add(pair.Value);
			}
			World.Awaken(clone.GetComponentsInChildren<MonoBehaviour>(false));
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name, false);
			go.active = source.active;
			go.layerIndex = source.layerIndex;
			map[source] = go;
			Transform t = go.transform;
			t.localPositionValue = source.transform.localPositionValue;
			t.localRotationValue = source.transform.localRotationValue;
			t.localScaleValue = source.transform.localScaleValue;
			map[source.transform] = t;
			pairs.Add(new KeyValuePair<Component, Component>(source.transform, t));
			if (parent != null)
			{
				World.roots.Remove(go);
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			foreach (Component component in source.components)
			{
				if (component is Transform || component.destroyed)
				{
					continue;
				}
				Component copy = (Component)Serializer.New(component.GetType());
				copy.owner = go;
				go.components.Add(copy);
				map[component] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(component, copy));
			}
			foreach (Transform child in source.transform.children)
			{
				if (!child.owner.destroyed)
				{
					CloneObject(child.owner, t, map, pairs);
				}
			}
			return go;
		}
	}
}
