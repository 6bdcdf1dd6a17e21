// Stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        // A RectTransform given here replaces the Transform, as in Unity UI.
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.Register(this);
            foreach (Type type in types)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        public Transform transform { get; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match) return match;
            }
            return default;
        }

        // Depth first, itself first, active objects only.
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found)
        {
            if (!activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform)
            {
                child.gameObject.CollectInChildren(found);
            }
        }

        public static GameObject Find(string name)
        {
            // Only the whole name matches; Unity reads a name holding '/' as a path through the
            // hierarchy.
            return Engine.ActiveObjects().FirstOrDefault(gameObject => gameObject.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.ActiveObjects().FirstOrDefault(gameObject => gameObject.tag == tag);
        }

        public void SendMessage(string methodName)
        {
            // Nothing is reported when no component has the method; Unity's default
            // RequireReceiver logs an error.
            foreach (Component component in components.ToList())
            {
                Engine.Call(component, methodName);
            }
        }
    }
}
