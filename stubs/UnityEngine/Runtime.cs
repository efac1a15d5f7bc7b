// Stand-in for Unity's runtime services (Time, Input, KeyCode, Event, Application, PlayerPrefs,
// Resources, Screen, settings, GUI, Debug), written for this project. The host sets input, screen
// resolutions and the data folder; PlayerPrefs are kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float seconds) {
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
			realtimeSinceStartup += seconds;
		}
		internal static void Reset() {
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	/// <summary>Input state the host sets: a pressed key or button is down for the next frame and held
	/// during it; a set one stays held until set up again.</summary>
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), once = new HashSet<KeyCode>();
		static readonly HashSet<string> heldButtons = new HashSet<string>(), downButtons = new HashSet<string>(), onceButtons = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<int> mouse = new HashSet<int>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetButton(string buttonName) { return heldButtons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return downButtons.Contains(buttonName); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool GetMouseButton(int button) { return mouse.Contains(button); }

		public static void PressKey(KeyCode key) { SetKey(key, true); once.Add(key); }
		public static void SetKey(KeyCode key, bool isHeld) {
			if (isHeld && held.Add(key)) down.Add(key);
			if (!isHeld) held.Remove(key);
		}
		public static void PressButton(string name) { SetButton(name, true); onceButtons.Add(name); }
		public static void SetButton(string name, bool isHeld) {
			if (isHeld && heldButtons.Add(name)) downButtons.Add(name);
			if (!isHeld) heldButtons.Remove(name);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetMouseButton(int button, bool isHeld) { if (isHeld) mouse.Add(button); else mouse.Remove(button); }

		internal static KeyCode[] PressedThisFrame() { return down.ToArray(); }
		internal static void EndFrame() {
			down.Clear(); downButtons.Clear();
			held.ExceptWith(once); heldButtons.ExceptWith(onceButtons);
			once.Clear(); onceButtons.Clear();
		}
		internal static void Reset() {
			EndFrame(); held.Clear(); heldButtons.Clear(); axes.Clear(); mouse.Clear();
		}
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>The event OnGUI reads: a key event for each key pressed this frame.</summary>
	public class Event {
		public static Event current { get; internal set; }
		public bool isKey { get; internal set; }
		public KeyCode keyCode { get; set; }
	}

	public static class Application {
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>Where PlayerPrefs and the game's files go; the host may point it at a folder. As in
		/// Unity, the folder exists whenever a script reads the path.</summary>
		public static string persistentDataPath {
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}
		static string dataPath = Path.Combine(AppContext.BaseDirectory, "PlayerData");
		public static int loadedLevel { get { return Engine.SceneIndex(Engine.LoadedScene); } }

		/// <summary>Loads at the end of the frame; a scene without a name is an error and loads nothing.</summary>
		public static void LoadLevel(string name) {
			if (string.IsNullOrEmpty(name)) Debug.LogError("Cannot load a scene without a name.");
			else Engine.loads.Add(new AsyncOperation { sceneName = name });
		}
		public static void LoadLevel(int index) { LoadLevel(Engine.SceneName(index)); }
		public static AsyncOperation LoadLevelAsync(string levelName) {
			var op = new AsyncOperation { sceneName = levelName };
			Engine.loads.Add(op);
			return op;
		}
		public static void Quit() { Engine.QuitRequested = true; }
	}

	/// <summary>A scene load: it happens at the end of the first frame where activation is allowed.</summary>
	public class AsyncOperation : YieldInstruction {
		internal string sceneName;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
	}

	/// <summary>Settings kept in memory and written through to PlayerPrefs.txt under persistentDataPath.</summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, string> cache;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Prefs {
			get {
				if (cache == null) {
					cache = new Dictionary<string, string>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) cache[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
					}
				}
				return cache;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) {
			return Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "") {
			return Prefs.TryGetValue(key, out string v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void SetString(string key, string value) {
			Prefs[key] = value;
			Save();
		}
		public static void Save() {
			File.WriteAllLines(FilePath, Prefs.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) {
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				} else {
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}

	public class TextAsset : Object {
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources {
		/// <summary>Reads Resources/PATH.txt beside the built assemblies into a TextAsset, or null.</summary>
		public static Object Load(string path, Type systemTypeInstance) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(File.ReadAllText(file)) { name = path };
		}
	}

	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
		public override string ToString() { return width + " x " + height; }
	}

	public static class Screen {
		/// <summary>The display's modes; the host sets them.</summary>
		public static Resolution[] resolutions { get; set; } = new Resolution[0];
		public static Resolution currentResolution { get; private set; }
		public static bool fullScreen { get; private set; }
		public static int width { get { return currentResolution.width; } }
		public static int height { get { return currentResolution.height; } }
		static Resolution? requested;
		/// <summary>As in Unity, the switch happens when the current frame ends.</summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			requested = new Resolution { width = width, height = height };
			fullScreen = fullscreen;
		}
		internal static void EndFrame() {
			if (requested.HasValue) currentResolution = requested.Value;
			requested = null;
		}
	}

	public static class QualitySettings {
		public static float shadowDistance { get; set; } = 20f;
		public static int vSyncCount { get; set; }
	}

	public static class RenderSettings {
		public static Color ambientLight { get; set; }
	}

	public static class Cursor {
		public static bool visible { get; set; } = true;
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	/// <summary>Immediate-mode drawing: this frame's DrawTexture calls are recorded for the host.</summary>
	public static class GUI {
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static readonly List<(Rect position, Texture image, Color color)> drawn = new List<(Rect, Texture, Color)>();
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { drawn.Add((position, image, color)); }
	}

	/// <summary>Log lines are kept for the host and printed to standard error.</summary>
	public static class Debug {
		public static readonly List<string> lines = new List<string>();
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
		static void Write(string kind, object message) {
			lines.Add(kind + message);
			Console.Error.WriteLine(kind + message);
		}
	}
}

// GameLog imports this namespace and uses nothing from it; a namespace exists only with a type in it.
namespace UnityEngine.SceneManagement {
	internal static class NamespacePlaceholder {}
}
