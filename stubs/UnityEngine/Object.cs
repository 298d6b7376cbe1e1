// Engine stand-in (not Unity): objects, the GameObject/Component/Transform hierarchy and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj)
        {
            if (obj is not null && !obj.destroyed) Host.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Moves the root of any object in the hierarchy, unlike Unity, which applies this only
            // to root objects or components on them.
            if (go is not null) go.transform.root.gameObject.scene = Host.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return Host.Clone(go) as T;
            if (original is Component c)
            {
                int index = c.gameObject.components.IndexOf(c);
                return Host.Clone(c.gameObject).components[index] as T;
            }
            var copy = (T)original.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal string scene;
        /// <summary>Stands for an object of an unwritten scene: missing components are made blank.</summary>
        internal bool placeholder;
        /// <summary>Belongs to a scene of the table, so missing engine components are made blank.</summary>
        internal bool sceneObject;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform, unlike Unity, where a plain GameObject gets a
            // Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            scene = Host.CurrentScene;
            if (inScene) Host.objects.Add(this);
            sceneObject = Host.building;
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) { if (activeInHierarchy) Host.AwakeTree(this); }
            else Host.StopCoroutines(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // A missing component may be added blank here instead of giving null as Unity does;
            // this happens when CanMakeBlank allows it.
            return CanMakeBlank(type) ? AddComponent(type) : null;
        }

        internal bool CanMakeBlank(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return false;
            return placeholder || (sceneObject && type.Assembly == typeof(Object).Assembly);
        }

        /// <summary>
        /// The object's own component, else an active child's; an object that the unwritten scene holds gets a blank
        /// one only when it has none anywhere below, so that a closed panel's text is still the one that is written.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Falls back to inactive children, unlike Unity, which gives null when only inactive
            // objects below hold the component.
            var found = FindInChildren(typeof(T), true) ?? FindInChildren(typeof(T), false);
            return (T)(object)(found ?? (CanMakeBlank(typeof(T)) ? AddComponent(typeof(T)) : null));
        }

        Component FindInChildren(Type type, bool activeOnly)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            foreach (var child in transform.children)
            {
                if (activeOnly && !child.gameObject.active) continue;
                var found = child.gameObject.FindInChildren(type, activeOnly);
                if (found is not null) return found;
            }
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (components.All(c => !r.type.IsInstanceOfType(c))) AddComponent(r.type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour mb)
            {
                if (Host.building) Host.built.Add(mb);
                else if (activeInHierarchy) Host.Awake(mb);
            }
            return component;
        }

        public static GameObject Find(string name) { return Host.Find(name); }

        /// <summary>Calls the named method on every script of this object, as the engine's message does.</summary>
        public void SendMessage(string methodName, object value)
        {
            // An object with no method of that name is passed over silently, unlike Unity, whose
            // default reports that the message has no receiver.
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                var m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m is not null) m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        /// <summary>As Unity's: a component's name is its object's.</summary>
        public override string name { get { return gameObject?.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // Only the parent's position is added: the parent's rotation and scale are ignored,
            // unlike Unity.
            get { return parent is null ? localPosition : Vector3.Add(parent.position, localPosition, 1f); }
            set { localPosition = parent is null ? value : Vector3.Add(value, parent.position, -1f); }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z); }
            set { localEulerAngles = value.eulerAngles; }
        }

        /// <summary>
        /// World rotation is the local one here, unlike Unity, which combines the rotations of all
        /// parents.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        internal Transform root { get { return parent is null ? this : parent.root; } }

        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            if (newParent is not null)
            {
                newParent.children.Add(this);
                gameObject.scene = newParent.gameObject.scene;
                if (!Host.building && gameObject.activeInHierarchy) Host.AwakeTree(gameObject);
            }
        }

        public Transform FindChild(string name)
        {
            Transform current = this;
            foreach (var part in name.Split('/'))
            {
                var next = current.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (next is null)
                {
                    if (!current.gameObject.sceneObject) return null;
                    // A missing child of a scene object is made blank, unlike Unity's
                    // Transform.Find, which returns null.
                    next = Host.MakeBlank(part, current);
                }
                current = next;
            }
            return current;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localEulerAngles = Vector3.Add(localEulerAngles, new Vector3(xAngle, yAngle, zAngle), 1f);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine is not null) routine.done = true; }
    }

    public class YieldInstruction { }

    /// <summary>What a coroutine can wait on besides time and frames.</summary>
    internal interface IWaitable
    {
        bool Done { get; }
    }

    public sealed class Coroutine : YieldInstruction, IWaitable
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal object waiting;
        internal float wakeTime;
        internal int yieldFrame;
        bool IWaitable.Done { get { return done; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
