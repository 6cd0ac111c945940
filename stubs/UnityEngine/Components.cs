// Unity engine stand-in (plain stand-in, no renderer): animation, cameras, materials, textures, colliders, text assets.

using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>Keeps its parameters and the state last played; every state lasts half a second.</summary>
    public class Animator : Behaviour {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public string currentState { get; private set; }

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        public bool GetBool(string name) {
            return bools.TryGetValue(name, out bool value) && value;
        }

        public void Play(string stateName) {
            currentState = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            return new AnimatorStateInfo { length = 0.5f };
        }
    }

    public class Animation : Behaviour {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true from the first Play onward. Unity's Animation reports false again
        /// once the clip has finished.
        /// </summary>
        public void Play() {
            isPlaying = true;
        }
    }

    public class ParticleSystem : Component {
        public void Stop() {
        }
    }

    public class Shader : Object {
    }

    public class Camera : Behaviour {
        public Shader replacementShader { get; private set; }

        /// <summary>
        /// replacementTag is ignored. Unity uses the tag to pick which subshader of the replacement
        /// shader draws each object.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) {
            replacementShader = shader;
        }
    }

    public class Material : Object {
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Texture mainTexture;

        public void SetTextureOffset(string propertyName, Vector2 offset) {
            offsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName) {
            return offsets.TryGetValue(propertyName, out Vector2 offset) ? offset : new Vector2(0f, 0f);
        }
    }

    /// <summary>Materials are shared: material and materials hand out the shared ones.</summary>
    public class Renderer : Component {
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material material {
            get { return sharedMaterial; }
        }

        public Material[] materials {
            get { return sharedMaterials; }
        }
    }

    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Pixels in memory, row by row from the bottom; PNG through StbImageSharp and StbImageWriteSharp.</summary>
    public class Texture2D : Texture {
        internal Color[] pixels;

        public Texture2D(int width, int height) {
            Resize(width, height);
        }

        public Color[] GetPixels() {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors) {
            pixels = (Color[])colors.Clone();
        }

        public bool Resize(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public void Apply() {
        }

        public bool LoadImage(byte[] data) {
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(image.Width, image.Height);
            for (int i = 0; i < pixels.Length; i++) {
                int source = ((height - 1 - i / width) * width + i % width) * 4;
                pixels[i] = new Color(image.Data[source] / 255f, image.Data[source + 1] / 255f, image.Data[source + 2] / 255f, image.Data[source + 3] / 255f);
            }
            return true;
        }

        public byte[] EncodeToPNG() {
            byte[] data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++) {
                int target = ((height - 1 - i / width) * width + i % width) * 4;
                Color c = pixels[i];
                data[target] = (byte)Math.Round(Math.Clamp(c.r, 0f, 1f) * 255f);
                data[target + 1] = (byte)Math.Round(Math.Clamp(c.g, 0f, 1f) * 255f);
                data[target + 2] = (byte)Math.Round(Math.Clamp(c.b, 0f, 1f) * 255f);
                data[target + 3] = (byte)Math.Round(Math.Clamp(c.a, 0f, 1f) * 255f);
            }
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class Collider : Component {
        public bool enabled = true;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Bounds bounds {
            // The transform's scale and rotation, and those of its parents, are not applied, so
            // the box is exactly size around the offset centre. Unity's collider bounds are a
            // world-space box that follows the object's scale and rotation.
            get { return new Bounds(transform.position + center, size); }
        }
    }

    public class TextAsset : Object {
        public string text;
    }
}
