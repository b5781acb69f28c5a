// Stand-in for the Unity player loop: scene objects, the messages found by name (Awake, OnEnable,
// Start, FixedUpdate, Update, OnDestroy, OnTriggerEnter2D), coroutines, Invoke, Instantiate and
// Destroy, scene loading, and the fixed frame that the host steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal bool done;
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static float time { get; private set; }
        public static string activeScene { get; private set; }
        public static bool quitRequested { get; internal set; }
        /// <summary>The exceptions that scripts threw; Unity logs them and goes on.</summary>
        public static readonly List<string> errors = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static string sceneToLoad;
        internal static AsyncOperation pendingLoad;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static List<GameObject> built;

        internal sealed class Invocation
        {
            public readonly string method;
            public float at;
            public readonly float repeat;
            public Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
        }

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>Builds a template outside every scene: it gets no messages and is never found.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            var outer = built;
            built = new List<GameObject>();
            var root = build();
            foreach (var go in built)
            {
                go.isPrefab = true;
                objects.Remove(go);
            }
            built = outer;
            return root;
        }

        /// <summary>Destroys every object, kept ones too, as when the app is closed.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(go);
            destroyQueue.Clear();
            touching.Clear();
            sceneToLoad = null;
            pendingLoad = null;
            quitRequested = false;
            SceneManager.ClearListeners();
            Input.Clear();
            errors.Clear();
        }

        /// <summary>Loads a scene now: destroys what is not kept, runs its builder, wakes its objects.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in objects.Where(g => g.transform.parent is null && !g.kept).ToList()) DestroyNow(go);
            touching.Clear();
            activeScene = name;
            built = new List<GameObject>();
            scenes[name]();
            var created = built;
            built = null;
            foreach (var go in created.Where(g => !g.destroyed && g.activeInHierarchy))
                foreach (var c in go.components.ToList()) Enable(c);
            SceneManager.RaiseLoaded(name);
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0 && !quitRequested; frames--) Step();
        }

        /// <summary>One frame: Start, FixedUpdate, triggers, Update, coroutines, Invoke, clips, then destroys and scene loads.</summary>
        public static void Step()
        {
            time += FrameTime;
            foreach (var mb in Behaviours().Where(b => !b.started && b.enabled))
            {
                if (mb.destroyed) continue;
                mb.started = true;
                if (Send(mb, "Start") is IEnumerator routine) StartRoutine(mb, routine);
            }
            // FixedUpdate runs exactly once per stepped frame here, whereas Unity runs it zero or
            // more times per frame, as its fixed timestep requires.
            foreach (var mb in Behaviours().Where(b => b.started && b.enabled)) Send(mb, "FixedUpdate");
            Triggers();
            foreach (var mb in Behaviours().Where(b => b.started && b.enabled)) Send(mb, "Update");
            foreach (var mb in Behaviours())
                foreach (var co in mb.routines.ToList())
                    if (!co.done && mb.gameObject.activeInHierarchy && Ready(co)) Advance(co);
            foreach (var mb in Behaviours()) mb.routines.RemoveAll(c => c.done);
            foreach (var mb in Behaviours())
                foreach (var inv in mb.invokes.ToList().Where(i => time >= i.at - 1e-4f))
                {
                    if (!mb.invokes.Contains(inv)) continue;
                    if (inv.repeat > 0) inv.at += inv.repeat; else mb.invokes.Remove(inv);
                    Send(mb, inv.method);
                }
            foreach (var player in Active().SelectMany(g => g.components.OfType<ClipPlayer>()).ToList())
                if (player.enabled && !player.destroyed) player.Tick(FrameTime);
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var obj in queue) DestroyNow(obj);
            if (pendingLoad != null)
            {
                // Progress rises by 0.3 each frame, capped at 0.9, whatever the scene, whereas
                // Unity's progress follows the real loading work.
                pendingLoad.progress = Math.Min(0.9f, pendingLoad.progress + 0.3f);
                if (pendingLoad.progress >= 0.9f && pendingLoad.allowSceneActivation)
                {
                    var op = pendingLoad;
                    pendingLoad = null;
                    LoadScene(op.scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (sceneToLoad != null)
            {
                var name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
            Input.Clear();
        }

        static List<GameObject> Active() => objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() =>
            Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken && !b.destroyed).ToList();

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            built?.Add(go);
        }

        internal static void Added(Component c)
        {
            if (built == null && !c.gameObject.isPrefab && objects.Contains(c.gameObject) && c.gameObject.activeInHierarchy) Enable(c);
        }

        internal static void Activate(GameObject go)
        {
            if (go.isPrefab || built != null && built.Contains(go) || !objects.Contains(go)) return;
            foreach (var g in Tree(go).Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList()) Enable(c);
        }

        /// <summary>Unity stops the coroutines of an object that is deactivated.</summary>
        internal static void Deactivate(GameObject go)
        {
            // Only coroutines are stopped here; no OnDisable is sent, whereas Unity sends
            // OnDisable to each enabled script that becomes inactive.
            foreach (var mb in Tree(go).SelectMany(g => g.components.OfType<MonoBehaviour>())) mb.routines.Clear();
        }

        static void Enable(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
            }
            if (c is Behaviour b && !b.destroyed) b.OnEngineEnable();
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // Destroying a Transform here destroys its whole object, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var root = obj as GameObject ?? ((Component)obj).gameObject;
            var tree = Tree(root).ToList();
            // Only OnDestroy is sent here; Unity first sends OnDisable to each enabled script of
            // an active object being destroyed.
            foreach (var mb in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (var go in tree)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
                objects.Remove(go);
            }
            root.transform.SetParent(null);
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged as Unity does.</summary>
        internal static object Send(MonoBehaviour target, string name, params object[] args)
        {
            var method = Method(target.GetType(), name, args.Length);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException);
                return null;
            }
        }

        /// <summary>An animation event: the method on every script of the object.</summary>
        internal static void SendToAll(GameObject go, string name)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Send(mb, name);
        }

        static MethodInfo Method(Type type, string name, int count)
        {
            if (methods.TryGetValue((type, name, count), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count && !m.IsGenericMethodDefinition);
            return methods[(type, name, count)] = found;
        }

        internal static void Error(Exception e)
        {
            errors.Add(e.ToString());
            Console.Error.WriteLine("Exception: " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine();
            co.stack.Push(routine);
            owner.routines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Error(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                if (co.wait is WaitForSeconds w) co.until = time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            try
            {
                switch (co.wait)
                {
                    case WaitForSeconds _: return time >= co.until - 1e-4f;
                    case WaitUntil until: return until.predicate();
                    case Coroutine other: return other.done;
                    case AsyncOperation op: return op.isDone;
                    default: return true;
                }
            }
            catch (Exception e)
            {
                Error(e);
                co.done = true;
                return false;
            }
        }

        /// <summary>OnTriggerEnter2D on both objects when a collider starts to overlap a trigger.</summary>
        static void Triggers()
        {
            var colliders = Active().SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Any overlap with a trigger counts here, whereas Unity sends trigger messages
                    // only when at least one of the two objects has a Rigidbody2D.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) now.Add((a, b));
                }
            // Only newly entering pairs get a message; OnTriggerStay2D and OnTriggerExit2D, which
            // Unity also sends, are never called here.
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!mb.destroyed) Send(mb, "OnTriggerEnter2D", b);
                foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!mb.destroyed) Send(mb, "OnTriggerEnter2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Deep copy of a hierarchy with its component fields; references inside it point at the copy.</summary>
        internal static T Clone<T>(T original, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            if (position.HasValue) copy.transform.localPosition = position.Value;
            foreach (var go in Tree(copy)) Register(go);
            if (built == null && copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform)
            {
                tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelfValue
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            if (source.transform is RectTransform rect) ((RectTransform)copy.transform).anchoredPosition = rect.anchoredPosition;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            // Every instance field is copied here, private and unserialized ones too, whereas
            // Unity's Instantiate copies only serialized fields. UnityEvent fields are skipped and
            // keep whatever the new component's constructor gave them, whereas Unity copies their
            // persistent listeners.
            for (var t = from.GetType(); !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Events.UnityEvent).IsAssignableFrom(f.FieldType)) continue;
                    var value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    f.SetValue(to, value);
                }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
}
