// Stand-in for Unity: GameObject, Component, Transform and RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            activeSelf = true;
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                    Attach((Component)Activator.CreateInstance(type));
            }
        }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get
            {
                return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public Transform transform
        {
            get
            {
                return (Transform)_components[0];
            }
        }

        internal IReadOnlyList<Component> Components
        {
            get
            {
                return _components;
            }
        }

        /// <summary>
        /// Only sets the flag; Unity also runs OnEnable or OnDisable, and Awake at once on first
        /// activation, while here Awake comes in the next frame.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Children are not copied, because Transform.Copy empties the list, unlike Unity's
        /// Instantiate, which clones the whole hierarchy.
        /// </summary>
        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy._components.Clear();
            foreach (Component component in _components)
                copy.Attach(component.Copy());
            copy.activeSelf = activeSelf;
            return copy;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get
            {
                return gameObject.name;
            }
            set
            {
                gameObject.name = value;
            }
        }

        public Transform transform
        {
            get
            {
                return gameObject.transform;
            }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        private List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public int childCount
        {
            get
            {
                return _children.Count;
            }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public int GetSiblingIndex()
        {
            return parent == null ? 0 : parent._children.IndexOf(this);
        }

        /// <summary>
        /// Moves this under parent, keeping its local position (the scripts pass worldPositionStays false).
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent?._children.Remove(this);
            this.parent = parent;
            parent?._children.Add(this);
        }

        public bool IsChildOf(Transform parent)
        {
            return this == parent || (this.parent != null && this.parent.IsChildOf(parent));
        }

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.parent = null;
            copy._children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
