// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, PlayerPrefs (kept in the
// file PLAYERPREFS_FILE names), JsonUtility and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Game time only, advanced by the host one 1/60 s frame at a time.
	public static class Time
	{
		public static float timeScale = 1;
		public static float time { get { return (float)Engine.time; } }
		/// <summary>
		/// Each frame counts as exactly timeScale/60 s here, where Unity measures how long each
		/// frame really took.
		/// </summary>
		public static float deltaTime { get { return Engine.inFixed ? 0.02f : (float)(timeScale / 60.0); } }
		public static float realtimeSinceStartup { get { return (float)Engine.realTime; } }
		public static float timeSinceLevelLoad { get { return (float)Engine.levelTime; } }
	}

	public enum KeyCode
	{
		Escape
	}

	// Fed by the host: Fire1 through Engine.Hold/Release, keys through Engine.Key.
	public static class Input
	{
		/// <summary>
		/// Only the name Fire1 is known here, and any other name gives false, while Unity raises an
		/// error for a button that is not set up.
		/// </summary>
		public static bool GetButtonDown(string name)
		{
			return name == "Fire1" && Engine.frame == Engine.fireDown;
		}

		public static bool GetButtonUp(string name)
		{
			return name == "Fire1" && Engine.frame == Engine.fireUp;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Engine.KeyFrame(key) == Engine.frame;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 360 by 640 that nothing updates, unlike Unity, which reports the real window
		/// size.
		/// </summary>
		public static int width = 360;
		public static int height = 640;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get { return Engine.levelName; } }
		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}

		public static void Quit()
		{
			Engine.Quit();
		}

		/// <summary>
		/// No browser opens here: the URL is only recorded in Engine.OpenedUrls and printed, where
		/// Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			lock (Engine.Sync)
			{
				Engine.OpenedUrls.Add(url);
			}
			Console.Error.WriteLine("OPEN URL " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Log("WARNING: " + message);
		}

		public static void LogError(object message)
		{
			Log("ERROR: " + message);
		}

		public static void LogException(Exception e)
		{
			Log("EXCEPTION: " + e);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		static string FilePath
		{
			get
			{
				string f = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(f) ? "playerprefs.txt" : f;
			}
		}

		// Lines of kind (i or s), key and value, tab separated, with \\, \t and \n escaped.
		internal static void Reload()
		{
			lock (Engine.Sync)
			{
				data = new Dictionary<string, object>();
				if (!File.Exists(FilePath))
				{
					return;
				}
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3)
					{
						continue;
					}
					string key = Unescape(p[1]), v = Unescape(p[2]);
					data[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
			}
		}

		static Dictionary<string, object> Data
		{
			get
			{
				if (data == null)
				{
					Reload();
				}
				return data;
			}
		}

		/// <summary>
		/// Every change is written to the file at once, where Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value)
		{
			lock (Engine.Sync)
			{
				Data[key] = value;
				Save();
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (Engine.Sync)
			{
				object v;
				return Data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static bool HasKey(string key)
		{
			lock (Engine.Sync)
			{
				return Data.ContainsKey(key);
			}
		}

		public static void Save()
		{
			lock (Engine.Sync)
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, object> kv in Data)
				{
					string kind = kv.Value is int ? "i" : "s";
					string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
					sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
				}
				File.WriteAllText(FilePath, sb.ToString());
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}

	// Public and [SerializeField] fields; numbers, strings, bools, enums, vectors, lists, arrays and
	// [Serializable] classes.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string ToJson(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj, obj.GetType());
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return (T)Read(doc.RootElement, typeof(T));
			}
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			List<FieldInfo> list = new List<FieldInfo>();
			for (; t != null && t != typeof(object); t = t.BaseType)
			{
				list.InsertRange(0, Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
					f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
			}
			return list;
		}

		static void Write(StringBuilder sb, object v, Type t)
		{
			if (t == typeof(string))
			{
				sb.Append(JsonSerializer.Serialize((string)v ?? "", Plain));
			}
			else if (t == typeof(bool))
			{
				sb.Append((bool)v ? "true" : "false");
			}
			else if (t.IsEnum)
			{
				sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			}
			else if (t.IsPrimitive)
			{
				sb.Append(v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture));
			}
			else if (typeof(IList).IsAssignableFrom(t))
			{
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				sb.Append('[');
				int i = 0;
				foreach (object item in (IEnumerable)v ?? new object[0])
				{
					sb.Append(i++ > 0 ? "," : "");
					Write(sb, item, e);
				}
				sb.Append(']');
			}
			else
			{
				v = v ?? Activator.CreateInstance(t, true);
				sb.Append('{');
				int i = 0;
				foreach (FieldInfo f in Fields(t))
				{
					sb.Append(i++ > 0 ? "," : "").Append(JsonSerializer.Serialize(f.Name, Plain)).Append(':');
					Write(sb, f.GetValue(v), f.FieldType);
				}
				sb.Append('}');
			}
		}

		static object Read(JsonElement e, Type t)
		{
			if (t == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : null;
			}
			if (t == typeof(bool))
			{
				return e.ValueKind == JsonValueKind.True;
			}
			if (t.IsEnum)
			{
				return Enum.ToObject(t, e.GetInt64());
			}
			if (t.IsPrimitive)
			{
				return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
			}
			if (typeof(IList).IsAssignableFrom(t))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = new List<object>();
				if (e.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement item in e.EnumerateArray())
					{
						items.Add(Read(item, et));
					}
				}
				IList list = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++)
				{
					if (t.IsArray)
					{
						list[i] = items[i];
					}
					else
					{
						list.Add(items[i]);
					}
				}
				return list;
			}
			object obj = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Fields(t))
			{
				JsonElement v;
				if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out v))
				{
					f.SetValue(obj, Read(v, f.FieldType));
				}
			}
			return obj;
		}
	}

	// No network here: a local file path (or file:// URL) is read, anything else ends with an error.
	public class WWW
	{
		public readonly byte[] bytes = new byte[0];

		/// <summary>
		/// The file is read in full inside the constructor, while Unity's WWW downloads in the
		/// background and its bytes are ready only once isDone is true.
		/// </summary>
		public WWW(string url)
		{
			string path = url != null && url.StartsWith("file://") ? url.Substring(7) : url;
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				Debug.LogWarning("WWW cannot load " + url + ": " + e.Message);
			}
		}
	}
}
