// Stand-in for the engine's static services (namespace UnityEngine): Time, Input (fed by the host),
// Screen, Random, Physics, RenderSettings, Application, SystemInfo, Debug, PlayerPrefs (a file in
// the data folder), Gizmos, GUI / GUILayout buttons pressed by the host, and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = Engine.FrameTime;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		static bool mouseDown;

		// Each of these holds for the next frame only.
		public static void HostKeyDown(KeyCode key) { keysDown.Add(key); }
		public static void HostTouch(Touch t) { touchList.Add(t); }
		public static void HostMouseDown(Vector3 screenPos) { mouseDown = true; mousePosition = screenPos; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// Only button 0 can report a press here; Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }

		internal static void EndFrame()
		{
			keysDown.Clear();
			touchList.Clear();
			mouseDown = false;
		}

		internal static void Clear()
		{
			EndFrame();
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes in this stub; Unity reports the real screen.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
		public static float dpi { get { return 160f; } }
	}

	public static class Random
	{
		static System.Random rng = Make();

		static System.Random Make()
		{
			int seed;
			return int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out seed) ? new System.Random(seed) : new System.Random();
		}

		internal static void Reseed() { rng = Make(); }

		/// <summary>
		/// NextDouble stays below 1, so value never reaches 1 and the float Range never returns max
		/// here, while Unity's value and float Range include the upper end.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Physics
	{
		// What a raycast under the pointer hits; null = nothing.
		public static Collider HostPointerCollider;

		/// <summary>
		/// The ray direction, distance and scene geometry are ignored: any hit is the host-set
		/// collider, checked only for enabled, active and layer, with its transform position as the
		/// hit point, unlike Unity, which casts against the scene's colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Collider c = HostPointerCollider;
			if (!c || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) return false;
			hitInfo.collider = c;
			hitInfo.point = c.transform.position;
			hitInfo.distance = Vector3.Distance(ray.origin, hitInfo.point);
			return true;
		}
	}

	public static class RenderSettings
	{
		public static Color fogColor { get; set; }
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get {
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "endless-runner");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Only prints the address here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class SystemInfo
	{
		// A random hex id, made once and kept in the data folder.
		public static string deviceUniqueIdentifier
		{
			get {
				string file = Path.Combine(Application.persistentDataPath, "device_id.txt");
				if (File.Exists(file)) {
					string id = File.ReadAllText(file).Trim();
					if (id.Length > 0) return id;
				}
				string made = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, made);
				return made;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
	}

	// One key a line in PlayerPrefs.txt: type (s, i, f), key and value, tab-separated and escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Data
		{
			get {
				if (data == null) Load();
				return data;
			}
		}

		internal static void Unload() { data = null; }

		static void Load()
		{
			data = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath)) {
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				if (p[0] == "i") data[key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[0] == "f") data[key] = float.Parse(v, CultureInfo.InvariantCulture);
				else data[key] = v;
			}
		}

		public static void Save()
		{
			if (data == null) return;
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in data) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, sb.ToString());
			File.Move(tmp, FilePath, true);
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					c = n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { Data.Remove(key); }
		public static void DeleteAll() { Data.Clear(); }

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Data.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Data.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetFloat(string key, float value) { Data[key] = value; }
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public static class GUI
	{
		internal static readonly List<string> pressed = new List<string>();

		// The next GUI.Button / GUILayout.Button with that text returns true once.
		public static void HostPress(string text) { pressed.Add(text); }

		public static bool Button(Rect position, string text) { return pressed.Remove(text); }
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.pressed.Remove(text); }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public string menuItem;
		public ContextMenu(string itemName) { menuItem = itemName; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
