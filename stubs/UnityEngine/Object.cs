// Stand-in for the game engine (UnityEngine): objects, game objects, components, transforms and
// behaviours. A destroyed object equals null; the lifecycle is run by Engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model: game objects with their components and transform tree,
    /// destruction, lookup, cloning and the activation calls that wake behaviours through Engine. A
    /// copy made by Instantiate is built by CopyTree, which copies each component, and then by
    /// Relink, which points the copy's fields at the copies. Activating, adding components and
    /// instantiating all wake behaviours, unless Engine is building.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        // a component's name is its game object's
        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        static GameObject Owner(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

        /// <summary>
        /// This stub destroys at once, so the object equals null on the very next line; Unity
        /// delays actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (Dead(o)) return;
            if (o is GameObject go) { go.transform.SetParent(null); go.Kill(); return; }
            Component c = (Component)o;
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            if (c is MonoBehaviour b && b.awoken) Engine.Call(b, "OnDestroy");
        }

        public static void DontDestroyOnLoad(Object o) { Owner(o).kept = true; }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.all.ToList())
            {
                T c = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (c != null) return c;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            T copy = Clone(original);
            if (!Engine.building) Engine.Awaken(Owner(copy));
            return copy;
        }

        // the copy wakes once it stands at its position
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Clone(original);
            Owner(copy).transform.position = position;
            Owner(copy).transform.rotation = rotation;
            if (!Engine.building) Engine.Awaken(Owner(copy));
            return copy;
        }

        static T Clone<T>(T original) where T : Object
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(Owner(original), null, map);
            root.name += "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().ToList()) Relink(c, map);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = go;
            go.components.Clear();
            foreach (Component c in src.components)
            {
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour b) { b.awoken = false; b.started = false; }
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform = (Transform)map[src.transform];
            go.transform.children = new List<Transform>();
            go.transform.parentT = null;
            go.transform.SetParent(parent);
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        // fields that point inside the copied tree are pointed at the copies; lists and events are
        // the copy's own
        static void Relink(Component c, Dictionary<object, object> map)
        {
            for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v == null || f.Name == "parentT" || f.Name == "children") continue;
                    if (v is Object && map.TryGetValue(v, out object to)) f.SetValue(c, to);
                    else if (v is Array a && a.GetType().GetElementType().IsSubclassOf(typeof(Object)))
                    {
                        Array n = (Array)a.Clone();
                        for (int i = 0; i < n.Length; i++) if (n.GetValue(i) != null && map.TryGetValue(n.GetValue(i), out object e)) n.SetValue(e, i);
                        f.SetValue(c, n);
                    }
                    else if (v is System.Collections.IList l && !(v is Array))
                    {
                        var n = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in l) n.Add(e != null && map.TryGetValue(e, out object m) ? m : e);
                        f.SetValue(c, n);
                    }
                    else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool active = true, kept;
        public string tag = "Untagged";
        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type t in components) if (t != typeof(RectTransform)) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only whole names are matched here; Unity's GameObject.Find treats a name containing '/'
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value && !Engine.building) Engine.Awaken(this);
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (c is MonoBehaviour b && !Engine.building && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) found.AddRange(components.OfType<T>());
            foreach (Transform t in transform.children.ToList()) found.AddRange(t.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo m = Engine.Method(b.GetType(), methodName, value == null ? 0 : 1);
                if (m == null) continue;
                var args = m.GetParameters().Select(p => p.Position == 0 && value != null
                    ? (p.ParameterType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p.ParameterType))
                    : Type.Missing).ToArray();
                Engine.Invoke(b, m, args);
            }
        }

        internal void Kill()
        {
            foreach (Transform t in transform.children.ToList()) t.gameObject.Kill();
            destroyed = true;
            all.Remove(this);
            foreach (Component c in components.ToList())
            {
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken) Engine.Call(b, "OnDestroy");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentT; } set { SetParent(value); } }

        /// <summary>
        /// worldPositionStays is ignored, and position is a plain field rather than a world
        /// position derived from the parent, so reparenting or moving a parent never moves a child
        /// in this stub, unlike Unity.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
        }

        // a path such as "a/b" goes down the children by name, inactive ones too
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = System.Numerics.Quaternion.CreateFromAxisAngle(System.Numerics.Vector3.Normalize(axis.ToNumerics()), angle * (float)Math.PI / 180f);
            position = point + Vector3.FromNumerics(System.Numerics.Vector3.Transform((position - point).ToNumerics(), q));
            rotation = new Quaternion(q * rotation.ToNumerics());
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) { return Engine.StartRoutine(this, routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((System.Collections.IEnumerator)Engine.Call(this, methodName)); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Repeat(this, methodName, time, repeatRate); }
    }

    public class Coroutine { }
}
