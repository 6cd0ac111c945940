// Unity engine stand-in (plain stand-in): the host's side, not Unity API. Keeps the scene's objects, sends
// their messages as Unity does, and runs frames for the host and the tests.

using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static int loading;
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Runs one frame: Start on the behaviours not started yet, then Update on every active, enabled one.
        /// </summary>
        public static void RunFrame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Input.escapeDown = Input.escapePressed;
            Input.escapePressed = false;
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                if (Runs(behaviour) && !behaviour.started) {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                if (Runs(behaviour) && behaviour.started) {
                    Send(behaviour, "Update");
                }
            }
            Input.escapeDown = false;
        }

        /// <summary>Escape is down during the next frame.</summary>
        public static void PressEscape() {
            Input.escapePressed = true;
        }

        /// <summary>Drops every object and the engine's state, so a test starts from nothing.</summary>
        public static void Reset() {
            foreach (GameObject go in gameObjects.ToArray()) {
                if (go.transform.parent == null) {
                    MarkDestroyed(go);
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            loading = 0;
            Time.deltaTime = 0f;
            Time.realtimeSinceStartup = 0f;
            Input.escapePressed = false;
            Application.loadedLevelName = null;
            Resources.loaded.Clear();
        }

        static bool Runs(MonoBehaviour behaviour) {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void ActivationChanged(GameObject go) {
            if (go.activeInHierarchy) {
                Wake(go, true);
            } else {
                Sleep(go);
            }
        }

        /// <summary>
        /// Awake and OnEnable for components of this active object and its active children that are not awake yet;
        /// OnEnable for the awake ones too when the object has just been activated. Held back while a scene loads.
        /// </summary>
        internal static void Wake(GameObject go, bool activated = false) {
            if (loading > 0) {
                return;
            }
            foreach (Component component in go.components.ToArray()) {
                if (!(component is MonoBehaviour behaviour) || behaviour.destroyed || !go.activeInHierarchy) {
                    continue;
                }
                if (!behaviour.awoken) {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                } else if (!activated) {
                    continue;
                }
                if (behaviour.enabled && go.activeInHierarchy) {
                    Send(behaviour, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                if (go.activeInHierarchy && child.gameObject.activeSelf) {
                    Wake(child.gameObject, activated);
                }
            }
        }

        static void Sleep(GameObject go) {
            foreach (Component component in go.components.ToArray()) {
                Disable(component);
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                if (child.gameObject.activeSelf) {
                    Sleep(child.gameObject);
                }
            }
        }

        internal static void Disable(Component component) {
            if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled) {
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>Wakes the scene's objects once a scene has loaded, roots in the order they were made.</summary>
        internal static void WakeAll() {
            foreach (GameObject go in gameObjects.ToArray()) {
                if (go.transform.parent == null) {
                    Wake(go);
                }
            }
        }

        internal static void DestroyGameObject(GameObject go) {
            if (go.activeInHierarchy) {
                Sleep(go);
            }
            Transform parent = go.transform.m_parent;
            if (parent != null) {
                parent.children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go) {
            go.destroyed = true;
            gameObjects.Remove(go);
            foreach (Component component in go.components) {
                if (component is MonoBehaviour behaviour) {
                    if (behaviour.awoken && !behaviour.destroyed) {
                        Send(behaviour, "OnDestroy");
                    }
                    behaviours.Remove(behaviour);
                }
                component.destroyed = true;
            }
            foreach (Transform child in go.transform.children) {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message) {
            string key = behaviour.GetType().FullName + "." + message;
            if (!messages.TryGetValue(key, out MethodInfo method)) {
                for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType) {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method != null) {
                Invoke(behaviour, method, new object[0]);
            }
        }

        /// <summary>Calls a method as Unity does: an exception is logged and the caller goes on.</summary>
        public static object Invoke(object target, MethodInfo method, object[] args) {
            try {
                return method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }
}
