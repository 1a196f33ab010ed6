// Stand-in for Unity: the player loop (lifecycle messages, coroutines, fixed steps, destroys, scene loads) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Unscaled seconds that one frame lasts: frames are fixed so runs repeat. 30 frames a second, or the
        /// rate the GAME_FPS environment variable sets (a slower or faster device), read again on Reset.
        /// </summary>
        public static float FrameTime { get; private set; } = ReadFrameTime();

        static float ReadFrameTime()
        {
            // Frame length is fixed, unlike Unity, where each frame lasts as long as it really
            // took. The default is 1/30 s; GAME_FPS=60 gives 1/60 s. A missing, unparsable, zero
            // or negative value falls back to 1/30 s.
            return float.TryParse(Environment.GetEnvironmentVariable("GAME_FPS"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float fps) && fps > 0 ? 1f / fps : 1f / 30f;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        internal static bool inFixedStep;

        /// <summary>Raised at the end of each frame.</summary>
        public static event Action FrameEnd;

        public static bool QuitRequested { get; internal set; }

        /// <summary>A prefab: a GameObject outside every scene, which Instantiate copies into the active scene.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name, false, false) { isAsset = true };
            objects.Add(go);
            return go;
        }

        /// <summary>Components of type T on live GameObjects that are active in the scene.</summary>
        public static IEnumerable<T> Live<T>()
        {
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is T t && !c.destroyed) yield return t;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject)) return objects.Where(g => g.activeInHierarchy).ToList();
            return Live<Component>().Where(type.IsInstanceOfType).Cast<Object>().ToList();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (!go.InScene) return;
            foreach (var c in go.components)
                if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        /// <summary>Awake and OnEnable for a new object, unless a scene is being built (then they come after the builder).</summary>
        internal static void AfterCreate(GameObject root)
        {
            if (building == 0 && root.activeInHierarchy) Activate(root);
        }

        internal static void Activate(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) ActivateComponent(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (building > 0 || !(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!behaviours.Contains(mb)) behaviours.Add(mb);
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy) SetEnabledState(mb, true);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (mb.enabledState) SetEnabledState(mb, false);
                mb.StopAllCoroutines();
            }
        }

        internal static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (building > 0 || mb.enabledState == on) return;
            if (on && !mb.awoken)
            {
                ActivateComponent(mb);
                return;
            }
            mb.enabledState = on;
            Call(mb, on ? "OnEnable" : "OnDisable");
        }

        // ---- messages ----
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static bool Call(object target, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        // ---- coroutines ----
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    return;
                }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.Stop();
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = y;
                c.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForFixedUpdate _: return false;
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine other: return other.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return Time.frameCount >= c.resumeFrame;
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && ready(c)) Step(c);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    go.transform.SetParentRaw(null);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.enabledState) SetEnabledState(mb, false);
                        mb.StopAllCoroutines();
                        if (mb.awoken) Call(mb, "OnDestroy");
                        behaviours.Remove(mb);
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
        }

        static void RunDestroys(bool all)
        {
            var due = pendingDestroys.Where(p => all || p.Value <= Time.time).ToList();
            foreach (var p in due)
            {
                pendingDestroys.Remove(p);
                if (!p.Key.destroyed) DestroyNow(p.Key);
            }
        }

        // ---- frames ----
        static IEnumerable<MonoBehaviour> Running()
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.enabledState && !mb.destroyed) yield return mb;
        }

        static void RunStarts()
        {
            foreach (var mb in Running().ToList())
                if (!mb.started && mb.enabledState && !mb.destroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        static void CallAll(string message)
        {
            foreach (var mb in Running())
                if (mb.enabledState && !mb.destroyed && mb.started) Call(mb, message);
        }

        /// <summary>Runs one frame: fixed steps, Update, coroutines, LateUpdate, destroys, then a pending scene load.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // The unscaled clocks and realtimeSinceStartup all advance by the same fixed frame
            // length, unlike Unity, where realtimeSinceStartup follows the wall clock.
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            Time.frameDeltaTime = FrameTime * Time.timeScale;
            Time.frameTime += Time.frameDeltaTime;
            RunStarts();
            // Unity limits how much time a frame may hand to fixed steps (Time.maximumDeltaTime);
            // this loop has no such limit and runs every step that fits. For example, with
            // timeScale 10 and a 1/30 s frame, one frame advances 1/3 s, which is about 16
            // FixedUpdate and physics steps of 0.02 s. The 1e-5 slack keeps float rounding from
            // dropping a step that lands exactly on the frame time.
            while (Time.fixedDeltaTime > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                RunStarts();
                CallAll("FixedUpdate");
                Physics.Step();
                ResumeCoroutines(c => c.waitFor is WaitForFixedUpdate);
                inFixedStep = false;
            }
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(Ready);
            CallAll("LateUpdate");
            Input.EndFrame();
            ResumeCoroutines(c => c.waitFor is WaitForEndOfFrame);
            RunDestroys(false);
            FrameEnd?.Invoke();
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Runs frames for that many unscaled seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Builds a scene: objects made by the builder wake up after it, as when Unity loads a scene.</summary>
        internal static void Build(Action builder)
        {
            building++;
            try { builder(); }
            finally { building--; }
            foreach (var go in objects.ToArray())
                if (go.InScene && go.transform.parent == null && go.activeInHierarchy) Activate(go);
        }

        /// <summary>Destroys every object of the scene that is not kept with DontDestroyOnLoad (all of them when everything).</summary>
        internal static void ClearScene(bool everything)
        {
            foreach (var go in objects.ToArray())
                if (go.InScene && go.transform.parent == null && (everything || !go.dontDestroyOnLoad)) DestroyNow(go);
            if (everything)
            {
                foreach (var go in objects.ToArray()) DestroyNow(go);
                pendingDestroys.Clear();
            }
            else pendingDestroys.RemoveAll(p => p.Key.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        /// <summary>Back to a new start: no objects, time zero, no scene loaded (tests).</summary>
        public static void Reset()
        {
            ClearScene(true);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            QuitRequested = false;
            FrameTime = ReadFrameTime();
            Time.Reset();
            Random.Reset();
            SceneManagement.SceneManager.ResetState();
        }
    }

    public static class Time
    {
        internal static float frameTime, frameDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float time { get { return Engine.inFixedStep ? fixedTime : frameTime; } }
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDeltaTime; } }

        internal static void Reset()
        {
            frameTime = frameDeltaTime = fixedTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
