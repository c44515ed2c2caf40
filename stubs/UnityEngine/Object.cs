// Stand-in for the game engine's UnityEngine API: Object, GameObject, Component, MonoBehaviour, Transform,
// lifecycle messages, Instantiate/Destroy, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal bool destroyed;
        internal int id = ++lastId;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.id = ++lastId;
            return o;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!(obj is null))
            {
                Host.destroys.Add(new Host.Invocation { target = obj, due = Host.time + t });
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go.transform.parent is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Life.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Life.Clone(original, parent);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keep;
        Transform t;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas Unity gives a new GameObject a plain
            // Transform.
            t = new RectTransform();
            Life.Attach(this, t);
            Host.objects.Add(this);
        }

        public Transform transform { get { return t; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (t.parent is null || t.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Life.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return t;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { r.m_Type0, r.m_Type1 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Life.Attach(this, c);
            Serialization.FillDefaults(c, 0);
            Life.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.t.children)
            {
                Collect(child.gameObject, found, includeInactive);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.objects)
            {
                // Only the object's own name is compared, so a path such as "Parent/Child" never
                // matches, while Unity's GameObject.Find walks the hierarchy when the name
                // contains '/'.
                if (!go.destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enabledCalled;
        internal int order;
        static int lastOrder;

        internal void Bind(GameObject owner)
        {
            go = owner;
            order = ++lastOrder;
        }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (awoken && go.activeInHierarchy && this is MonoBehaviour)
                {
                    if (value && !enabledCalled)
                    {
                        enabledCalled = true;
                        Life.Send(this, "OnEnable");
                    }
                    else if (!value && enabledCalled)
                    {
                        enabledCalled = false;
                        Life.Send(this, "OnDisable");
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return on && !destroyed && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Host.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Host.coroutines)
            {
                if (ReferenceEquals(co.owner, this))
                {
                    co.done = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Invocation { target = this, method = methodName, due = Host.time + time, frame = Host.frame + 1 });
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Vector3 position
        {
            // World position is just the parent's position plus the local offset, so parent
            // rotation and scale are ignored, whereas Unity applies the parent's full transform.
            // For example, a parent with localScale 2 doubles a child's offset in Unity but not
            // here.
            get { return parentT is null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT is null ? value : value - parentT.position; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            Life.Changed(go, was);
        }

        public Transform Find(string n)
        {
            Transform at = this;
            foreach (string part in n.Split('/'))
            {
                at = at.children.Find(c => c.name == part);
                if (at is null)
                {
                    return null;
                }
            }
            return at;
        }

        internal virtual void CopyFrom(Transform o)
        {
            localPosition = o.localPosition;
            localScale = o.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            RectTransform r = o as RectTransform;
            if (r != null)
            {
                offsetMin = r.offsetMin;
                offsetMax = r.offsetMax;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 here, while Unity reports intermediate values as the
        /// operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int frame;
        internal double due;
        internal Func<bool> waitFor;

        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                frame = Host.frame + 1;
                due = 0;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    due = Host.time + w.seconds;
                }
                else if (y is Coroutine c)
                {
                    waitFor = () => c.done;
                }
                else if (y is AsyncOperation op)
                {
                    waitFor = () => op.isDone;
                }
                return;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    // The engine's side of the lifecycle: messages by name, activation, destruction, cloning.
    internal static class Life
    {
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo Find(Type type, string name, int args)
        {
            MethodInfo found;
            if (!methods.TryGetValue((type, name, args), out found))
            {
                for (Type x = type; found == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
                {
                    found = Array.Find(x.GetMethods(Any), m => m.Name == name && !m.IsAbstract && m.GetParameters().Length == args);
                }
                methods[(type, name, args)] = found;
            }
            return found;
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), message, arg == null ? 0 : 1);
            if (m != null)
            {
                try
                {
                    m.Invoke(c, arg == null ? null : new[] { arg });
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                }
            }
        }

        internal static void Call(Object target, string method)
        {
            if (Find(target.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            Send((Component)target, method);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.Bind(go);
            go.components.Add(c);
            Host.components.Add(c);
        }

        internal static void Added(Component c)
        {
            if (Host.building)
            {
                Host.pending.Add(c);
            }
            else if (c.go.activeInHierarchy)
            {
                Wake(c);
            }
        }

        static void Wake(Component c)
        {
            if (!c.awoken && !c.destroyed && c.go.activeInHierarchy)
            {
                c.awoken = true;
                if (c is MonoBehaviour)
                {
                    Send(c, "Awake");
                }
            }
            Behaviour b = c as Behaviour;
            if (c is MonoBehaviour && c.awoken && !c.enabledCalled && b.enabled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        internal static void AwakePending()
        {
            List<Component> list = new List<Component>(Host.pending);
            Host.pending.Clear();
            list.Sort((a, b) => a.order.CompareTo(b.order));
            foreach (Component c in list)
            {
                Wake(c);
            }
        }

        static void Tree(GameObject go, List<GameObject> into, bool activeOnly)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!activeOnly || child.gameObject.active)
                {
                    Tree(child.gameObject, into, activeOnly);
                }
            }
        }

        // Called after go's activeSelf or parent changed; was = activeInHierarchy before.
        internal static void Changed(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Tree(go, tree, true);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (now && Host.building)
                    {
                        Host.pending.Add(c);
                    }
                    else if (now)
                    {
                        Wake(c);
                    }
                    else
                    {
                        Disable(c);
                    }
                }
            }
        }

        static void Disable(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Send(c, "OnDisable");
            }
            (c as MonoBehaviour)?.StopAllCoroutines();
            if (c is Rigidbody2D)
            {
                ((Rigidbody2D)c).velocity = Vector2.zero;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = obj as Component;
                // A Transform is left in place without any message here, whereas Unity refuses to
                // destroy a Transform and logs an error saying to destroy the GameObject instead.
                if (c == null || c is Transform)
                {
                    obj.destroyed = c == null;
                    return;
                }
                Disable(c);
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
                Gone(c);
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Tree(go, tree, false);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Disable(c);
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c.awoken)
                    {
                        Send(c, "OnDestroy");
                    }
                }
            }
            go.transform.parentT?.children.Remove(go.transform);
            go.transform.parentT = null;
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Gone(c);
                }
                g.destroyed = true;
                Host.objects.Remove(g);
            }
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (!(c is Transform))
            {
                c.go.components.Remove(c);
            }
            Host.invokes.RemoveAll(i => ReferenceEquals(i.target, c));
        }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component comp = original as Component;
            GameObject source = original as GameObject ?? comp?.gameObject;
            if (source == null)
            {
                return (T)original.CloneAsset();
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Serialization.CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            root.transform.localPosition = parent is null ? source.transform.position : source.transform.localPosition;
            if (!(parent is null))
            {
                root.transform.parentT = parent;
                parent.children.Add(root.transform);
            }
            if (root.activeInHierarchy)
            {
                Changed(root, false);
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            copy.transform.CopyFrom(source.transform);
            if (!(parent is null))
            {
                copy.transform.parentT = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(copy, n);
                    map[c] = n;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }
    }
}
