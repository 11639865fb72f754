// Stand-in for the Unity engine (not the engine itself): the phone's storage, browser, screen,
// scenes, console, clock and random numbers, with only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Values
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Values values;
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		// Read from the saved file on first use.
		static Values saved { get { return values ?? (values = File.Exists(file) ? JsonSerializer.Deserialize<Values>(File.ReadAllText(file)) : new Values()); } }
		internal static void Forget() { values = null; }

		public static bool HasKey(string key) { return saved.Ints.ContainsKey(key) || saved.Strings.ContainsKey(key); }
		public static int GetInt(string key) { return saved.Ints.TryGetValue(key, out int v) ? v : 0; }
		public static string GetString(string key) { return saved.Strings.TryGetValue(key, out string v) ? v : string.Empty; }

		public static void SetInt(string key, int value)
		{
			saved.Strings.Remove(key);
			saved.Ints[key] = value;
		}

		public static void SetString(string key, string value)
		{
			saved.Ints.Remove(key);
			saved.Strings[key] = value;
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(saved));
		}
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WordQuiz");

		// Settable by a host or a test; the saved values are read again from the new folder.
		public static string persistentDataPath
		{
			get { return dataPath; }
			set { dataPath = value; PlayerPrefs.Forget(); }
		}

		// The last address given to the phone's browser.
		public static string openedURL;

		public static void OpenURL(string url)
		{
			openedURL = url;
			Debug.Log("Open in the browser: " + url);
		}
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public static class Time
	{
		public static float time { get; internal set; }
	}

	public static class Random
	{
		static readonly System.Random numbers = new System.Random();
		public static int Range(int min, int max) { return numbers.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The scene that the game asked for; the host loads it.
		public static string sceneAsked;

		public static void LoadScene(string sceneName) { sceneAsked = sceneName; }
	}
}
