// Stand-in for the Unity engine's Application, Resources, Debug, PlayerPrefs, Screen and Cursor: the
// members the game calls. Logs go to standard output, one line each; saves and PlayerPrefs go to the
// folder named by PERSISTENT_DATA_PATH, else save/ under the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public class AsyncOperation
	{
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Told of every line logged.</summary>
		public static event LogCallback logMessageReceived;

		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Directory.GetCurrentDirectory(), "save");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The scene is loaded at the end of the frame, after every root object not kept by
		/// DontDestroyOnLoad is destroyed.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			Engine.RequestScene(levelName);
			return new AsyncOperation();
		}

		/// <summary>No browser here: the address is logged.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			Engine.quitRequested = true;
		}

		internal static void Logged(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
			{
				logMessageReceived(condition, stackTrace, type);
			}
		}
	}

	public static class Debug
	{
		/// <summary>The stand-in stands for the editor.</summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }

		public static void LogException(Exception exception)
		{
			string where = exception.StackTrace ?? "";
			int end = where.IndexOf('\n');
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + " " + (end > 0 ? where.Substring(0, end) : where).Trim(), exception.StackTrace);
		}

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text.Replace("\n", "\\n"));
			Application.Logged(text, stackTrace, type);
		}
	}

	public static class Resources
	{
		/// <summary>The asset at Resources/&lt;path&gt;, the same instance each time; null if there is none.</summary>
		public static Object Load(string path)
		{
			return Serializer.LoadAsset(path);
		}

		/// <summary>Every asset of the type in the folder and its subfolders.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object asset in Serializer.LoadFolder(path))
			{
				if (asset is T)
				{
					found.Add((T)asset);
				}
			}
			return found.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	/// <summary>Values kept in PlayerPrefs.txt under persistentDataPath, one "key, tab, value" a line,
	/// written by Save.</summary>
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.txt";

		private static Dictionary<string, string> s_values;
		private static string s_path;

		private static Dictionary<string, string> values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
				if (s_values == null || path != s_path)
				{
					s_path = path;
					s_values = new Dictionary<string, string>();
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
							{
								s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
							}
						}
					}
				}
				return s_values;
			}
		}

		internal static void Reset()
		{
			s_values = null;
		}

		public static int GetInt(string key, int defaultValue)
		{
			string text;
			int value;
			return values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string text;
			float value;
			return values.TryGetValue(key, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
			{
				lines.Add(pair.Key + "\t" + pair.Value);
			}
			File.WriteAllLines(s_path, lines);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Cursor
	{
		public static bool visible { get; set; }
	}
}
