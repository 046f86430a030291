// Stand-in only: the player loop that the host (the example, a test) calls to run frames at a fixed deltaTime, and the scene it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal class Invocation { public string methodName; public double due; public float rate; }

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Object> assets = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<KeyValuePair<int, Action>> scheduled = new List<KeyValuePair<int, Action>>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static bool quitSent;

        /// <summary>Seconds each frame advances the clock (1/60 s unless set).</summary>
        public static float DeltaTime { get; set; } = 1f / 60f;

        /// <summary>Set by Application.Quit; the host stops running frames.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Raised by Reset, so that other stand-ins clear their state.</summary>
        public static event Action Resetting;

        /// <summary>Raised at the start of each frame, before Start and Update.</summary>
        public static event Action FrameStarting;

        /// <summary>Destroys the scene and clears time, PlayerPrefs and remote settings.</summary>
        public static void Reset()
        {
            // Objects that OnDestroy handlers create meanwhile (a singleton asked for again) go too.
            for (var roots = Roots(); roots.Count > 0; roots = Roots()) foreach (var go in roots) DestroyNow(go);
            foreach (var asset in assets.ToArray()) DestroyNow(asset);
            gameObjects.Clear();
            assets.Clear();
            pendingDestroys.Clear();
            scheduled.Clear();
            Time.Reset();
            PlayerPrefs.DeleteAll();
            RemoteSettings.Reset();
            QuitRequested = false;
            quitSent = false;
            DeltaTime = 1f / 60f;
            // Seed 0 makes each reset repeat the same random numbers; Unity's player seeds
            // differently on each launch.
            Random.InitState(0);
            Resetting?.Invoke();
        }

        /// <summary>Runs an action on the main thread a number of frames from now (0: at the start of the next frame).</summary>
        public static void After(int frames, Action action)
        {
            scheduled.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(frames, 1), action));
        }

        public static void RunFrames(int count)
        {
            for (var i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / DeltaTime - 1e-4));
        }

        /// <summary>Runs frames until the condition holds; false when the time ran out or the game quit first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            var end = Time.unscaledTimeAsDouble + maxSeconds;
            while (!condition())
            {
                if (QuitRequested || Time.unscaledTimeAsDouble >= end) return false;
                RunFrame();
            }
            return true;
        }

        public static void RunFrame()
        {
            // Every frame advances by the same DeltaTime, whereas Unity's deltaTime follows the
            // real length of each frame.
            Time.Advance(DeltaTime);
            foreach (var s in scheduled.Where(s => s.Key <= Time.frameCount).ToArray())
            {
                scheduled.Remove(s);
                Guard(s.Value);
            }
            // The first fetch answers once the first scene (loaded at the start of frame 1) is awake.
            if (Time.frameCount == 1) RemoteSettings.FetchOnStart();
            FrameStarting?.Invoke();
            // Unity also sends FixedUpdate on its own fixed timestep; this loop sends only Start,
            // Update, LateUpdate and OnGUI.
            foreach (var b in Behaviours().Where(b => !b.started && b.awoken && b.isActiveAndEnabled))
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                var start = Find(b.GetType(), "Start");
                if (start != null && Invoke(b, start, null) is IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (var b in Behaviours().Where(b => b.started)) if (b.isActiveAndEnabled) Send(b, "Update");
            foreach (var b in Behaviours()) RunInvocations(b);
            foreach (var b in Behaviours()) RunCoroutines(b, false);
            foreach (var b in Behaviours().Where(b => b.started)) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            // OnGUI goes once a frame here; Unity calls it at least twice a frame, for layout and
            // for repaint.
            foreach (var b in Behaviours().Where(b => b.started)) if (b.isActiveAndEnabled) Send(b, "OnGUI");
            foreach (var b in Behaviours()) RunCoroutines(b, true);
            // A Destroy with no delay lands only here, after OnGUI and the end-of-frame
            // coroutines; Unity destroys before rendering, so ahead of both.
            foreach (var d in pendingDestroys.Where(d => d.Value <= Time.timeAsDouble + 1e-6).ToArray())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.Key);
            }
            // Quit ends nothing here: OnApplicationQuit goes out once at the end of the frame, and
            // RunFrames and RunUntil then run no further frames.
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                foreach (var b in Behaviours()) Send(b, "OnApplicationQuit");
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false): the behaviours of active objects hear, as from the player,
        /// OnApplicationFocus(false) then OnApplicationPause(true), or OnApplicationPause(false) then OnApplicationFocus(true).</summary>
        public static void Pause(bool paused)
        {
            foreach (var message in paused ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" })
                foreach (var b in Behaviours()) if (b.gameObject.activeInHierarchy) Send(b, message, message == "OnApplicationPause" ? paused : !paused);
        }

        private static void RunInvocations(MonoBehaviour b)
        {
            foreach (var inv in b.invocations.ToArray())
            {
                if (b.destroyed || inv.due > Time.timeAsDouble + 1e-6) continue;
                if (inv.rate > 0f) inv.due += inv.rate;
                else b.invocations.Remove(inv);
                Call(b, inv.methodName, null);
            }
        }

        private static void RunCoroutines(MonoBehaviour b, bool endOfFrame)
        {
            foreach (var c in b.coroutines.ToArray())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
                if (c.done || (c.lastFrame == Time.frameCount && !endOfFrame)) continue;
                if (!Ready(c, endOfFrame)) continue;
                Step(c);
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds s) return Time.timeAsDouble + 1e-6 >= c.due;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            if (w is Coroutine child) return child.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            bool moved;
            try
            {
                moved = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
            }
            if (!moved || c.done)
            {
                c.Stop();
                return;
            }
            var w = c.routine.Current;
            if (w is IEnumerator nested) w = c.owner.StartCoroutine(nested);
            if (w is WaitForSeconds s) c.due = Time.timeAsDouble + s.seconds;
            c.wait = w;
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void Register(Object asset) { if (!assets.Contains(asset)) assets.Add(asset); }

        internal static void Added(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && b.enabled && c.awoken) Send(c, "OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                SendDestroy(go);
                go.transform.AttachTo(null);
                return;
            }
            if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is Behaviour b && b.isActiveAndEnabled && c.awoken) Send(c, "OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                if (c.awoken) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            Send(obj, "OnDisable");
            Send(obj, "OnDestroy");
            assets.Remove(obj);
            obj.destroyed = true;
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c.awoken) Send(c, "OnDestroy");
            foreach (Transform child in go.transform) SendDestroy(child.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            gameObjects.Remove(go);
            go.destroyed = true;
        }

        internal static IEnumerable<Object> AllObjects(bool includeInactive)
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                yield return go;
                foreach (var c in go.components.ToArray()) yield return c;
            }
            foreach (var a in assets.ToArray()) yield return a;
        }

        internal static GameObject[] AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToArray(); }
        internal static List<GameObject> Roots() { return gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList(); }
        private static MonoBehaviour[] Behaviours() { return gameObjects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().ToArray(); }

        /// <summary>Sends a Unity message (found by name, private ones too) to a behaviour or asset; false when it has no such method.</summary>
        internal static bool Send(Object target, string message, object arg = null)
        {
            if (!(target is MonoBehaviour) && !(target is ScriptableObject)) return false;
            var method = Find(target.GetType(), message);
            if (method == null) return false;
            Invoke(target, method, arg);
            return true;
        }

        internal static object Call(Object target, string method, object arg)
        {
            var m = Find(target.GetType(), method);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return null;
            }
            return Invoke(target, m, arg);
        }

        private static object Invoke(Object target, MethodInfo method, object arg)
        {
            try
            {
                var ps = method.GetParameters();
                return method.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            var key = type.AssemblyQualifiedName + ":" + name;
            if (messages.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            messages[key] = found;
            return found;
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
