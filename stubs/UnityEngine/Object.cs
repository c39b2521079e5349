// Stand-in for Unity: objects, GameObjects, components, transforms and the script base classes.
// A GameObject the host builds is a prefab until Scene.Load takes it into the scene; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public string name { get; set; }

        // A destroyed object compares equal to null, as Unity's does.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original) => Scene.Copy(original, null, null);

        public static GameObject Instantiate(GameObject original, Transform parent) => Scene.Copy(original, parent, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Scene.Copy(original, parent, position);

        // Takes effect at the end of the step.
        public static void Destroy(Object obj)
        {
            if (obj != null) { Scene.destroyQueue.Add(obj); }
        }
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene;

        // Host side: a new object with a Transform (a RectTransform for UI objects).
        public GameObject(string name, bool rectTransform = false)
        {
            this.name = name;
            transform = rectTransform ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => active;

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating only clears the flag here; Unity also calls OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) { return; }
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) { Scene.Activate(this); }
        }

        // Host side: adds a component; on a live scene object it wakes at once.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (inScene && activeInHierarchy) { Scene.Wake(component); }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) { return found; }
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) { return default; }
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>(includeInactive);
            }
            return found;
        }

        // Host side: calls the named method on every script of this object (trigger contacts and
        // other engine messages).
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour) { Scene.Call(component, methodName, value); }
            }
        }

        public static GameObject Find(string name) => Scene.objects.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        [field: NonSerialized]
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual void OnEnabled() { }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            // Setting false only stores the value; Unity also calls OnDisable.
            set
            {
                if (enabledValue == value) { return; }
                enabledValue = value;
                if (value && awoken && gameObject.activeInHierarchy) { Scene.Enable(this); }
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    // Positions compose by translation only: a parent's rotation and scale don't move its children.
    public class Transform : Component
    {
        [NonSerialized] Transform parentValue;
        [NonSerialized] readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 localEulerAngles { get; set; }

        public Transform parent => parentValue;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }

        /// <summary>
        /// Uses only this transform's local z angle; Unity's up comes from the full world rotation,
        /// parents included.
        /// </summary>
        public Vector3 up
        {
            get
            {
                float angle = localEulerAngles.z * Mathf.Deg2Rad;
                return new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle));
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localEulerAngles += new Vector3(xAngle, yAngle, zAngle);

        // Host side: puts this object last under parent (or at the root for null).
        public void SetParent(Transform parent)
        {
            // The local position is kept, so the world position moves with the new parent; Unity's
            // SetParent(parent) keeps the world position instead.
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
        }
    }

    // anchoredPosition is the local position; the rectangle spans sizeDelta from there.
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// The rectangle always starts at 0, 0; in Unity its corner is offset by the pivot.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// This gives the offset from the rectangle's position and always returns true. Unity
        /// measures from the pivot through the camera and returns false when the point misses the
        /// rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PreferBinarySerialization : Attribute { }
}
