// Stand-in for the Unity engine's services: Time, Debug, Input, Application, Screen,
// QualitySettings, PlayerPrefs (a plain text file named by the PLAYERPREFS_FILE setting, or memory
// only), Resources (files under the Resources folder and prefabs the host registered), the asset
// types, WWW (a real HTTP GET; the WWW_SERVER setting sends every request to one server) and GUI
// (draws nothing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)EngineHost.time; } }
		public static float deltaTime { get { return EngineHost.DeltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return EngineHost.frameCount; } }
	}

	public static class Debug
	{
		/// <summary>Every line logged, for the host and tests; errors are counted apart.</summary>
		public static readonly List<string> Lines = new List<string>();
		public static int ErrorCount;
		public static bool Quiet;
		static void Write(string line)
		{
			lock (Lines) { if (Lines.Count > 20000) Lines.RemoveRange(0, 10000); Lines.Add(line); }
			if (!Quiet) Console.WriteLine(line);
		}
		public static void Log(object message) { Write("[Log] " + message); }
		public static void LogWarning(object message) { Write("[Warning] " + message); }
		public static void LogError(object message) { ErrorCount++; Write("[Error] " + message); }
		public static void LogException(Exception e) { ErrorCount++; Write("[Exception] " + e); }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool mouseHeld, mouseUp;
		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		/// <summary>The host presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key) { keys.Add(key); }
		/// <summary>The host taps the screen at pixels (x, y) for the next frame: pressed and released.</summary>
		public static void Tap(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			mouseHeld = mouseUp = true;
		}
		internal static void EndFrame() { keys.Clear(); mouseHeld = mouseUp = false; }
	}

	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get { return true; } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
		public static readonly List<string> OpenedUrls = new List<string>();
		public static SystemLanguage systemLanguage
		{
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English; }
		}
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }
		public static void LoadLevel(int index) { EngineHost.RequestLoad(EngineHost.SceneName(index)); }
		public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("[Application] OpenURL " + url); }
		public static void Quit() { Debug.Log("[Application] Quit"); EngineHost.QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	/// <summary>Ints, floats and strings by key; kept in the file that PLAYERPREFS_FILE names, in memory only without it.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) { values = new Dictionary<string, object>(); Read(); }
				return values;
			}
		}
		static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); } }

		public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>Writes every key as a line: key TAB type (i, f, s) TAB value, with \\, \t and \n escaped.</summary>
		public static void Save()
		{
			string path = FilePath;
			if (string.IsNullOrEmpty(path)) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(path, sb.ToString());
		}

		/// <summary>Forgets what is in memory, so the next read takes the file again (a new start of the app); in memory only, keeps it.</summary>
		public static void Reload() { if (!string.IsNullOrEmpty(FilePath)) values = null; }

		static void Read()
		{
			string path = FilePath;
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[0]), value = Unescape(parts[2]);
				if (parts[1] == "i") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[1] == "f") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else values[key] = value;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public class AudioClip : Object { }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>Reads the size from PNG bytes; false when they are not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>The folder Resources.Load reads files from: Resources beside the program unless set.</summary>
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			GameObject prefab;
			if (EngineHost.resources.TryGetValue(path, out prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
			string name = Path.GetFileName(path);
			foreach (string ext in new[] { ".csv", ".txt", ".wav", ".png" })
			{
				string file = Path.Combine(Root, path + ext);
				if (!File.Exists(file)) continue;
				byte[] bytes = File.ReadAllBytes(file);
				Object asset;
				if (ext == ".wav") asset = new AudioClip { name = name };
				else if (ext == ".png")
				{
					Texture2D tex = new Texture2D(0, 0) { name = name };
					tex.LoadImage(bytes);
					asset = type == typeof(Texture2D) || type == typeof(Texture) ? (Object)tex : new Sprite { name = name, texture = tex };
				}
				else asset = new TextAsset { name = name, bytes = bytes, text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF') };
				return type.IsInstanceOfType(asset) ? asset : null;
			}
			return null;
		}
	}

	/// <summary>A real HTTP GET, done in the constructor. WWW_SERVER (e.g. http://127.0.0.1:8765) takes every request, path and query kept.</summary>
	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public static string Server = Environment.GetEnvironmentVariable("WWW_SERVER");
		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get { return true; } }
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(0, 0);
				return tex.LoadImage(bytes) ? tex : null;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				Uri uri = new Uri(url);
				if (!string.IsNullOrEmpty(Server)) uri = new Uri(new Uri(Server), uri.PathAndQuery);
				Debug.Log("[WWW] GET " + uri);
				HttpResponseMessage res = client.GetAsync(uri).GetAwaiter().GetResult();
				bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
		public void Dispose() { bytes = null; }
	}

	/// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
	}
}
