// Stand-in for the Unity engine (Application, Time, Debug, PlayerPrefs, Resources, TextAsset): a plain host that lets the scripts run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public sealed class Application
	{
		static string s_loadedLevelName = "";
		static int s_loadedLevel;
		static List<string> s_levels = new List<string>();
		internal static string s_dataPath = "";
		internal static LogCallback s_logCallback;

		/// <summary>
		/// Fixed in this stub: never the editor, always playing, always Android, always reachable
		/// over a local network.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string dataPath { get { return s_dataPath; } }
		/// <summary>
		/// The same folder as dataPath here; in Unity the persistent folder is a separate writable
		/// one.
		/// </summary>
		public static string persistentDataPath { get { return s_dataPath; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return s_loadedLevel; } }

		public static void LoadLevel(string name) { World.s_pendingLevel = name; }
		/// <summary>
		/// An index past the levels loaded so far asks for a level named "level" plus the index,
		/// where Unity logs an error for a level missing from the build.
		/// </summary>
		public static void LoadLevel(int index) { LoadLevel(index < s_levels.Count ? s_levels[index] : "level" + index); }

		internal static void SetLoadedLevel(string name)
		{
			if (!s_levels.Contains(name)) s_levels.Add(name);
			s_loadedLevelName = name;
			s_loadedLevel = s_levels.IndexOf(name);
		}

		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
	}

	public sealed class Time
	{
		internal static float s_time, s_deltaTime, s_unscaledDeltaTime, s_realtime;
		internal static int s_frameCount;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Reset()
		{
			s_time = s_deltaTime = s_unscaledDeltaTime = s_realtime = 0f;
			s_frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public sealed class Debug
	{
		/// <summary>
		/// Always false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		static void Write(object message, LogType type, string trace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			if (Application.s_logCallback != null) Application.s_logCallback(text, trace ?? "", type);
		}

		public static void Log(object message) { Write(message, LogType.Log, null); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(message, LogType.Error, Environment.StackTrace); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace); }
	}

	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.s_dataPath, "PlayerPrefs.txt"); } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return s_prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return s_prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return s_prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void SetInt(string key, int value) { s_prefs[key] = value; }
		public static void SetFloat(string key, float value) { s_prefs[key] = value; }
		public static void SetString(string key, string value) { s_prefs[key] = value ?? ""; }
		public static bool HasKey(string key) { return s_prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { s_prefs.Remove(key); }
		public static void DeleteAll() { s_prefs.Clear(); }

		// one line a key: type, key and value, tab separated, with tabs, newlines and backslashes escaped
		public static void Save()
		{
			// Prefs live only in memory until Save writes this file, and are not written while
			// dataPath is empty; Unity keeps them in its own platform store.
			if (string.IsNullOrEmpty(Application.s_dataPath)) return;
			var sb = new StringBuilder();
			foreach (var kv in s_prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(Application.s_dataPath);
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Load()
		{
			s_prefs.Clear();
			if (string.IsNullOrEmpty(Application.s_dataPath) || !File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), value = Unescape(p[2]);
				if (p[0] == "i") s_prefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (p[0] == "f") s_prefs[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else s_prefs[key] = value;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;
		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public byte[] bytes { get { return m_bytes; } }
	}

	public sealed class Resources
	{
		internal static Dictionary<string, Object> s_registered = new Dictionary<string, Object>();

		// the Resources folder that the build copies beside the program
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>
		/// Only host-registered objects or text files beside the program load here; any other type
		/// gives null, unlike Unity, which loads every asset type.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (s_registered.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o)) return o;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(path);
			foreach (string f in Directory.GetFiles(dir, file + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == file) return new TextAsset(file, File.ReadAllBytes(f));
			return null;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}
}
