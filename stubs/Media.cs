// Stand-in for Unity's rendering, animation, sound and resources. Nothing is drawn: sprites,
// colours, texts and tiles only hold their state. Animation and Animator play clips of a set length
// that at their end may change their object and call an animation event. What plays goes to the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The lines a player would see or hear from outside the scripts; the host prints them.</summary>
    public static class HostLog
    {
        static readonly List<string> lines = new List<string>();
        public static void Write(string line) => lines.Add(line);

        public static List<string> Take()
        {
            var taken = lines.ToList();
            lines.Clear();
            return taken;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object { }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// A class name that matches no ScriptableObject type throws here, from First, where Unity
        /// logs an error and returns null.
        /// </summary>
        public static ScriptableObject CreateInstance(string className) =>
            (ScriptableObject)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)));
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing in this stub, so no particles are emitted or tracked, while
        /// Unity starts and stops the system.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size and dpi are fixed values here, where Unity reports the device's display,
        /// and the camera conversions below depend on them.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static float dpi = 480;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float unitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(transform.position.x + (p.x - Screen.width / 2f) * unitsPerPixel,
            transform.position.y + (p.y - Screen.height / 2f) * unitsPerPixel, transform.position.z + p.z);

        public Vector3 WorldToScreenPoint(Vector3 w) => new Vector3((w.x - transform.position.x) / unitsPerPixel + Screen.width / 2f,
            (w.y - transform.position.y) / unitsPerPixel + Screen.height / 2f, w.z - transform.position.z);
    }

    /// <summary>A clip as the host defines it: a length, what it changes on its object at the end, and an event.</summary>
    public class AnimationClip
    {
        public string name;
        public float length;
        public bool loop;
        public Action<GameObject> atEnd;
        public string endEvent;
    }

    /// <summary>What Animation and Animator share: one clip playing at a time.</summary>
    public class ClipPlayer : Behaviour
    {
        public readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        internal AnimationClip playing;
        float elapsed;

        public void AddClip(AnimationClip clip) => clips[clip.name] = clip;

        internal bool Begin(string name)
        {
            if (!clips.TryGetValue(name, out var clip)) return false;
            playing = clip;
            elapsed = 0;
            return true;
        }

        internal void Tick(float dt)
        {
            if (playing == null) return;
            elapsed += dt;
            if (elapsed < playing.length - 1e-4f) return;
            if (playing.loop)
            {
                elapsed = 0;
                return;
            }
            var clip = playing;
            playing = null;
            clip.atEnd?.Invoke(gameObject);
            if (clip.endEvent != null) Engine.SendToAll(gameObject, clip.endEvent);
        }
    }

    public class Animation : ClipPlayer
    {
        /// <summary>The default clip; with playAutomatically it plays whenever the object is enabled.</summary>
        public string clip;
        public bool playAutomatically;

        public bool Play() => clip != null && Begin(clip);
        public bool Play(string animation) => Begin(animation);
        public void Stop() => playing = null;

        internal override void OnEngineEnable()
        {
            if (playAutomatically) Play();
        }
    }

    public class Animator : ClipPlayer
    {
        /// <summary>The clip a trigger or a true bool starts, and the clip that plays on enable.</summary>
        public readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        public string defaultClip;

        public void Play(string stateName) => Begin(stateName);

        public void SetTrigger(string name)
        {
            if (parameters.TryGetValue(name, out var clip)) Begin(clip);
        }

        public void SetBool(string name, bool value)
        {
            if (value) SetTrigger(name);
        }

        /// <summary>
        /// Float parameters are ignored in this stub, unlike Unity's Animator, which stores them
        /// for its transitions.
        /// </summary>
        public void SetFloat(string name, float value) { }

        internal override void OnEngineEnable()
        {
            if (defaultClip != null) Begin(defaultClip);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (clip != null) HostLog.Write("sound: " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) HostLog.Write("sound: " + oneShot.name);
        }

        public void Stop() => isPlaying = false;
    }

    /// <summary>Reads the Resources folder beside the program. A sprite sheet is a text file naming its sprites in order.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object[]> sheets = new Dictionary<string, Object[]>();

        static string File(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            var file = File(path);
            if (file == null) return null;
            if (typeof(T) == typeof(TextAsset)) return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = System.IO.File.ReadAllText(file) };
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = Path.GetFileName(path) };
            // Load gives null for any type but TextAsset and AudioClip, so a single Sprite cannot
            // be loaded here as it can be in Unity.
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!sheets.TryGetValue(path, out var all))
            {
                var file = File(path);
                all = file == null || typeof(T) != typeof(Sprite) ? new Object[0]
                    : System.IO.File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => (Object)new Sprite { name = l.Trim() }).ToArray();
                sheets[path] = all;
            }
            return all.OfType<T>().ToArray();
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Matrix4x4 transform = Matrix4x4.identity;
    }

    public class Tilemap : Behaviour
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        public void SetTile(Vector3Int position, TileBase tile) => tiles[position] = tile;
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var t) ? t : null;
    }
}
