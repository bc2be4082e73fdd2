// Stand-in for Unity's player loop: message methods, coroutines, Destroy and scene loading, run by UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waiting;
        internal bool done;
        internal int frame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal void Stop() { done = true; }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>(), live = new HashSet<Behaviour>(), started = new HashSet<Behaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static int deferred;
        internal static string pendingScene, activeScene = "";
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); awoken.Clear(); live.Clear(); started.Clear();
            coroutines = new List<Coroutine>(); doomed.Clear();
            deferred = 0; pendingScene = null; activeScene = "";
            sceneBuilders.Clear();
        }

        internal static object Send(object target, string message, params object[] args)
        {
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
            {
                var method = type.GetMethod(message, All | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (method == null) continue;
                try
                {
                    var result = method.Invoke(target, args);
                    var routine = result as IEnumerator;
                    if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine);
                    return result;
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return null;
            }
            return null;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            if (c is Transform && go.components.Count > 0) go.components[0] = c;
            else go.components.Add(c);
        }

        internal static Component Add(GameObject go, Type type, bool required = true)
        {
            if (required) foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(req.m_Type0) == null) Add(go, req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform)
            {
                var old = go.transform;
                var t = (Transform)c;
                t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
                t.parentTransform = old.parentTransform;
                if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
                foreach (var child in old.children) { child.parentTransform = t; t.children.Add(child); }
                old.destroyed = true;
            }
            Serialization.FillDefaults(c, 0);
            Attach(go, c);
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            Refresh(c);
            return c;
        }

        internal static void RefreshTree(Transform t)
        {
            foreach (var c in t.gameObject.components.ToArray()) Refresh(c);
            foreach (var child in t.children.ToArray()) RefreshTree(child);
        }

        internal static void Refresh(Component c)
        {
            var b = c as Behaviour;
            if (b == null || deferred > 0 || b.destroyed) return;
            if (!b.gameObject.activeInHierarchy)
            {
                SetLive(b, false);
                return;
            }
            if (awoken.Add(b) && b is MonoBehaviour) Send(b, "Awake");
            SetLive(b, b.enabled && b.gameObject.activeInHierarchy);
        }

        static void SetLive(Behaviour b, bool value)
        {
            if (value ? !live.Add(b) : !live.Remove(b)) return;
            if (!(b is MonoBehaviour)) return;
            // Unity stops a script's coroutines only when its object is deactivated or the script
            // is destroyed, not when the script alone is disabled, but here disabling the
            // component stops them too.
            if (!value) StopCoroutines((MonoBehaviour)b);
            Send(b, value ? "OnEnable" : "OnDisable");
        }

        internal static bool IsLive(Behaviour b) { return live.Contains(b); }

        internal static void EndDefer()
        {
            if (--deferred > 0) return;
            foreach (var go in objects.ToArray()) foreach (var c in go.components.ToArray()) Refresh(c);
        }

        internal static void Frame()
        {
            Physics.Step();
            NextFrame.Run();
            var list = behaviours.Where(live.Contains).ToArray();
            foreach (var b in list) if (live.Contains(b) && started.Add(b)) Send(b, "Start");
            foreach (var b in list) if (live.Contains(b)) Send(b, "Update");
            StepCoroutines();
            foreach (var b in list) if (live.Contains(b)) Send(b, "LateUpdate");
            // Unity calls OnGUI several times per frame, once per GUI event such as layout and
            // repaint, but here it runs once.
            foreach (var b in list) if (live.Contains(b)) Send(b, "OnGUI");
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            DestroyDue();
            if (pendingScene == null) return;
            LoadNow();
            DestroyDue();
        }

        static void DestroyDue()
        {
            foreach (var d in doomed.ToArray())
                if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                // Unity refuses to destroy a Transform and logs an error, but this stub destroys
                // the whole GameObject instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Kill(c);
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var c in go.components.ToArray()) Kill(c);
            var parent = go.transform.parentTransform;
            if (parent != null) parent.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Kill(Component c)
        {
            var b = c as Behaviour;
            if (b != null)
            {
                SetLive(b, false);
                if (awoken.Contains(b) && b is MonoBehaviour) Send(b, "OnDestroy");
                awoken.Remove(b); started.Remove(b);
                behaviours.Remove(b as MonoBehaviour);
            }
            c.destroyed = true;
        }

        static void LoadNow()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad && !go.isAsset) DestroyNow(go);
            activeScene = name;
            Action build;
            if (!sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            deferred++;
            try { build(); }
            finally { EndDefer(); }
            SceneManagement.SceneManager.RaiseLoaded(name);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.isActiveAndEnabled)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (co.owner == owner) co.done = true;
        }

        internal static IEnumerator InvokeLater(MonoBehaviour owner, string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Send(owner, methodName);
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.frame != Time.frameCount && (co.waiting == null || !co.waiting())) Step(co);
            coroutines = coroutines.Where(c => !c.done).ToList();
        }

        static void Step(Coroutine co)
        {
            co.waiting = null;
            co.frame = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                // Only the types tested here get a wait, and any other yielded value, null
                // included, resumes at the next frame's coroutine step, whereas Unity gives yields
                // such as WaitForEndOfFrame and WaitForFixedUpdate their own timing.
                if (y is WaitForSeconds)
                {
                    var until = Time.time + ((WaitForSeconds)y).seconds;
                    co.waiting = () => Time.time < until;
                }
                else if (y is Coroutine) { var other = (Coroutine)y; co.waiting = () => !other.done; }
                else if (y is AsyncOperation) { var op = (AsyncOperation)y; co.waiting = () => !op.isDone; }
                else if (y is WWW) { var www = (WWW)y; co.waiting = () => !www.isDone; }
                else if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                return;
            }
        }

        internal static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        internal static Object Clone(Object original)
        {
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            deferred++;
            try
            {
                var copy = CloneTree(sourceGo.transform, map);
                copy.gameObject.name = sourceGo.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component) Serialization.CopyFields(pair.Key, pair.Value, map);
                return (Object)map[original];
            }
            finally { EndDefer(); }
        }

        static Transform CloneTree(Transform source, Dictionary<object, object> map)
        {
            var sgo = source.gameObject;
            var go = new GameObject(sgo.name) { layer = sgo.layer, tag = sgo.tag };
            go.activeSelfFlag = sgo.activeSelfFlag;
            map[sgo] = go;
            foreach (var c in sgo.components)
            {
                map[c] = c.GetType() == typeof(Transform) ? go.transform : Add(go, c.GetType(), false);
            }
            var t = go.transform;
            t.localPosition = source.localPosition; t.localRotation = source.localRotation; t.localScale = source.localScale;
            foreach (var child in source.children) CloneTree(child, map).SetParent(t, false);
            return t;
        }
    }
}
