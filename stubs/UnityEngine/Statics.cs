// Stand-in for the Unity engine: application, time, screen, input, GUI record, physics queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Fixed at false in this stub, unlike Unity, where it is true while running inside the
		/// editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static string dataPath { get; internal set; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			World.levelToLoad = name;
		}

		public static void Quit()
		{
			EngineHost.quit = true;
			EngineHost.events.Add("quit");
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// The message is recorded as a host event here instead of going to Unity's console and
			// log.
			EngineHost.events.Add("log " + message);
		}
	}

	/// <summary>Boxes on layers, tested as axis-aligned boxes; a capsule is taken as the box around it.</summary>
	public static class Physics
	{
		internal const float skin = 0.0001f;

		public static Vector3 gravity { get; set; }

		/// <summary>Cast down, as the game casts: the highest box under the capsule within the distance, not one it starts in.</summary>
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 min, max;
			Bounds(point1, point2, new Vector3(radius, radius, radius), out min, out max);
			Vector3 reach = new Vector3(min.x, min.y - distance, min.z);
			bool hit = false;
			foreach (BoxCollider box in Boxes(layerMask))
			{
				if (!box.Overlaps(min, max, skin) && box.Overlaps(reach, max, skin) && (!hit || box.max.y > hitInfo.point.y))
				{
					hitInfo.point = new Vector3((min.x + max.x) * 0.5f, box.max.y, (min.z + max.z) * 0.5f);
					hit = true;
				}
			}
			return hit;
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask)
		{
			Vector3 min, max;
			Bounds(start, end, new Vector3(radius, radius, radius), out min, out max);
			foreach (BoxCollider box in Boxes(layermask))
			{
				if (box.Overlaps(min, max, skin))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The enabled boxes of active objects whose layer is in the mask.</summary>
		internal static List<BoxCollider> Boxes(int layerMask)
		{
			List<BoxCollider> boxes = new List<BoxCollider>();
			foreach (BoxCollider box in World.All<BoxCollider>())
			{
				if (box.enabled && box.gameObject.activeInHierarchy && (layerMask & (1 << box.gameObject.layer)) != 0)
				{
					boxes.Add(box);
				}
			}
			return boxes;
		}

		/// <summary>The box around two points, grown on each side by the given size.</summary>
		internal static void Bounds(Vector3 a, Vector3 b, Vector3 grow, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - grow;
			max = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + grow;
		}

		internal static float Along(Vector3 v, Vector3 axis)
		{
			return v.x * axis.x + v.y * axis.y + v.z * axis.z;
		}

		/// <summary>A collision message to each behaviour of the object; an error is kept as for other messages.</summary>
		internal static void Send(GameObject go, string message, object argument)
		{
			foreach (MonoBehaviour behaviour in go.transform.GetComponents<MonoBehaviour>())
			{
				World.Send(behaviour, message, argument);
			}
		}
	}

	/// <summary>
	/// Only point is carried in this stub, while Unity's RaycastHit also gives normal, distance and
	/// collider.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential,
		ExponentialSquared,
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Material skybox { get; set; }
		public static float flareStrength { get; set; }
		public static float haloStrength { get; set; }
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit,
	}

	/// <summary>What would be drawn is recorded: each DrawTexture call of the frame.</summary>
	public static class GUI
	{
		internal static List<EngineHost.Draw> draws = new List<EngineHost.Draw>();

		public static Color color { get; set; }
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			// scaleMode is neither recorded nor applied in this stub, while Unity fits the image
			// to the rect by it.
			draws.Add(new EngineHost.Draw(position, image, color, depth));
		}
	}

	public class GUIContent
	{
	}

	public class GUIStyle
	{
	}

	public enum RenderTextureFormat
	{
		ARGB32,
		Depth,
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic,
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	/// <summary>The host says which keys are held each frame; down and up are the frame of a change.</summary>
	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> current = new HashSet<KeyCode>();
		static HashSet<KeyCode> previous = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Dictionary<string, float> frameAxes = new Dictionary<string, float>();

		internal static void NextFrame()
		{
			HashSet<KeyCode> swap = previous;
			previous = current;
			current = swap;
			current.Clear();
			current.UnionWith(held);
			frameAxes = new Dictionary<string, float>(axes);
		}

		internal static void Clear()
		{
			held.Clear();
			current.Clear();
			previous.Clear();
			axes.Clear();
			frameAxes.Clear();
		}

		public static bool GetKey(KeyCode key)
		{
			return current.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return current.Contains(key) && !previous.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !current.Contains(key) && previous.Contains(key);
		}

		/// <summary>"Mouse X", "Mouse Y" and "Mouse ScrollWheel", as the host sets them.</summary>
		public static float GetAxis(string axisName)
		{
			float value;
			// A name the host has not set gives 0 in this stub, unlike Unity, which throws for an
			// axis missing from its input settings.
			return frameAxes.TryGetValue(axisName, out value) ? value : 0;
		}
	}

	public enum KeyCode
	{
		/// <summary>
		/// Members here count up from None as 0, unlike Unity's KeyCode, whose values follow
		/// character codes (Backspace is 8), so int casts differ.
		/// </summary>
		None,
		Backspace, Tab, Clear, Return, Pause, Escape, Space, Exclaim, DoubleQuote, Hash, Dollar, Ampersand, Quote,
		LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon, Semicolon, Less, Equals, Greater, Question, At, LeftBracket, RightBracket, Caret, Underscore, BackQuote,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, RightApple, LeftCommand, LeftApple,
		LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
		Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}
}
