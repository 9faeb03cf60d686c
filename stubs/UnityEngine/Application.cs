// Stand-in for the Unity engine: Application (data folder, platform, level loading), Resources,
// PlayerPrefs, Time, Debug, Input, Screen and the other static services the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Spanish = 34
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum Space
	{
		Self
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public enum DeviceOrientation
	{
		Unknown,
		LandscapeLeft,
		LandscapeRight
	}

	public enum ScreenOrientation
	{
		LandscapeLeft,
		LandscapeRight
	}

	public enum TextureFormat
	{
		RGB24 = 3
	}

	public enum iPhoneGeneration
	{
		Unknown = 0,
		iPodTouch4Gen = 9,
		iPhone4 = 8
	}

	public static class Application
	{
		static readonly string[] levels = { "initialization", "story", "store", "syncWithServerSaving", "ChallengeGame" };
		static string _dataPath;
		static string _pendingLevel;

		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		/// <summary>Called with the level's name when it loads, after the old scene is cleared (the scenes themselves are not here).</summary>
		public static Action<string> sceneBuilder;

		/// <summary>The data folder: env UNITY_PERSISTENT_DATA_PATH, or a folder under the user's data; settable.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (_dataPath == null)
				{
					_dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(_dataPath))
						_dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cafe-game");
				}
				Directory.CreateDirectory(_dataPath);
				return _dataPath;
			}
			set
			{
				_dataPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }

		/// <summary>The player starts in the first level of the build list.</summary>
		public static string loadedLevelName { get; private set; } = levels[0];

		internal static void ResetState()
		{
			platform = RuntimePlatform.LinuxPlayer;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.English;
			sceneBuilder = null;
			_pendingLevel = null;
			loadedLevelName = levels[0];
		}

		/// <summary>Loads the level at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			_pendingLevel = name;
		}

		internal static void LoadPendingLevel()
		{
			if (_pendingLevel == null) return;
			string name = _pendingLevel;
			_pendingLevel = null;
			int index = Array.FindIndex(levels, l => string.Equals(l, name, StringComparison.OrdinalIgnoreCase));
			Debug.Log("Loading level " + name);
			Scene.UnloadScene();
			// A name missing from the level list still loads here, passing -1 to OnLevelWasLoaded.
			// Unity instead refuses to load a level that is not in the build settings.
			loadedLevelName = index >= 0 ? levels[index] : name;
			if (sceneBuilder != null) sceneBuilder(loadedLevelName);
			foreach (MonoBehaviour b in Scene.LiveBehaviours().Concat(UnstartedBehaviours()))
				Messages.Invoke(b, "OnLevelWasLoaded", index, false);
		}

		static IEnumerable<MonoBehaviour> UnstartedBehaviours()
		{
			foreach (GameObject go in Scene.objects.ToArray())
			{
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b._ls_started && b._ls_awoken && Scene.IsLive(b)) yield return b;
				}
			}
		}

		public static void OpenURL(string url)
		{
			// The URL is only logged. Unity opens it in the system browser.
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>No renderer here: writes a blank image under the data folder.</summary>
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
		}

		internal const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC";
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The Resources folder next to the program.</summary>
		internal static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		/// <summary>Makes Load(path) answer the asset; a GameObject becomes a prefab (not in the scene).</summary>
		public static void Register(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null)
			{
				go._asset = true;
				Scene.RefreshActivation(go);
			}
			registered[path] = asset;
		}

		internal static void Clear()
		{
			registered.Clear();
			loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (registered.TryGetValue(path, out o) && !o._destroyed)
			{
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
				// A prefab asked for by one of its components' types answers that component.
				if (o is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance)) return ((GameObject)o).GetComponent(systemTypeInstance);
			}
			if (loaded.TryGetValue(path + "|" + systemTypeInstance.Name, out o)) return o;
			o = LoadFile(path, systemTypeInstance);
			// A missing texture, material or audio clip gives a new blank object here. Unity's
			// Resources.Load gives null for any asset it cannot find.
			if (o == null)
			{
				if (systemTypeInstance == typeof(Texture) || systemTypeInstance == typeof(Texture2D)) o = new Texture2D(1, 1, TextureFormat.RGB24, false);
				else if (systemTypeInstance == typeof(Material)) o = new Material();
				else if (systemTypeInstance == typeof(AudioClip)) o = new AudioClip();
				else return null;
			}
			o.name = Path.GetFileName(path);
			loaded[path + "|" + systemTypeInstance.Name] = o;
			return o;
		}

		static Object LoadFile(string path, Type type)
		{
			if (!Directory.Exists(root)) return null;
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			string stem = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), stem, StringComparison.OrdinalIgnoreCase)) continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				// Only .xml and .txt files load, and only as TextAsset. Unity also reads other
				// text extensions such as .bytes and .json, and it imports images, audio and
				// prefabs.
				if ((ext == ".xml" || ext == ".txt") && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset(File.ReadAllText(file));
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			loaded.Clear();
			return new AsyncOperation();
		}
	}

	/// <summary>Preferences kept in a file under the data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reload()
		{
			_values = null;
		}

		static Dictionary<string, string> values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, string>();
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
						{
							int i = line.IndexOf('\t');
							if (i > 0) _values[line.Substring(0, i)] = line.Substring(i + 1);
						}
					}
				}
				return _values;
			}
		}

		static void Write()
		{
			File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int n;
			return values.TryGetValue(key, out v) && int.TryParse(v, out n) ? n : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value.ToString();
			// Each SetInt rewrites the whole file at once. Unity keeps changes in memory until
			// PlayerPrefs.Save or quit.
			Write();
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("Error: " + message);
		}
	}

	public static class Input
	{
		/// <summary>Touches of this frame; none unless a test sets them.</summary>
		public static Touch[] touches = new Touch[0];
		/// <summary>Keys released in this frame; none unless a test adds them (emptied after the frame).</summary>
		public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static string inputString = "";
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Unknown;

		public static int touchCount { get { return touches.Length; } }

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed unless code assigns it. Unity reports the real display size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class QualitySettings
	{
		/// <summary>
		/// This does nothing here. Unity switches to the given quality level.
		/// </summary>
		public static void SetQualityLevel(int index)
		{
		}
	}

	public static class SystemInfo
	{
		/// <summary>A stable id for this machine.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha = System.Security.Cryptography.SHA1.Create())
				{
					byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName));
					return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; }

		public static bool Button(Rect position, string text)
		{
			// This is always false here. Unity's GUI.Button returns true in the frame it is
			// clicked.
			return false;
		}

		public static void Label(Rect position, string text)
		{
		}
	}

	public static class GL
	{
		public static void InvalidateState()
		{
		}
	}

	/// <summary>No on-screen keyboard here: it holds the text it is given.</summary>
	public class TouchScreenKeyboard
	{
		public bool active;
		public string text;

		public static TouchScreenKeyboard Open(string text)
		{
			// The keyboard stays active with its text until code changes it. Unity's keyboard
			// turns inactive once the user closes it.
			return new TouchScreenKeyboard { text = text, active = true };
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (!go.inScene || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go._components)
				{
					Collider col = c as Collider;
					if (col != null && !col._destroyed && col.enabled) yield return col;
				}
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			bool hit = false;
			foreach (Collider c in Colliders(layerMask))
			{
				float t;
				// The hit test uses the collider's axis-aligned bounds, not its shape as in Unity.
				// Because tmin starts at 0, a ray whose origin is inside a box hits it at distance
				// 0, whereas Unity's Raycast ignores colliders that contain the origin.
				if (Slab(ray, c.bounds, out t) && t <= best)
				{
					best = t;
					hit = true;
					hitInfo._collider = c;
					hitInfo._point = ray.origin + ray.direction * t;
				}
			}
			return hit;
		}

		static bool Slab(Ray ray, Bounds b, out float t)
		{
			float tmin = 0, tmax = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z };
			float[] hi = { b.max.x, b.max.y, b.max.z };
			t = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = tmin;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, DefaultRaycastLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				// The overlap test also uses axis-aligned bounds, not the collider's real shape as
				// in Unity.
				float dx = Math.Max(b.min.x - position.x, Math.Max(0, position.x - b.max.x));
				float dy = Math.Max(b.min.y - position.y, Math.Max(0, position.y - b.max.y));
				float dz = Math.Max(b.min.z - position.z, Math.Max(0, position.z - b.max.z));
				if (dx * dx + dy * dy + dz * dz <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}

		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>OnTriggerEnter(other) to both objects when two colliders, one with a Rigidbody, start to overlap.</summary>
		internal static void SendTriggers()
		{
			List<Collider> all = Colliders(~0).ToList();
			List<Collider> listeners = all.Where(c => c.gameObject._components.Any(x => x is MonoBehaviour && Messages.Has(x, "OnTriggerEnter"))).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			// Unlike Unity, neither collider needs isTrigger set. OnTriggerStay and OnTriggerExit
			// are never sent.
			foreach (Collider a in listeners)
			{
				foreach (Collider b in all)
				{
					if (a == b || a.gameObject == b.gameObject) continue;
					if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					now.Add((a, b));
					if (!touching.Contains((a, b))) Messages.Send(a.gameObject, "OnTriggerEnter", b);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}
	}
}
