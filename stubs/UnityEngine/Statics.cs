// Stand-in for Unity's static services (the Unity engine is absent): Time, Input, Application, Debug, Screen,
// PlayerPrefs, Random, Physics2D, and the attributes and enums the scripts name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1f;
		/// <summary>
		/// Here this is the simulated unscaled time and moves only when a frame is advanced; in
		/// Unity it is wall-clock time and also changes within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
		}

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	// Set by the host: the pointer, its button and the device's orientation.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
		private static bool held, down, up;
		private static HashSet<string> keysDown = new HashSet<string>();

		internal static void Reset()
		{
			mousePosition = Vector3.zero;
			deviceOrientation = DeviceOrientation.Portrait;
			held = down = up = false;
			keysDown.Clear();
		}

		public static void Press(Vector3 position)
		{
			mousePosition = position;
			held = down = true;
		}

		public static void Release()
		{
			held = false;
			up = true;
		}

		public static void PressKey(string key)
		{
			keysDown.Add(key);
		}

		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
		}

		/// <summary>
		/// Only button 0 is simulated, so other buttons always read false here; Unity tracks the
		/// right and middle buttons too.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// Any string is accepted here and simply not found; Unity throws for a name that is not a
		/// key.
		/// </summary>
		public static bool GetKeyDown(string key) { return keysDown.Contains(key); }
	}

	public static class Application
	{
		public static string loadedLevelName = "Main";
		private static string dataPath;

		// Where PlayerPrefs and the save file live: the GAME_DATA setting, else ./data.
		public static string persistentDataPath
		{
			get
			{
				if(dataPath == null)
					persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
				return dataPath;
			}
			set
			{
				dataPath = System.IO.Path.GetFullPath(value);
				Directory.CreateDirectory(dataPath);
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout;
		/// <summary>
		/// These sizes are fixed here; in Unity they follow the real window or device.
		/// </summary>
		public static int width = 640;
		public static int height = 960;
	}

	// Kept in memory; read from and written to PlayerPrefs.txt in Application.persistentDataPath.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			return values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}
		public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach(KeyValuePair<string, string> kv in values)
				sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}

		// Forgets what is in memory and reads the file again, as at the start of a run.
		public static void Reload()
		{
			values.Clear();
			if(!File.Exists(FilePath))
				return;
			foreach(string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if(tab > 0)
					values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < s.Length; i++)
			{
				if(s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		/// <summary>
		/// NextDouble stays below 1, so max is never returned here, and value never reaches 1;
		/// Unity's float Range and value can return their upper bound.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return Raycast(origin, direction, float.PositiveInfinity, -5);
		}

		// Only the point at the origin is tested: the scripts cast with a zero direction.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D hit = new RaycastHit2D();
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach(BoxCollider2D box in go.GetComponents<BoxCollider2D>())
				{
					if(!box.enabled || !box.Contains(origin))
						continue;
					hit.collider = box;
					hit.point = origin;
					return hit;
				}
			}
			return hit;
		}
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
}
