// Unity engine stand-in (plain stand-in, no renderer): objects, game objects, components and transforms.
// Objects live in one scene list; messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are sent by Engine.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o) {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        /// <summary>
        /// Gives the bare name, or null when no name was set. Unity's ToString gives the name
        /// followed by the type in brackets.
        /// </summary>
        public override string ToString() {
            return name;
        }

        /// <summary>
        /// Destruction happens inside this call, and so do the messages it sends. Unity's Destroy
        /// waits until after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj) {
            if (IsNull(obj)) {
                return;
            }
            if (obj is GameObject go) {
                Engine.DestroyGameObject(go);
            } else if (obj is Component component) {
                Engine.Disable(component);
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                Engine.behaviours.Remove(component as MonoBehaviour);
            } else {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target is Component component ? component.gameObject : target as GameObject;
            // For a child, the root is marked instead, so the whole hierarchy is kept. Unity
            // preserves only root objects and logs a warning when given a child.
            while (go.transform.parent != null) {
                go = go.transform.parent.gameObject;
            }
            go.persistent = true;
        }

        /// <summary>
        /// A game object is copied with its children and components; references that point inside the
        /// copied hierarchy (fields and lists) point at the copies.
        /// </summary>
        public static Object Instantiate(Object original) {
            // A component is copied on its own, still pointing at the original game object, and
            // the copy is not added to the scene. Unity's Instantiate clones the component's whole
            // game object and returns the matching component of that clone.
            if (!(original is GameObject source)) {
                Object copy = (Object)original.MemberwiseClone();
                if (copy is Texture2D texture) {
                    texture.pixels = (Color[])texture.pixels.Clone();
                }
                return copy;
            }

            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            CopyHierarchy(source, copies);
            foreach (Object copy in copies.Values) {
                // Every field keeps the original's value, private and non-serialized fields
                // included, unless Remap swaps it for a copy. Unity copies only serialized fields
                // into a clone.
                for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        field.SetValue(copy, Remap(field.GetValue(copy), copies));
                    }
                }
            }

            GameObject clone = (GameObject)copies[source];
            clone.name = source.name + "(Clone)";
            clone.transform.m_parent = null;
            foreach (Object copy in copies.Values) {
                if (copy is GameObject go) {
                    Engine.gameObjects.Add(go);
                }
            }
            Engine.Wake(clone);
            return clone;
        }

        static void CopyHierarchy(GameObject source, Dictionary<Object, Object> copies) {
            GameObject go = (GameObject)source.MemberwiseClone();
            go.persistent = false;
            copies[source] = go;
            foreach (Component component in source.components) {
                Component copy = (Component)component.MemberwiseClone();
                copy.awoken = false;
                copy.started = false;
                copies[component] = copy;
                if (copy is MonoBehaviour behaviour) {
                    Engine.behaviours.Add(behaviour);
                }
            }
            foreach (Transform child in source.transform.children) {
                CopyHierarchy(child.gameObject, copies);
            }
        }

        static object Remap(object value, Dictionary<Object, Object> copies) {
            if (value is Object obj) {
                return copies.TryGetValue(obj, out Object copy) ? copy : value;
            }
            if (value is IList list && !(value is string) && typeof(Object).IsAssignableFrom(list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0])) {
                IList copy = list.GetType().IsArray ? (IList)Array.CreateInstance(list.GetType().GetElementType(), list.Count) : (IList)Activator.CreateInstance(list.GetType());
                for (int i = 0; i < list.Count; i++) {
                    object item = Remap(list[i], copies);
                    if (copy.IsFixedSize) {
                        copy[i] = item;
                    } else {
                        copy.Add(item);
                    }
                }
                return copy;
            }
            return value;
        }

        public static T FindObjectOfType<T>() where T : class {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : class {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.gameObjects) {
                if (go.activeInHierarchy) {
                    foreach (Component component in go.components) {
                        if (component is T match) {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool persistent;

        public GameObject(string name) {
            this.name = name;
            Transform transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.gameObjects.Add(this);
        }

        public Transform transform {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf {
            get { return active; }
        }

        public bool activeInHierarchy {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (value == active) {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) {
                Engine.ActivationChanged(this);
            }
        }

        public T GetComponent<T>() where T : class {
            foreach (Component component in components) {
                if (component is T match) {
                    return match;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) {
                Engine.behaviours.Add(behaviour);
            }
            Engine.Wake(this);
            return component;
        }

        /// <summary>Finds an active game object by name.</summary>
        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.gameObjects) {
                if (go.name == name && go.activeInHierarchy) {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        internal bool awoken;
        internal bool started;

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class {
            return gameObject.GetComponent<T>();
        }

        /// <summary>This object's and its active children's components of that type.</summary>
        public T[] GetComponentsInChildren<T>() where T : class {
            List<T> found = new List<T>();
            Collect(gameObject, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) where T : class {
            foreach (Component component in go.components) {
                if (component is T match) {
                    found.Add(match);
                }
            }
            foreach (Transform child in go.transform.children) {
                if (child.gameObject.activeSelf) {
                    Collect(child.gameObject, found);
                }
            }
        }
    }

    public class Behaviour : Component {
        bool m_enabled = true;

        public bool enabled {
            get { return m_enabled; }
            set {
                if (m_enabled == value) {
                    return;
                }
                m_enabled = value;
                if (this is MonoBehaviour behaviour && awoken && gameObject.activeInHierarchy) {
                    Engine.Send(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour {
    }

    public class Transform : Component {
        internal Transform m_parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        /// <summary>The world position: the parents' positions added.</summary>
        public Vector3 position {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
        }

        public Transform parent {
            get { return m_parent; }
            // localPosition is kept, so the world position moves with the new parent. Unity's
            // parent setter keeps the world position and changes localPosition to match.
            set {
                bool was = gameObject.activeInHierarchy;
                if (m_parent != null) {
                    m_parent.children.Remove(this);
                }
                m_parent = value;
                if (value != null) {
                    value.children.Add(this);
                }
                if (was != gameObject.activeInHierarchy) {
                    Engine.ActivationChanged(gameObject);
                }
            }
        }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        /// <summary>A direct child by name, active or not.</summary>
        public Transform FindChild(string name) {
            // A name containing a slash is compared as a whole. Unity's Find walks it as a path
            // through the children.
            foreach (Transform child in children) {
                if (child.gameObject.name == name) {
                    return child;
                }
            }
            return null;
        }
    }
}
