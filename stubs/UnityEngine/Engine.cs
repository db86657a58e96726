// Stand-in for the engine's player loop: lifecycle, coroutines, messages, cloning, scene loading,
// with a small host-side API (Engine.*) to register scenes and prefabs, feed input and step frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        internal object waitingOn;
        internal float resumeTime;
        internal long yieldFrame;
        internal bool yieldedInEndPhase;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Messages.Find(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var result = Messages.Invoke(this, m, value, value != null);
            return result is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
    }

    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static int serial;
        static int loading;
        static string pendingScene;

        public static long Frame { get; private set; }
        public static string SceneName { get; private set; }
        public static int SceneIndex { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>Output of the engine's log and of host messages.</summary>
        public static Action<string> Output = Console.WriteLine;

        internal static int NextSerial() => ++serial;

        // ---- host API ----
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; if (!sceneOrder.Contains(name)) sceneOrder.Add(name); }
        public static void RegisterPrefab(string path, GameObject prefab) { MakeAsset(prefab); prefabs[path] = prefab; }
        /// <summary>Takes an object out of the scene: it becomes an asset that is only cloned.</summary>
        public static GameObject MakeAsset(GameObject go) { go.isAsset = true; RemoveRoot(go); return go; }
        public static void LoadFirstScene() { Application.LoadLevel(0); LoadPendingScene(); }
        public static void SetTouches(params Touch[] touches) => Input.touches = touches;
        public static void SetKeys(IEnumerable<KeyCode> held) => Input.SetHeld(held);

        /// <summary>Clears the whole world and every registration (for a fresh start in the same process).</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear();
            sceneBuilders.Clear(); sceneOrder.Clear(); prefabs.Clear(); Physics.Reset();
            pendingScene = null; SceneName = null; QuitRequested = false; Frame = 0;
            Time.Reset(); Input.Reset(); AudioSource.played.Clear(); Application.openedURLs.Clear(); Application.targetFrameRate = -1; Random.seed = 1;
        }

        public static void Step()
        {
            Frame++;
            Input.BeginFrame();
            Physics.Step();
            RunStarts();
            Each("Update");
            RunCoroutines(false);
            RunStarts();
            Each("LateUpdate");
            RunStarts();
            RunCoroutines(true);
            ProcessDestroys();
            LoadPendingScene();
            Time.Advance();
        }

        public static void Broadcast(string message) => Each(message);

        // ---- scene ----
        internal static void RequestScene(string name)
        {
            if (!sceneBuilders.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            pendingScene = name;
        }
        internal static string SceneAt(int index) => index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null;

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            var name = pendingScene; pendingScene = null;
            foreach (var r in roots.ToArray()) if (!r.keepOnLoad) DestroyNow(r);
            coroutines.RemoveAll(c => c.done);
            SceneName = name; SceneIndex = sceneOrder.IndexOf(name);
            Build(sceneBuilders[name]);
        }

        /// <summary>Runs a builder with Awake held back, then wakes every active object it made.</summary>
        public static void Build(Action build)
        {
            int first = serial;
            loading++;
            try { build(); }
            finally { loading--; }
            foreach (var go in AllSceneObjects().Where(g => g.serial > first).OrderBy(g => g.serial).ToList())
                if (go.activeInHierarchy) Wake(go);
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        public static IEnumerable<GameObject> Roots() => roots.Where(r => !r.destroyed && !r.isAsset).ToList();
        public static IEnumerable<GameObject> AllSceneObjects()
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (var c in g.transform.children) Walk(c.gameObject); }
            foreach (var r in Roots()) Walk(r);
            return list.Where(g => !g.destroyed);
        }

        // ---- lifecycle ----
        internal static void Register(Component c)
        {
            if (c is Collider col) Physics.colliders.Add(col);
            if (c is not Behaviour b) return;
            behaviours.Add(b);
            if (loading == 0 && c.go.InScene && c.go.activeInHierarchy) Awaken(b);
        }

        static void Wake(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is Behaviour b && !b.destroyed && go.activeInHierarchy) Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Messages.Call(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy) { b.enabledCalled = true; Messages.Call(b, "OnEnable"); }
        }

        internal static void SetEnabledState(Behaviour b, bool on)
        {
            if (on && !b.enabledCalled) { b.enabledCalled = true; Messages.Call(b, "OnEnable"); }
            else if (!on && b.enabledCalled) { b.enabledCalled = false; Messages.Call(b, "OnDisable"); }
        }

        internal static HashSet<GameObject> ActiveSet(GameObject go)
        {
            var set = new HashSet<GameObject>();
            void Walk(GameObject g) { if (g.activeInHierarchy) set.Add(g); foreach (var c in g.transform.children) Walk(c.gameObject); }
            Walk(go);
            return set;
        }

        internal static void ActivityChanged(HashSet<GameObject> before, GameObject go)
        {
            if (!go.InScene) return;
            var after = ActiveSet(go);
            foreach (var g in before.Where(g => !after.Contains(g)).OrderBy(g => g.serial))
            {
                coroutines.ForEach(c => { if (c.owner.go == g) c.done = true; });
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.enabledCalled) { b.enabledCalled = false; Messages.Call(b, "OnDisable"); }
            }
            if (loading > 0) return;
            foreach (var g in after.Where(g => !before.Contains(g)).OrderBy(g => g.serial)) Wake(g);
        }

        static bool Live(Behaviour b) => !b.destroyed && b.enabled && b.awoken && b.go.InScene && b.go.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.started && Live(b)) { b.started = true; Messages.Call(b, "Start"); }
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray()) if (b.started && Live(b)) Messages.Call(b, message);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co, false);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var c in coroutines) if (c.owner == owner && (name == null || c.methodName == name)) c.done = true;
        }

        static void Advance(Coroutine co, bool endPhase)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; break; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = y;
                co.yieldFrame = Frame;
                co.yieldedInEndPhase = endPhase;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                break;
            }
        }

        static bool Ready(Coroutine co, bool endPhase)
        {
            switch (co.waitingOn)
            {
                case WaitForEndOfFrame _: return endPhase && (co.yieldFrame < Frame || !co.yieldedInEndPhase);
                case Coroutine child: return child.done;
                case WaitForSeconds _: return !endPhase && co.yieldFrame < Frame && Time.time >= co.resumeTime - 1e-5f;
                // Any other yielded value resumes on the first later frame after Update, whatever
                // it is; Unity instead holds an AsyncOperation or a WWW until its work completes.
                default: return !endPhase && co.yieldFrame < Frame;
            }
        }

        static void RunCoroutines(bool endPhase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co, endPhase)) Advance(co, endPhase);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

        static void ProcessDestroys()
        {
            var due = destroys.Where(d => d.time <= Time.time + 1e-6f).ToList();
            destroys.RemoveAll(d => due.Contains(d));
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                void Walk(GameObject g) { all.Add(g); foreach (var c in g.transform.children) Walk(c.gameObject); }
                Walk(go);
                foreach (var g in all) foreach (var c in g.components.ToArray()) DestroyComponent(c);
                if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
                RemoveRoot(go);
                foreach (var g in all) g.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses with an error and leaves the object in place.
                if (c is Transform) { DestroyNow(c.go); return; }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.enabledCalled) { b.enabledCalled = false; Messages.Call(b, "OnDisable"); }
                if (b.awoken) Messages.Call(b, "OnDestroy");
                behaviours.Remove(b);
                foreach (var co in coroutines) if (co.owner == b) co.done = true;
            }
            if (c is Collider col) Physics.colliders.Remove(col);
            c.destroyed = true;
        }

        internal static bool Loading => loading > 0;
        internal static void BeginLoading() => loading++;
        internal static void EndLoading() => loading--;
        internal static void WakeClone(GameObject root)
        {
            foreach (var g in ActiveSet(root).OrderBy(g => g.serial)) Wake(g);
        }
    }

    /// <summary>Finds and calls script methods by name, as the engine's messages do.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo[] Methods(Type t, string name)
        {
            if (!cache.TryGetValue((t, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                    list.AddRange(k.GetMethods(Flags | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
                cache[(t, name)] = found = list.ToArray();
            }
            return found;
        }

        internal static MethodInfo Find(Type t, string name, bool hasArg)
        {
            var ms = Methods(t, name);
            return ms.FirstOrDefault(m => m.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms.FirstOrDefault();
        }

        internal static object Invoke(object target, MethodInfo m, object value, bool hasArg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                // With no argument sent, a one-parameter method still runs here, given the
                // parameter's default, or zero or null; Unity instead logs that the function
                // requires a parameter and does not call it.
                if (hasArg) args = new[] { value };
                else args = new[] { ps[0].HasDefaultValue ? ps[0].DefaultValue : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                if (hasArg && value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                {
                    Debug.LogError("Failed to call function " + m.Name + " of class " + m.DeclaringType.Name + "\nCalling function " + m.Name + " with wrong argument type " + value.GetType().Name);
                    return null;
                }
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        /// <summary>Calls a lifecycle message; a method returning IEnumerator runs as a coroutine.</summary>
        internal static void Call(Behaviour b, string name, object value = null, bool hasArg = false)
        {
            var m = Find(b.GetType(), name, hasArg);
            if (m == null) return;
            var r = Invoke(b, m, value, hasArg);
            if (r is IEnumerator e && b is MonoBehaviour mb) Engine.StartCoroutine(mb, e, null);
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets)
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c is not MonoBehaviour mb || c.destroyed) continue;
                    var m = Find(mb.GetType(), name, hasArg);
                    if (m == null) continue;
                    received = true;
                    var r = Invoke(mb, m, value, hasArg);
                    if (r is IEnumerator e) Engine.StartCoroutine(mb, e, null);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    /// <summary>Clones hierarchies: fresh components with their serialized fields copied.</summary>
    static class Cloner
    {
        internal static object Create(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>();
            Engine.BeginLoading();
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, null, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && sc is not Transform) CopyFields(sc, (Component)pair.Value, map);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { Engine.EndLoading(); }
            if (!Engine.Loading && clone.activeInHierarchy) Engine.WakeClone(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfField = src.activeSelfField;
            if (parent != null) go.transform.SetParentRaw(parent);
            var t = go.transform; var st = src.transform;
            t.localPositionField = st.localPositionField; t.localRotationField = st.localRotationField; t.localScaleField = st.localScaleField;
            if (parent == null) { t.localPositionField = st.position; t.localRotationField = st.rotation; }
            map[src] = go; map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Create(c.GetType());
                go.Attach(nc);
                Engine.Register(nc);
                map[c] = nc;
            }
            foreach (var ch in st.children.ToArray()) CloneTree(ch.gameObject, t, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var k = src.GetType(); k != null && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields marked System.NonSerialized are still copied here, because the only
                    // fields skipped are readonly ones and non-public ones without SerializeField;
                    // Unity leaves such a field at the clone's own initial value.
                    if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map));
                }
        }

        /// <summary>
        /// A user struct marked Serializable fails this test unless its type lies in the
        /// UnityEngine namespace, so such a field keeps the clone's default; Unity copies struct
        /// fields of that kind.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(Material)
            || (t.IsValueType && t.Namespace == "UnityEngine") || t.IsArray && Serializable(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
            || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.IsClass;

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Material mat: return new Material(mat);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Copy(e, map));
                    return nl;
                // An instance of a Serializable class ends up here, whether it is held in a field,
                // a list or an array, so the original and the clone share that one object; Unity
                // gives the clone its own copy.
                default: return v;
            }
        }
    }
}
