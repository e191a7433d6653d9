// Stand-in for the Unity engine: the player loop (frames, messages, coroutines, destruction,
// scene loading), time, input, screen, application, player prefs, resources and the debug log.
// `Engine` is the stand-in's own handle for the program that drives it (the start and the tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	internal interface ITick { void Tick(); }

	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyLater = new List<Object>();
		internal static int frame, buildingAsset;
		internal static bool loading, inEndOfFrame;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<Object>> resourceLoaders = new Dictionary<string, Func<Object>>();
		internal static readonly string[] layers = new string[32];
		static string pendingScene;

		public static string SceneName { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		// Names of the clips that started playing, in order; the driver reads and clears it.
		public static readonly List<string> SoundsStarted = new List<string>();

		public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(g => !g.destroyed).ToList(); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string path, Func<Object> load) { resourceLoaders[path] = load; }
		public static void SetLayerName(int layer, string name) { layers[layer] = name; }

		// Builds a prefab: an asset that is not in any scene, never wakes or updates, and is cloned
		// by Instantiate.
		public static GameObject Asset(Func<GameObject> build) {
			buildingAsset++;
			try { return build(); } finally { buildingAsset--; }
		}

		public static void LoadScene(string name) {
			pendingScene = null;
			if (!scenes.TryGetValue(name, out Action build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) g.destroyNow();
			destroyLater.Clear();
			SceneName = name;
			loading = true;
			try { build(); } finally { loading = false; }
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) wake(g);
		}

		internal static void requestScene(string name) { pendingScene = name; }

		public static void Step(float deltaTime) {
			frame++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += deltaTime;
			Input.beginFrame();
			foreach (MonoBehaviour b in behaviours())
				if (b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; send(b, "Start"); }
			foreach (MonoBehaviour b in behaviours())
				if (b.started && b.isActiveAndEnabled) send(b, "Update");
			runCoroutines(false);
			foreach (ITick t in objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<ITick>().ToList())
				if (((Component)t)) t.Tick();
			inEndOfFrame = true;
			runCoroutines(true);
			inEndOfFrame = false;
			foreach (Object o in destroyLater.ToList()) {
				if (o is GameObject g) g.destroyNow();
				else if (o is Component c) {
					(c as MonoBehaviour)?.StopAllCoroutines();
					c.gameObject.components.Remove(c);
					c.destroyed = true;
				} else o.destroyed = true;
			}
			destroyLater.Clear();
			if (pendingScene != null) LoadScene(pendingScene);
		}

		public static void SendApplicationPause(bool paused) {
			foreach (MonoBehaviour b in behaviours()) if (b.gameObject.activeInHierarchy) send(b, "OnApplicationPause", paused);
		}

		// Clears every object, scene state, time, input and cache, and reads the player prefs again.
		public static void Reset() {
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) g.destroyNow();
			objects.Clear();
			coroutines.Clear();
			destroyLater.Clear();
			Resources.cache.Clear();
			Log.Clear();
			Errors.Clear();
			SoundsStarted.Clear();
			frame = 0;
			pendingScene = SceneName = null;
			QuitRequested = false;
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.timeScale = 1;
			Input.reset();
			PlayerPrefs.reload();
		}

		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void SetMouse(bool held, Vector2 position) {
			Input.held = held;
			Input.mousePosition = position;
		}
		public static void SetGyro(Quaternion attitude) { Input.gyro.attitude = attitude; }

		static List<MonoBehaviour> behaviours() {
			return objects.Where(g => !g.destroyed).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
		}

		static void runCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToList()) {
				if (co.done || co.endOfFrame != endOfFrame || co.readyFrame > frame) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (!endOfFrame && Time.time < co.readyTime) continue;
				co.step();
				if (co.done) co.owner.coroutines.Remove(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void wake(GameObject root) {
			if (loading || buildingAsset > 0 || root.asset || root.destroyed) return;
			foreach (MonoBehaviour b in root.tree().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				if (!b.awoken && b && b.gameObject.activeInHierarchy) { b.awoken = true; send(b, "Awake"); }
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo findMethod(Type type, string name) {
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}

		// Calls a message method, public or not, with no argument or the one given; an exception
		// is logged and the frame goes on, as in the engine.
		internal static void send(Component c, string method, object arg = null) {
			MethodInfo m = findMethod(c.GetType(), method);
			if (m == null) return;
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale = 1;
	}

	/// <summary>
	/// This stub has only four keys, and their values differ from Unity's, where Escape is 27.
	/// </summary>
	public enum KeyCode { None, Escape, Space, Return }

	public sealed class Gyroscope {
		public bool enabled;
		// The device attitude, in the device's right-handed axes: identity is a phone lying flat, screen up.
		public Quaternion attitude { get; internal set; } = Quaternion.identity;
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static bool held;
		static bool wasHeld, mouseDown, mouseUp;

		public static Vector3 mousePosition { get; internal set; }
		public static Gyroscope gyro { get; private set; } = new Gyroscope();

		internal static void beginFrame() {
			down = new HashSet<KeyCode>(pressed);
			pressed.Clear();
			mouseDown = held && !wasHeld;
			mouseUp = !held && wasHeld;
			wasHeld = held;
		}

		internal static void reset() {
			pressed.Clear();
			down.Clear();
			held = wasHeld = mouseDown = mouseUp = false;
			gyro = new Gyroscope();
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Only button 0 ever reads as pressed in this stub, while Unity also reports buttons 1 and
		/// 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
	}

	public static class Screen {
		public static float dpi = 160;
		/// <summary>
		/// These are fixed, writable values here, whereas Unity's read-only properties report the
		/// device's screen.
		/// </summary>
		public static int width = 1920, height = 1080;
	}

	public static class Application {
		public static int targetFrameRate = -1;
		public static void LoadLevel(string name) { Engine.requestScene(name); }
		/// <summary>
		/// Here Quit only raises QuitRequested for the driver and the frame goes on, while Unity
		/// closes the player.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Debug {
		public static void Log(object message) { Engine.Log.Add(message + ""); }
		public static void LogError(object message) {
			Engine.Log.Add("Error: " + message);
			Engine.Errors.Add(message + "");
		}
		public static void LogException(Exception e) { LogError(e.ToString()); }
	}

	// Kept in a file: PLAYERPREFS_PATH names it, else a file under the user's local data folder.
	public static class PlayerPrefs {
		static Dictionary<string, string> values;

		static string path {
			get {
				return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "playerprefs.txt");
			}
		}

		static Dictionary<string, string> prefs {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return values;
			}
		}

		internal static void reload() { values = null; }

		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) {
			return prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		}
		public static void SetInt(string key, int value) { prefs[key] = value.ToString(); }
		public static void Save() {
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, prefs.Select(p => p.Key + "\t" + p.Value));
		}
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	// Loads from the driver's registered prefabs, then from the files under Resources/ beside the
	// binaries: .txt as TextAsset, sound files as AudioClip. Null when absent.
	public static class Resources {
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>
		/// This casts whatever one object the path yields, so a path that holds a TextAsset gives
		/// null when T is AudioClip. Unity instead looks for an asset of type T at that path.
		/// </summary>
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static Object Load(string path) {
			if (cache.TryGetValue(path, out Object o)) return o;
			if (Engine.resourceLoaders.TryGetValue(path, out Func<Object> load)) o = load();
			else {
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file == null) return null;
				string name = Path.GetFileNameWithoutExtension(file);
				if (file.EndsWith(".txt")) o = new TextAsset { name = name, text = File.ReadAllText(file) };
				else o = new AudioClip { name = name };
			}
			return cache[path] = o;
		}
	}
}
