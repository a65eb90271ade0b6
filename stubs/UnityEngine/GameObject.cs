// Stand-in for the Unity engine: GameObject, an object holding components in a scene,
// active or not, with its Transform always first.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        private bool active = true;

        /// <summary>
        /// Unity accepts only layers 0 to 31 and reports an error for any other value, while this
        /// plain field takes any int.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform);
            Transform newTransform = (Transform)Activator.CreateInstance(transformType, true);
            newTransform.gameObject = this;
            this.components.Add(newTransform);
            sceneData = StandInEngine.SceneForNewObjects;
            if (sceneData != null)
            {
                sceneData.roots.Add(this);
            }
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return new Scene(sceneData); }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Live objects are in a scene; templates handed as assets are not.</summary>
        internal bool IsLive
        {
            get { return sceneData != null && !destroyed; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            StandInEngine.HierarchyActivityChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return transform is RectTransform rectTransform ? rectTransform : transform.ChangeToRectTransform();
            }
            // Unlike Unity, which also adds the components that the type names in
            // [RequireComponent], this stub adds only the one type asked for.
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            StandInEngine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(typeof(T), result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            // As in the engine, the object's own component is found even while the object is inactive.
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(typeof(T), includeInactive, result);
            return result.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (includeInactive || current.gameObject.activeInHierarchy)
                {
                    Component component = current.gameObject.GetComponent(type);
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        private void CollectComponents<T>(Type type, List<T> result)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    result.Add((T)(object)component);
                }
            }
        }

        private void CollectInChildren<T>(Type type, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(type, result);
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        /// <summary>Puts this root object and its children into another scene.</summary>
        internal void MoveToScene(SceneData target)
        {
            if (sceneData != null)
            {
                sceneData.roots.Remove(this);
            }
            if (target != null && transform.parent == null)
            {
                target.roots.Add(this);
            }
            SetSceneInHierarchy(target);
        }

        internal void SetSceneInHierarchy(SceneData target)
        {
            sceneData = target;
            foreach (Transform child in transform.children)
            {
                child.gameObject.SetSceneInHierarchy(target);
            }
        }
    }
}
