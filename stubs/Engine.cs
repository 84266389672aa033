// Stands in for Unity's player loop: the frame loop, the life-cycle callbacks in edit and play mode,
// coroutines, the main-thread SynchronizationContext, end-of-frame destroys and scene loading.
// Engine is stand-in-only API, called by the player and the tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction { internal Engine.Run run; }

    public static class Engine
    {
        internal sealed class Run
        {
            public MonoBehaviour owner; public IEnumerator root; public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new();
            public object wait; public float resumeAt; public int frame; public bool done;
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            /// <summary>
            /// Send runs the callback at once on the calling thread in this stub; Unity's context,
            /// called from another thread, queues the callback for the main thread and waits.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
                    Guard(() => w.Item1(w.Item2));
            }
        }

        static readonly List<GameObject> objects = new();
        static readonly List<Run> runs = new();
        static readonly List<(Object obj, float due)> destroys = new();
        static readonly Dictionary<string, Action> scenes = new();
        static readonly List<(string key, bool additive, Action<Exception> done)> sceneLoads = new();
        static readonly Dictionary<(Type, string), MethodInfo> callbacks = new();
        static MainThreadContext context = new();

        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = "";

        /// <summary>Clears every object, scene and timer and installs the main-thread context on this thread.</summary>
        public static void Reset()
        {
            foreach (var c in objects.SelectMany(g => g.AllComponents().Append<Object>(g)).ToList()) c.m_Destroyed = true;
            objects.Clear(); runs.Clear(); destroys.Clear(); scenes.Clear(); sceneLoads.Clear();
            DG.Tweening.DOTween.Clear(); AddressableAssets.Addressables.Reset(); QuitRequested = false; ActiveScene = "";
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Application.isPlaying = false;
            Input.EndFrame();
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void RegisterScene(string key, Action build) => scenes[key] = build;

        /// <summary>Marks a hierarchy as an asset (a prefab): it is not in any scene and gets no callbacks.</summary>
        public static GameObject MarkAsset(GameObject go)
        {
            foreach (var g in Subtree(go, false)) g.isAsset = true;
            return go;
        }

        /// <summary>Root objects of the loaded scenes, those kept by DontDestroyOnLoad included.</summary>
        public static IEnumerable<GameObject> Roots => objects.Where(g => !g.isAsset && !g.m_Destroyed && g.transform.parent == null).ToList();

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            if (activeOnly && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var g in Subtree(c.gameObject, activeOnly)) yield return g;
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go, bool activeOnly) =>
            Subtree(go, activeOnly).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        /// <summary>Calls a callback found by name, whatever its access, as Unity does; exceptions are logged.</summary>
        internal static void Call(object target, string method)
        {
            var key = (target.GetType(), method);
            if (!callbacks.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                callbacks[key] = m;
            }
            // The return value is dropped, so an IEnumerator Start only creates its enumerator
            // here; Unity runs such a Start as a coroutine.
            if (m != null) Guard(() => m.Invoke(target, null));
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enableCalled && !mb.m_Destroyed) { mb.enableCalled = true; Call(mb, "OnEnable"); }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Call(mb, "OnDisable");
        }

        /// <summary>
        /// Life-cycle callbacks run only in play mode, and [ExecuteAlways] is ignored in this stub;
        /// Unity calls such scripts' Awake, OnEnable and Update in edit mode too.
        /// </summary>
        static bool Live(GameObject go) => Application.isPlaying && !go.isAsset;

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && Live(c.gameObject)) Wake(mb);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!Live(go)) return;
            foreach (var mb in Behaviours(go, false))
            {
                if (nowActive) Wake(mb);
                else if (!mb.gameObject.activeInHierarchy)
                {
                    Disable(mb);
                    StopCoroutines(r => r.owner == mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is not MonoBehaviour mb || !Live(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb); else Disable(mb);
        }

        /// <summary>Wakes the given new scene objects: Awake and OnEnable for each active behaviour.</summary>
        internal static void WakeAll(IEnumerable<GameObject> roots)
        {
            foreach (var root in roots)
                foreach (var mb in Behaviours(root, true)) Wake(mb);
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is not null) destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go, false).ToList();
                if (Live(go))
                {
                    var mbs = all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
                    foreach (var mb in mbs) Disable(mb);
                    foreach (var mb in mbs.Where(m => m.awoken)) Call(mb, "OnDestroy");
                }
                go.transform.m_Parent?.children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.AllComponents()) c.m_Destroyed = true;
                    objects.Remove(g);
                }
                StopCoroutines(r => r.owner.m_Destroyed);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && Live(c.gameObject))
                {
                    Disable(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.m_Destroyed = true;
                StopCoroutines(r => r.owner == c);
            }
            else
            {
                if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
                obj.m_Destroyed = true;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var run = new Run { owner = owner, root = routine, handle = new Coroutine() };
            run.handle.run = run;
            run.stack.Push(routine);
            runs.Add(run);
            Step(run);
            return run.handle;
        }

        internal static void StopCoroutines(Func<Run, bool> which)
        {
            foreach (var r in runs.Where(which).ToList()) { r.done = true; runs.Remove(r); }
        }

        static void Step(Run run)
        {
            run.frame = Time.frameCount;
            run.wait = null;
            while (!run.done)
            {
                var top = run.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; run.stack.Clear(); }
                if (!moved)
                {
                    if (run.stack.Count > 0) run.stack.Pop();
                    if (run.stack.Count == 0) { run.done = true; runs.Remove(run); }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { run.stack.Push(nested); continue; }
                run.wait = y;
                if (y is WaitForSeconds w) run.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Run r, bool endOfFrame) => r.wait switch
        {
            WaitForEndOfFrame => endOfFrame,
            _ when endOfFrame => false,
            null => r.frame < Time.frameCount,
            WaitForSeconds => Time.time >= r.resumeAt,
            Coroutine c => c.run == null || c.run.done,
            AsyncOperation op => op.isDone,
            _ => r.frame < Time.frameCount,
        };

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var r in runs.ToList())
                if (!r.done && Ready(r, endOfFrame)) Step(r);
        }

        // ---- the frame ----

        /// <summary>Advances one frame: posted work, Start and Update, coroutines, tweens, end of frame,
        /// destroys that are due and pending scene loads.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            context.Drain();
            // Only Start and Update are called each frame here; FixedUpdate, LateUpdate and OnGUI
            // never run in this stub.
            var live = Roots.SelectMany(r => Behaviours(r, true)).ToList();
            foreach (var mb in live)
                if (!mb.started && mb.isActiveAndEnabled && !mb.m_Destroyed) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in live)
                if (mb.started && mb.isActiveAndEnabled && !mb.m_Destroyed) Call(mb, "Update");
            StepCoroutines(false);
            Guard(() => DG.Tweening.DOTween.Update(deltaTime));
            Guard(AddressableAssets.Addressables.Tick);
            StepCoroutines(true);
            // Due destroys run after the WaitForEndOfFrame coroutines here; Unity destroys after
            // the Update loop and before rendering, so its end-of-frame coroutines already find
            // those objects gone.
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (var load in sceneLoads.ToList())
            {
                sceneLoads.Remove(load);
                Exception error = null;
                try { BuildScene(load.key, load.additive); } catch (Exception e) { error = e; }
                load.done(error);
            }
            Input.EndFrame();
        }

        /// <summary>Queues a scene load for the end of this frame; done gets null or the failure.</summary>
        public static void LoadScene(string key, bool additive, Action<Exception> done)
        {
            if (!scenes.ContainsKey(key))
            {
                done(new InvalidOperationException($"Unknown scene key '{key}'."));
                return;
            }
            sceneLoads.Add((key, additive, done));
        }

        /// <summary>Single mode destroys every scene root not kept; the scene is built in edit mode, then each
        /// component's OnValidate runs, then play mode wakes the new objects.</summary>
        static void BuildScene(string key, bool additive)
        {
            if (!additive)
                foreach (var root in Roots.Where(r => !r.dontDestroy)) DestroyNow(root);
            var before = new HashSet<GameObject>(objects);
            bool playing = Application.isPlaying;
            Application.isPlaying = false;
            try
            {
                scenes[key]();
                // OnValidate runs on every scene load here, as in the editor; a Unity player build
                // never calls OnValidate.
                foreach (var c in objects.Where(g => !before.Contains(g)).ToList().SelectMany(g => g.components).ToList())
                    Call(c, "OnValidate");
            }
            finally { Application.isPlaying = playing; }
            ActiveScene = key;
            if (playing) WakeAll(objects.Where(g => !before.Contains(g) && !g.isAsset && g.transform.parent == null).ToList());
        }

        /// <summary>Loads an asset as Unity does: its serialized fields are filled first, then Awake and OnEnable run.</summary>
        public static T LoadAsset<T>(string name, Action<T> fill) where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            fill(asset);
            Call(asset, "Awake");
            Call(asset, "OnEnable");
            return asset;
        }

        /// <summary>Enters play mode: wakes every scene object present.</summary>
        public static void Play()
        {
            Application.isPlaying = true;
            WakeAll(Roots);
        }
    }
}
