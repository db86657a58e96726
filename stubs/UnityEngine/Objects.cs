// Stand-in for the engine's object model: Object, GameObject, Component, Transform, Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);

        /// <summary>Takes effect at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.ScheduleDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the hierarchy, so a child carries its whole tree along; Unity
            // applies this only to root objects and warns when given a child.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal readonly int serial = Engine.NextSerial();
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when a tag that is not defined
        /// in its tag list is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            Attach(t);
            Engine.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            var before = Engine.ActiveSet(this);
            activeSelfField = value;
            Engine.ActivityChanged(before, this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Cloner.Create(type);
            Attach(c);
            Engine.Register(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return null;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() where T : class => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list) where T : class
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (var ch in go.transform.children.ToArray()) Collect(ch.gameObject, list);
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public GUIText guiText => GetComponent<GUIText>();
        public AudioSource audio => GetComponent<AudioSource>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Messages.Send(new[] { this }, methodName, value, value != null, options);
        public void SendMessage(string methodName, SendMessageOptions options) =>
            Messages.Send(new[] { this }, methodName, null, false, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var list = new List<GameObject>();
            for (var t = transform; t != null; t = t.parent) list.Add(t.gameObject);
            Messages.Send(list, methodName, value, value != null, options);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (var c in g.transform.children.ToArray()) Walk(c.gameObject); }
            Walk(this);
            Messages.Send(list, methodName, value, value != null, options);
        }

        /// <summary>An active object by name, or by a path such as "A/B" from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Engine.Roots())
                {
                    if (root.name != parts[0]) continue;
                    var t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                        t = t.children.FirstOrDefault(c => c.name == parts[i] && !c.destroyed);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.AllSceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() where T : class => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponentsInChildren<T>() where T : class => go.GetComponentsInChildren<T>();
        public Renderer renderer => go.renderer;
        public Collider collider => go.collider;
        public GUIText guiText => go.guiText;
        public AudioSource audio => go.audio;
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledField = true;
        internal bool awoken, started, enabledCalled;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (awoken && go.activeInHierarchy) Engine.SetEnabledState(this, value);
            }
        }
        public bool isActiveAndEnabled => enabledField && go.activeInHierarchy;
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] internal Vector3 localPositionField;
        [SerializeField] internal Quaternion localRotationField = Quaternion.identity;
        [SerializeField] internal Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value; }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }
        public Vector3 localEulerAngles { get => localRotationField.eulerAngles; set => localRotationField = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);

        public Vector3 position
        {
            get => parentField == null ? localPositionField : parentField.TransformPoint(localPositionField);
            set => localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentField;
            set
            {
                if (parentField == value) return;
                var pos = position; var rot = rotation;
                var before = Engine.ActiveSet(go);
                SetParentRaw(value);
                // Only position and rotation are put back; the local scale stays as it was, unlike
                // Unity, which also adjusts it to keep the world scale.
                position = pos; rotation = rot;
                Engine.ActivityChanged(before, go);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (parentField != null) parentField.children.Remove(this); else Engine.RemoveRoot(go);
            parentField = value;
            if (value != null) value.children.Add(this); else Engine.AddRoot(go);
        }

        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only a direct child by exact name, unlike Unity, whose Transform.Find also takes
        /// a path such as "A/B" to reach deeper children.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void Rotate(Vector3 axis, float angle) => localRotationField = localRotationField * Quaternion.AngleAxis(angle, axis);
        public void LookAt(Vector3 target) { var d = target - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d); }
    }
}
