// Part of the plain game-engine stand-in: the drawing, UI, input-event and settings types the
// scripts use. They keep their state; nothing is drawn. PlayerPrefs keeps the player's progress in
// a plain key=value file that the host names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }
		public Material(Material source) { color = source.color; }

		public void SetColor(string property, Color value)
		{
			// Only "_Color" is kept, in color, and any other property name is dropped here, while
			// Unity stores a color under any name.
			if (property == "_Color") color = value;
		}
	}

	public class MeshRenderer : Component
	{
		Material own;
		public Material material { get { return own ?? (own = new Material()); } set { own = value; } }
	}

	public class TrailRenderer : Component
	{
		public float time = 1f;
		public bool enabled = true;
		/// <summary>
		/// Does nothing here; Unity's Clear removes the trail's points.
		/// </summary>
		public void Clear() { }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// A plain field that Play sets to true and nothing here clears; Unity's isPlaying turns
		/// false once the system stops.
		/// </summary>
		public bool isPlaying;
		float velocityX, velocityY, velocityZ, rotation;

		public void Play() { isPlaying = true; }

		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { system = this }; } }
		public MainModule main { get { return new MainModule { system = this }; } }

		/// <summary>A handle whose settings write through to its particle system, as the engine's do.</summary>
		public struct VelocityOverLifetimeModule
		{
			internal ParticleSystem system;
			public float x { get { return system.velocityX; } set { system.velocityX = value; } }
			public float y { get { return system.velocityY; } set { system.velocityY = value; } }
			public float z { get { return system.velocityZ; } set { system.velocityZ = value; } }
		}

		public struct MainModule
		{
			internal ParticleSystem system;
			public float startRotation { get { return system.rotation; } set { system.rotation = value; } }
		}
	}

	public class Animator : Behaviour
	{
		public string lastTrigger;
		/// <summary>
		/// Only records the last trigger name here, while Unity's Animator also drives its state
		/// machine from it.
		/// </summary>
		public void SetTrigger(string trigger) { lastTrigger = trigger; }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogStartDistance;
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		/// <summary>Set by the host.</summary>
		public static Resolution currentResolution = new Resolution { width = 1080, height = 1920 };
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string path;

		/// <summary>Host only: reads the file (if there is one); Save writes it back.</summary>
		public static void Load(string file)
		{
			path = file;
			values.Clear();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { values[key] = value; }

		/// <summary>
		/// Nothing reaches the file until Save is called here, while Unity also writes prefs when
		/// the application quits.
		/// </summary>
		public static void Save()
		{
			if (path != null) File.WriteAllLines(path, values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		Material own;
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material { get { return own ?? (own = new Material()); } set { own = value; } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic { }

	public class CanvasScaler : Behaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 delta;
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}
}
