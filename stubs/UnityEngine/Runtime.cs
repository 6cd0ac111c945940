// Unity engine stand-in (plain stand-in): application, time, input, logging, device values, resources, analytics.

using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class Application {
        /// <summary>Set by the host: creates the objects of the scene that the code loads.</summary>
        public static Action<string> sceneLoader;
        public static event Action quitting;
        public static string dataPath = AppContext.BaseDirectory;
        /// <summary>
        /// Unlike Unity, which picks a per-user folder for each platform, this stub keeps saves in
        /// a Saves folder under the current directory.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.CurrentDirectory, "Saves");

        public static string loadedLevelName { get; internal set; }

        /// <summary>Destroys the objects not kept with DontDestroyOnLoad, then loads the scene.</summary>
        public static void LoadLevel(string name) {
            foreach (GameObject go in Engine.gameObjects.ToArray()) {
                if (go.transform.parent == null && !go.persistent) {
                    Object.Destroy(go);
                }
            }
            loadedLevelName = name;
            LoadLevelAdditive(name);
        }

        public static void LoadLevelAdditive(string name) {
            Debug.Log("Scene loaded: " + name);
            Engine.loading++;
            try {
                if (sceneLoader != null) {
                    sceneLoader(name);
                }
            } finally {
                Engine.loading--;
            }
            Engine.WakeAll();
        }

        public static void Quit() {
            Debug.Log("Application.Quit");
            if (quitting != null) {
                quitting();
            }
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input {
        internal static bool escapePressed;
        internal static bool escapeDown;

        /// <summary>
        /// Only Escape can read as down here, from the internal escapeDown flag; Unity reads the
        /// real keyboard for every key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) {
            return key == KeyCode.Escape && escapeDown;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message) {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>Device values; the host or a test sets them.</summary>
    public static class SystemInfo {
        public static int maxTextureSize = 4096;
        /// <summary>
        /// These are plain fields with fixed starting values that any code can assign, unlike
        /// Unity, where SystemInfo reports read-only values of the device.
        /// </summary>
        public static int supportsStencil = 8;
    }

    /// <summary>
    /// Reads src/Resources as copied to the output: PNG files as Texture2D, text files as TextAsset, and an atlas
    /// from its texture and its sprite list (path + ".atlas.txt", one "name x y width height" a line).
    /// </summary>
    public static class Resources {
        internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type) {
            string key = path + "|" + type.Name;
            if (!loaded.TryGetValue(key, out Object asset)) {
                asset = type == typeof(UIAtlas) ? LoadAtlas(path) : LoadFile(path, type);
                if (asset != null) {
                    asset.name = Path.GetFileName(path);
                    loaded[key] = asset;
                }
            }
            return asset;
        }

        static Object LoadFile(string path, Type type) {
            string folder = Path.Combine(root, Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder)) {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path)) {
                    Object asset;
                    if (Path.GetExtension(file) == ".png") {
                        Texture2D texture = new Texture2D(1, 1);
                        texture.LoadImage(File.ReadAllBytes(file));
                        asset = texture;
                    } else {
                        asset = new TextAsset { text = File.ReadAllText(file) };
                    }
                    if (type.IsInstanceOfType(asset)) {
                        return asset;
                    }
                }
            }
            return null;
        }

        static Object LoadAtlas(string path) {
            Texture texture = (Texture)Load(path, typeof(Texture));
            string spriteList = Path.Combine(root, path + ".atlas.txt");
            if (texture == null || !File.Exists(spriteList)) {
                return null;
            }
            UIAtlas atlas = new UIAtlas();
            atlas.spriteMaterial = new Material { mainTexture = texture };
            foreach (string line in File.ReadAllLines(spriteList)) {
                string[] values = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 5) {
                    atlas.spriteList.Add(new UISpriteData { name = values[0], x = int.Parse(values[1]), y = int.Parse(values[2]), width = int.Parse(values[3]), height = int.Parse(values[4]) });
                }
            }
            return atlas;
        }

        public static void UnloadAsset(Object assetToUnload) {
            foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(loaded)) {
                if (ReferenceEquals(entry.Value, assetToUnload)) {
                    loaded.Remove(entry.Key);
                }
            }
        }

        /// <summary>
        /// Does nothing and returns nothing in this stub, unlike Unity, which frees unreferenced
        /// assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() {
        }
    }
}

namespace UnityEngine.Analytics {
    /// <summary>Analytics stand-in (plain): prints the event.</summary>
    public static class Analytics {
        /// <summary>
        /// Only prints the event, unlike Unity Analytics, which sends it and returns an
        /// AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, object> entry in eventData) {
                values.Add(entry.Key + "=" + entry.Value);
            }
            Debug.Log("Analytics: " + customEventName + " " + string.Join(", ", values));
        }
    }
}
