// Stand-in for Unity's engine (UnityEngine): objects, game objects, components and transforms,
// as the scripts in src/ and examples/Player call them. Not Unity: a transform's position is its
// parent's position plus its local position (rotation and scale are only held).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Dead(Object o) => o is null || o.destroyed;

        // A destroyed object compares equal to null and is false as a bool, as in Unity.
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// Clones a GameObject with its children and components; fields that point into the
        /// cloned tree point into the clone. The clone is a root object and is woken.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = ((GameObject)original).CloneTree(map);
            foreach (var pair in map)
                if (pair.Key is Component component)
                    component.CopyFieldsTo((Component)pair.Value, map);
            clone.transform.position = position;
            clone.Wake();
            return clone;
        }

        /// Destroys the object at the end of the frame.
        public static void Destroy(Object target) => PlayerLoop.pendingDestroys.Add(target);

        public static void DontDestroyOnLoad(Object target) => ((target as GameObject) ?? ((Component)target).gameObject).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject() : this("New Game Object") { }

        /// A component type that is a Transform (RectTransform) becomes the object's transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach((Component)Activator.CreateInstance(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform)));
            PlayerLoop.objects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(string className) =>
            AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null));

        /// Adds the components it requires first; Awake runs at once on an active object.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.requiredComponent) == null)
                    AddComponent(required.requiredComponent);
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Wake();
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                PlayerLoop.behaviours.Add(behaviour);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
                child.gameObject.Collect(found);
        }

        /// Calls Awake once on each behaviour of this tree that is now active.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (var child in transform.children.ToList())
                child.gameObject.Wake();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name, transform.GetType()) { activeSelf = activeSelf };
            clone.transform.localPosition = transform.localPosition;
            clone.transform.eulerAngles = transform.eulerAngles;
            clone.transform.localScale = transform.localScale;
            map[this] = clone;
            map[transform] = clone.transform;
            foreach (var component in components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in transform.children)
                child.gameObject.CloneTree(map).transform.parent = clone.transform;
            return clone;
        }

        internal void Kill()
        {
            foreach (var child in transform.children.ToList())
                child.gameObject.Kill();
            transform.parent = null;
            foreach (var component in components)
            {
                component.destroyed = true;
                PlayerLoop.behaviours.Remove(component as MonoBehaviour);
            }
            destroyed = true;
            PlayerLoop.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => GetComponent<Renderer>();

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Kill()
        {
            destroyed = true;
            gameObject.components.Remove(this);
            PlayerLoop.behaviours.Remove(this as MonoBehaviour);
        }

        /// Copies the fields that a component type declares below the engine's own classes.
        internal void CopyFieldsTo(Component copy, Dictionary<Object, Object> map)
        {
            // Unity copies only serialized fields. This loop copies every field, public or
            // private, declared by each class from the component's own type down to, but not
            // including, MonoBehaviour, Component or a Transform.
            for (var type = GetType(); type != typeof(Component) && type != typeof(MonoBehaviour) && !typeof(Transform).IsAssignableFrom(type); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, Remap(field.GetValue(this), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            // Arrays get a new copy with each element remapped. A List or other object is shared
            // by the original and the clone, whereas Unity gives a clone its own copy of a
            // serialized list.
            if (value is Object o && map.TryGetValue(o, out var clone)) return clone;
            if (!(value is Array array)) return value;
            var copy = (Array)array.Clone();
            for (var i = 0; i < copy.Length; i++)
                copy.SetValue(Remap(copy.GetValue(i), map), i);
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// Calls the named parameterless method, private or not, after `time` seconds of game time.
        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((Time.time + time, this, methodName));

        internal void Send(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 eulerAngles;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type requiredComponent;

        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
