// Plain stand-in for the Unity engine (assembly UnityEngine): logging, PlayerPrefs kept in a file, Resources,
// Application's level loading, screen, input device names, keyboard and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		// Where the log goes: standard output unless the start or a test points it elsewhere.
		public static Action<string> output = Console.WriteLine;
		public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log("Error: " + message); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// Saved values: kept in a JSON file; PLAYERPREFS_PATH (or PlayerPrefs.path) says where.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_Values;
		static string s_Path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";

		public static string path { get { return s_Path; } set { s_Path = value; Reload(); } }
		internal static void Reload() { s_Values = null; }
		static Dictionary<string, JsonElement> values
		{
			get
			{
				if (s_Values == null)
					s_Values = File.Exists(s_Path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_Path)) : new Dictionary<string, JsonElement>();
				return s_Values;
			}
		}
		static void Set(string key, object value) { values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement v;
			return values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			JsonElement v;
			return values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { File.WriteAllText(s_Path, JsonSerializer.Serialize(values)); }
	}

	public static class Resources
	{
		// The assets under a Resources folder, by path: the start puts its placeholders here.
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path)
		{
			Object found;
			if (!assets.TryGetValue(path, out found)) Debug.LogError("Resources.Load: nothing at " + path);
			return found;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel(string name)
		{
			foreach (GameObject go in GameObject.s_Scene.ToArray()) if (go.transform.parent == null) PlayerLoop.DestroyNow(go);
			PlayerLoop.LoadScene(name);
		}
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			PlayerLoop.QueueLoad(name, op);
			return op;
		}
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Quit"); }
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public static class Input
	{
		// The pads are the controller layer's (OuyaInput); the engine stand-in knows of none.
		public static string[] GetJoystickNames() { return new string[0]; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8"); } }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: stays open until text is typed into it (TouchScreenKeyboard.typed, fed by the start or a
	// test), then closes with that text.
	public class TouchScreenKeyboard
	{
		public static Queue<string> typed = new Queue<string>();
		string m_Text;
		bool m_Done;
		public string text { get { Poll(); return m_Text; } set { m_Text = value; } }
		public bool done { get { Poll(); return m_Done; } }
		public bool active { get { Poll(); return !m_Done; } }
		void Poll()
		{
			if (!m_Done && typed.Count > 0) { m_Text = typed.Dequeue(); m_Done = true; }
		}
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard { m_Text = text };
		}
	}

	public class WWWForm
	{
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { }
	}

	// A GET request on .NET's HTTP client; error is null when the server answered.
	public class WWW : YieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		Task m_Task;
		public string text, error;
		public WWW(string url)
		{
			m_Task = Task.Run(async () =>
			{
				try { text = await s_Client.GetStringAsync(url); }
				catch (Exception e) { error = e.Message; }
			});
		}
		public bool isDone { get { return m_Task.IsCompleted; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
