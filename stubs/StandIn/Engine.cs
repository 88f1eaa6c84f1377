// Stand-in for the Unity engine's player loop: objects and scenes, message dispatch by reflection,
// frames with simulated time, coroutines, Invoke, Destroy, scene loading and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public class SceneData
    {
        public string name;
        public int handle;
        public bool loaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public static class Engine
    {
        /// <summary>Simulated seconds per frame.</summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>Builders of the scenes by name, registered by the player.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by the game's code inside a message, coroutine or callback.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Receives each log line as it is written (the player prints them).</summary>
        public static Action<string> Echo;
        public static bool QuitRequested;
        /// <summary>Runs once per frame after Update (LeanTween, Animator clips).</summary>
        public static event Action Tick;
        /// <summary>Runs when the engine is reset (stand-ins clear their state).</summary>
        public static event Action Resetting;

        internal static float time, unscaledTime, sceneLoadTime;
        internal static int frameCount;
        internal static float timeScale = 1;
        internal static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = -1, loaded = true };
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene;
        static int sceneHandles;
        static SceneData building;
        static List<GameObject> buildCreated;
        internal static int suppress;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Action> later = new List<Action>();
        static readonly List<(UnityEngine.Object obj, float at)> destroyQueue = new List<(UnityEngine.Object, float)>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        public static float Time => time;

        public static void Reset()
        {
            foreach (var go in objects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); later.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); loads.Clear();
            scenes.Clear(); dontDestroy.roots.Clear(); activeScene = null; building = null; suppress = 0;
            Log.Clear(); Errors.Clear(); QuitRequested = false;
            time = unscaledTime = 0; frameCount = 0; timeScale = 1;
            PlayerPrefs.Reload();
            Input.Reset();
            Resetting?.Invoke();
        }

        public static void Write(string line)
        {
            Log.Add(line);
            Echo?.Invoke(line);
        }

        internal static void Error(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Write("Exception: " + e);
        }

        /// <summary>Runs an action of the game the way the engine runs a callback: an exception is logged, not thrown.</summary>
        /// <summary>Runs an action on the next frame (answers of the store and other outside services).</summary>
        public static void Later(Action a) => later.Add(a);

        public static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Error(e); }
        }

        // ---------- objects and scenes ----------

        internal static IEnumerable<GameObject> AllObjects() => objects.Where(o => !o.destroyed).ToList();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            buildCreated?.Add(go);
            var scene = building ?? activeScene;
            if (scene == null) { scene = NewScene("Untitled"); activeScene = scene; scene.loaded = true; }
            Root(go, scene);
        }

        internal static void RegisterClone(GameObject go)
        {
            objects.Add(go);
            buildCreated?.Add(go);
            foreach (var c in go.components) if (c is Behaviour b) behaviours.Add(b);
        }

        internal static void Root(GameObject go, SceneData scene)
        {
            SetScene(go, scene);
            if (scene != null && !scene.roots.Contains(go)) scene.roots.Add(go);
        }

        internal static void Unroot(GameObject go) => go.sceneData?.roots.Remove(go);

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (var c in go.transform.children) SetScene(c.gameObject, scene);
        }

        internal static int RootIndex(GameObject go) => go.sceneData == null ? 0 : go.sceneData.roots.IndexOf(go);

        static SceneData NewScene(string name)
        {
            var s = new SceneData { name = name, handle = ++sceneHandles };
            scenes.Add(s);
            return s;
        }

        /// <summary>Makes a prefab: an object outside every scene that is never active in the hierarchy.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            Unroot(go);
            go.sceneData = null;
            go.isAsset = true;
            return go;
        }

        internal static void DontDestroyOnLoad(UnityEngine.Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go = go.transform.root.gameObject;
            if (go.sceneData == dontDestroy) return;
            Unroot(go);
            Root(go, dontDestroy);
        }

        /// <summary>Loads a scene at once (the player's first scene).</summary>
        public static void LoadSceneNow(string name, bool additive = false)
        {
            if (!Scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (!additive)
                foreach (var s in scenes.ToList()) UnloadNow(s);
            var scene = NewScene(name);
            if (!additive || activeScene == null) activeScene = scene;
            if (!additive) sceneLoadTime = time;
            building = scene;
            buildCreated = new List<GameObject>();
            suppress++;
            var created = buildCreated;
            try
            {
                builder();
                Autofill.Fill(created, scene);
            }
            finally
            {
                suppress--;
                building = null;
                buildCreated = null;
            }
            scene.loaded = true;
            Write("[scene] " + name + " loaded" + (additive ? " (additive)" : ""));
            foreach (var root in scene.roots.ToList()) if (root.activeSelf) Activate(root);
        }

        internal static void UnloadNow(SceneData scene)
        {
            foreach (var root in scene.roots.ToList()) DestroyNow(root);
            scene.loaded = false;
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.FirstOrDefault();
        }

        internal static bool SetActiveScene(string name)
        {
            var s = FindScene(name);
            if (s == null || !s.loaded) return false;
            activeScene = s;
            return true;
        }

        internal static SceneData FindScene(string name) => scenes.FirstOrDefault(s => s.name == name);
        internal static IList<SceneData> LoadedScenes => scenes;

        // ---------- messages ----------

        internal static object Call(Component c, string message, params object[] args)
        {
            var m = Messages.Find(c.GetType(), message);
            if (m == null) return null;
            object result = null;
            try
            {
                result = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (Exception e) { Error(e); return null; }
            if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            return result;
        }

        /// <summary>Sends a message (OnApplicationFocus, OnApplicationPause, OnApplicationQuit) to every active behaviour.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (var b in behaviours.ToList())
                if (!b.destroyed && b.isActiveAndEnabled) Call(b, message, args);
        }

        internal static void SendMessage(GameObject go, string message)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Call(c, message);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
            if (suppress == 0 && c is Behaviour b2 && c.gameObject.activeInHierarchy) AwakeAndEnable(b2);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (suppress > 0) return;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToList())
            {
                if (!go.activeInHierarchy) return;
                if (c is Behaviour b && !c.destroyed) AwakeAndEnable(b);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        static void AwakeAndEnable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledValue && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
                b.Enabled();
                if (b is MonoBehaviour m && !m.started) pendingStart.Add(m);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c is Behaviour b) Disable(b, true);
            foreach (var child in go.transform.children.ToList()) Deactivate(child.gameObject);
        }

        static void Disable(Behaviour b, bool stopCoroutines)
        {
            if (stopCoroutines && b is MonoBehaviour m) StopAllCoroutines(m);
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (suppress > 0 || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabledValue) AwakeAndEnable(b);
            else Disable(b, false);
        }

        // ---------- destroy ----------

        internal static void Destroy(UnityEngine.Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroyQueue.Add((obj, time + delay));
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                SendDestroy(go);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                else Unroot(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b) Disable(b, true);
                if (c is Behaviour b2 && b2.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is Behaviour b3) behaviours.Remove(b3);
            }
            else obj.destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c is Behaviour b && b.awoken && !c.destroyed) Call(c, "OnDestroy");
            foreach (var child in go.transform.children.ToList()) SendDestroy(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is Behaviour b) behaviours.Remove(b);
                if (c is MonoBehaviour m) StopAllCoroutines(m);
            }
        }

        // ---------- coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = frameCount;
            co.kind = Coroutine.Wait.Frame;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Error(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case null: co.kind = Coroutine.Wait.Frame; return;
                    case WaitForSeconds w: co.kind = Coroutine.Wait.Seconds; co.until = time + w.seconds; return;
                    case WaitForEndOfFrame _: co.kind = Coroutine.Wait.EndOfFrame; return;
                    case Coroutine inner: co.kind = Coroutine.Wait.Other; co.waitFor = inner; return;
                    case CustomYieldInstruction cy: co.kind = Coroutine.Wait.Other; co.waitFor = cy; return;
                    case AsyncOperation op: co.kind = Coroutine.Wait.Other; co.waitFor = op; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: co.kind = Coroutine.Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.kind)
            {
                case Coroutine.Wait.Frame: return co.lastFrame < frameCount;
                case Coroutine.Wait.Seconds: return time >= co.until;
                case Coroutine.Wait.Other:
                    switch (co.waitFor)
                    {
                        case Coroutine c: return c.done;
                        case CustomYieldInstruction cy: return !cy.keepWaiting;
                        case AsyncOperation op: return op.isDone;
                    }
                    return true;
            }
            return false;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == owner) Finish(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && c.routine == routine).ToList()) Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner).ToList()) Finish(co);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, time + delay));
        internal static void CancelInvoke(MonoBehaviour target, string method) => invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour target, string method) => invokes.Any(i => i.target == target && i.method == method);

        // ---------- frames ----------

        public static void Frame()
        {
            frameCount++;
            time += FrameTime * timeScale;
            unscaledTime += FrameTime;

            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var m in batch)
                    if (!m.destroyed && !m.started && m.enabledCalled) { m.started = true; Call(m, "Start"); }
            }

            foreach (var b in behaviours.ToList())
                if (b is MonoBehaviour m && m.started && m.enabledCalled && !m.destroyed) Call(m, "Update");

            foreach (var inv in invokes.Where(i => i.at <= time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.target.destroyed) Call(inv.target, inv.method);
            }

            foreach (var co in coroutines.ToList())
                if (!co.done && co.kind != Coroutine.Wait.EndOfFrame && Ready(co)) Step(co);

            try { Tick?.Invoke(); } catch (Exception e) { Error(e); }
            var due = later.ToList();
            later.Clear();
            foreach (var a in due) Guard(a);

            foreach (var co in coroutines.ToList())
                if (!co.done && co.kind == Coroutine.Wait.EndOfFrame) Step(co);

            foreach (var d in destroyQueue.Where(d => d.at <= time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }

            foreach (var op in loads.ToList())
            {
                if (op.progress < 0.9f) { op.progress = 0.9f; break; }
                if (!op.allowSceneActivation) break;
                loads.Remove(op);
                op.Complete();
            }

            PlayerPrefs.Flush();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameTime));

        /// <summary>Runs frames until the condition holds or the simulated seconds run out; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10)
        {
            float end = time + maxSeconds;
            while (!condition())
            {
                if (time >= end || QuitRequested) return false;
                Frame();
            }
            return true;
        }
    }
}
