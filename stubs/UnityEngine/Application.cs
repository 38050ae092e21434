// Stand-in for Unity's static services: Application and scene loading, Screen, Time, Input (set by the host for the
// coming frame), Random (seedable), Debug, PlayerPrefs (a file under persistentDataPath), Resources, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Both are fixed false here, where Unity reports the platform the game runs on.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static int loadedLevel { get { return Engine.sceneIndex; } }
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "OfficeDungeon");

		public static void LoadLevel(int index) { Engine.requestScene(Engine.sceneAt(index)); }
		public static void LoadLevel(string name) { Engine.requestScene(name); }
		public static void Quit() { Engine.quitRequested = true; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;

		public static Resolution currentResolution
		{
			get
			{
				Resolution monitor = new Resolution();
				// Always 1920 by 1080 here, where Unity reports the monitor's actual mode.
				monitor.width = 1920;
				monitor.height = 1080;
				return monitor;
			}
		}

		public static void SetResolution(int newWidth, int newHeight, bool full)
		{
			width = newWidth;
			height = newHeight;
			fullScreen = full;
		}
	}

	public static class Time
	{
		public const float frameTime = 1f / 60f;
		public static float timeScale = 1f;
		public static float time { get; private set; }
		/// <summary>
		/// Every frame lasts 1/60 s times timeScale here, where Unity measures the real frame;
		/// realtimeSinceStartup also steps by 1/60.
		/// </summary>
		public static float deltaTime { get { return frameTime * timeScale; } }
		public static float unscaledDeltaTime { get { return frameTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get { return Engine.frameCount; } }

		internal static void advance()
		{
			time += deltaTime;
			realtimeSinceStartup += frameTime;
		}

		internal static void reset()
		{
			time = 0f;
			realtimeSinceStartup = 0f;
			timeScale = 1f;
		}
	}

	/// <summary>
	/// These are numbered from 0 in this order and limited to these keys, unlike Unity's KeyCode
	/// values.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, LeftArrow, RightArrow, UpArrow, DownArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, RightShift, LeftControl, RightControl
	}

	public static class Input
	{
		static HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static bool[] _mouseHeld = new bool[3];
		static bool[] _mouseDown = new bool[3];
		static bool[] _mouseUp = new bool[3];

		public static Vector3 mousePosition;

		public static bool anyKey { get { return _held.Count > 0 || _mouseHeld[0] || _mouseHeld[1] || _mouseHeld[2]; } }
		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetMouseButton(int button) { return _mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }

		// The host's side: what the player does before the coming frame.
		public static void setKey(KeyCode key, bool pressed)
		{
			if (pressed == _held.Contains(key)) return;
			if (pressed) _held.Add(key);
			else _held.Remove(key);
			(pressed ? _down : _up).Add(key);
		}

		public static void setMouseButton(int button, bool pressed)
		{
			if (pressed == _mouseHeld[button]) return;
			_mouseHeld[button] = pressed;
			(pressed ? _mouseDown : _mouseUp)[button] = true;
		}

		internal static void endFrame()
		{
			_down.Clear();
			_up.Clear();
			Array.Clear(_mouseDown, 0, 3);
			Array.Clear(_mouseUp, 0, 3);
		}
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		public static void InitState(int seed) { _random = new System.Random(seed); }
		public static float value { get { return (float)_random.NextDouble(); } }
		/// <summary>
		/// Never returns max exactly, where Unity's float Range and value include it.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		/// <summary>
		/// Only these built-in names are found; a layer added in project settings, which Unity
		/// resolves, gives -1 here.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(builtIn, layerName); }
	}

	public static class SortingLayer
	{
		static List<string> _names = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			if (!_names.Contains(name)) _names.Add(name);
			return _names.IndexOf(name);
		}
	}

	public static class PlayerPrefs
	{
		static string _loadedFrom;
		static Dictionary<string, JsonElement> _values;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> values
		{
			get
			{
				if (_loadedFrom != file)
				{
					_loadedFrom = file;
					_values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
						: new Dictionary<string, JsonElement>();
				}
				return _values;
			}
		}

		static void set(string key, object value) { values[key] = JsonSerializer.SerializeToElement(value); }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetFloat(string key, float value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }

		public static int GetInt(string key)
		{
			int i = 0;
			return values.ContainsKey(key) && values[key].ValueKind == JsonValueKind.Number && values[key].TryGetInt32(out i) ? i : 0;
		}

		public static float GetFloat(string key)
		{
			return values.ContainsKey(key) && values[key].ValueKind == JsonValueKind.Number ? values[key].GetSingle() : 0f;
		}

		public static string GetString(string key)
		{
			return values.ContainsKey(key) && values[key].ValueKind == JsonValueKind.String ? values[key].GetString() : "";
		}

		/// <summary>
		/// Values reach the file only here; Unity also writes them when the game quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	public static class Resources
	{
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		internal static void clear() { _loaded.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// Text from the file at that path (any extension); prefabs the host registered; blank art and sound.
		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject)) return Engine.prefabs.ContainsKey(path) ? Engine.prefabs[path] : null;
			string key = type.Name + ":" + path;
			if (_loaded.ContainsKey(key)) return _loaded[key];
			Object asset = null;
			if (type == typeof(TextAsset))
			{
				string dir = Path.GetDirectoryName(Path.Combine(folder, path));
				string name = Path.GetFileName(path);
				if (Directory.Exists(dir))
				{
					foreach (string f in Directory.GetFiles(dir))
					{
						if (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name) asset = new TextAsset(File.ReadAllText(f));
					}
				}
			}
			else if (typeof(Object).IsAssignableFrom(type)) asset = (Object)Activator.CreateInstance(type);
			// Any non-text asset type arrives here as a new blank object even when no file is at
			// the path, where Unity returns null.
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			_loaded[key] = asset;
			return asset;
		}
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}
}

// The scripts name these namespaces and use none of their types; a namespace needs a type to exist in an assembly.
namespace UnityEngine.UI
{
	static class NamespaceMarker { }
}

namespace UnityEngine.SceneManagement
{
	static class NamespaceMarker { }
}
