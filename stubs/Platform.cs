// Stand-in for Unity's input, time, application, debug log, PlayerPrefs (kept in a file) and scene
// management. The host feeds touches and keys for one frame; scenes are builders that it registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<string> keys = new HashSet<string>();

        public static int touchCount => current.Length;
        public static Touch[] touches => current.ToArray();
        public static bool GetKeyDown(string name) => keys.Contains(name);

        /// <summary>The host's finger: this touch is seen during the next frame.</summary>
        public static void Feed(Vector2 position, TouchPhase phase) => current = new[] { new Touch { position = position, phase = phase } };

        /// <summary>The host's key: down during the next frame.</summary>
        public static void PressKey(string name) => keys.Add(name);

        internal static void Clear()
        {
            current = new Touch[0];
            keys.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            Engine.quitRequested = true;
            HostLog.Write("the game closes");
        }
    }

    public static class Debug
    {
        /// <summary>
        /// An empty body: the message is dropped, unlike Unity, which writes it to the console and
        /// log.
        /// </summary>
        public static void Log(object message) { }
    }

    /// <summary>Values kept in a file: PLAYERPREFS_FILE, else playerprefs.txt beside the program.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0
            ? p : Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('\t')))
                        values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Writes the whole file on every change, where Unity holds changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Line breaks become spaces so the value fits one line of the file; Unity stores the text
        /// unchanged.
        /// </summary>
        public static void SetString(string key, string value) => Set(key, value.Replace("\n", " "));

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }

        /// <summary>The objects without a parent, in the order they were made; kept ones too.</summary>
        public GameObject[] GetRootGameObjects() => Engine.objects.Where(g => !g.destroyed && g.transform.parent is null).ToArray();
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        /// <summary>Progress stops at 0.9 until allowSceneActivation is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.pendingLoad = new AsyncOperation { scene = sceneName };

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        internal static void RaiseLoaded(string name)
        {
            foreach (UnityAction<Scene, LoadSceneMode> listener in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try { listener(new Scene { name = name }, LoadSceneMode.Single); }
                catch (Exception e) { Engine.Error(e); }
            }
        }
        internal static void ClearListeners() => sceneLoaded = null;
    }
}
