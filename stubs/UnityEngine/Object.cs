// Stand-in for the Unity engine, which is a host program and is not rebuilt here: objects, components
// and the scene hierarchy, with only the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// As in Unity, a destroyed object counts as false.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        /// <summary>
        /// Copies the whole hierarchy of the original with its components' public fields; references
        /// to objects inside that hierarchy point at the copies. The copy wakes at once.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var clone = GameObject.Copy(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object obj && map.TryGetValue(obj, out var copy) ? copy : value);
                }
            }
            clone.Awaken();
            return (T)map[original];
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => PlayerLoop.destroyed.Add(obj);

        internal virtual void DestroyNow() => destroyed = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, whereas Unity sends them when activity changes.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Awaken();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// RequireComponent is ignored here; Unity would also add the required component.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type));
            if (activeInHierarchy)
            {
                component.Awaken();
            }
            return component;
        }

        /// <summary>
        /// The first component of that type, base type or interface, or null.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            PlayerLoop.live.Add(component);
            return component;
        }

        /// <summary>
        /// Awake, for every component of an active object that has not had it yet.
        /// </summary>
        internal void Awaken()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var component in components.ToList())
            {
                component.Awaken();
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Awaken();
            }
        }

        internal static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.activeSelf = source.activeSelf;
            copy.transform.parent = parent;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => c != source.transform))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in source.transform)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            base.DestroyNow();
            foreach (Transform child in transform)
            {
                child.gameObject.DestroyNow();
            }
            foreach (var component in components.ToList())
            {
                component.DestroyNow();
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                PlayerLoop.Send(this, "Awake");
            }
        }

        /// <summary>
        /// OnDestroy is sent here even to components that never woke, whereas Unity sends it only
        /// to those that had been active.
        /// </summary>
        internal override void DestroyNow()
        {
            base.DestroyNow();
            gameObject.components.Remove(this);
            PlayerLoop.live.Remove(this);
            PlayerLoop.Send(this, "OnDestroy");
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>
    /// Enumerates its children by index, so a child added during the loop is tolerated.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;

        public Transform parent
        {
            get => parentTransform;
            // The local position is kept here, so the world position moves; Unity's parent setter
            // keeps the world position.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Rotation and scale are ignored here; Unity applies them.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (var i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A settable field here; Unity's RectTransform.rect is read-only.
        /// </summary>
        public Rect rect;
    }
}
