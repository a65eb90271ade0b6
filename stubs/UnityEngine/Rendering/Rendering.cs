// Stand-in for the Unity engine: renderers, cameras, lights, materials, shaders, textures, meshes and quality settings. Nothing is drawn; each keeps the values set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { Default = 7 }
    public enum FilterMode { Point, Bilinear }

    public class Renderer : Component
    {
        private Material[] mats = new Material[0];
        private bool instanced;
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        /// The materials shared with other renderers.
        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); instanced = false; }
        }

        /// This renderer's own copies of its materials, made on first use as Unity does.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m));
                    instanced = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself; Unity's mesh getter instead gives this filter its own
        /// copy of the shared mesh the first time it is read.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Mesh : Object
    {
        public bool isReadable { get; private set; } = true;

        /// Sends the mesh to the graphics card; the copy in memory is dropped if asked.
        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable)
            {
                isReadable = false;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Material() { }

        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) { return floats.TryGetValue(property, out float v) ? v : 0f; }
        public void SetVector(string property, Vector4 value) { vectors[property] = value; }
        public void SetTexture(string property, Texture value) { textures[property] = value; }
    }

    /// Keeps the global shader values set by the game.
    public class Shader : Object
    {
        private static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private static readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private static readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public static void SetGlobalFloat(string property, float value) { floats[property] = value; }
        public static float GetGlobalFloat(string property) { return floats.TryGetValue(property, out float v) ? v : 0f; }
        public static void SetGlobalVector(string property, Vector4 value) { vectors[property] = value; }
        public static Vector4 GetGlobalVector(string property) { return vectors.TryGetValue(property, out Vector4 v) ? v : new Vector4(0, 0, 0, 0); }
        public static void SetGlobalTexture(string property, Texture value) { textures[property] = value; }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;

        /// <summary>
        /// mipChain is ignored; in Unity it decides whether the texture gets mipmap levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
    }

    public static class ImageConversion
    {
        /// Reads a PNG image into the texture: its size comes from the PNG header.
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            // Only PNG data is taken; JPG data, which Unity also loads, returns false here.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            // Just width and height are read, from the big-endian fields of the PNG header chunk;
            // no pixels or format are loaded into the texture as Unity would.
            tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public static class ScreenCapture
    {
        /// Nothing is drawn here, so the texture keeps its content.
        public static void CaptureScreenshotIntoRenderTexture(RenderTexture renderTexture) { }
    }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        private readonly Dictionary<Rendering.CameraEvent, List<Rendering.CommandBuffer>> commandBuffers = new Dictionary<Rendering.CameraEvent, List<Rendering.CommandBuffer>>();

        public float fieldOfView = 60f;
        public int cullingMask = -1;

        /// Keeps the buffer to run at that point of the camera's rendering.
        public void AddCommandBuffer(Rendering.CameraEvent evt, Rendering.CommandBuffer buffer)
        {
            if (!commandBuffers.ContainsKey(evt))
            {
                commandBuffers[evt] = new List<Rendering.CommandBuffer>();
            }
            commandBuffers[evt].Add(buffer);
        }

        public Rendering.CommandBuffer[] GetCommandBuffers(Rendering.CameraEvent evt)
        {
            return commandBuffers.TryGetValue(evt, out List<Rendering.CommandBuffer> buffers) ? buffers.ToArray() : new Rendering.CommandBuffer[0];
        }

        /// The ray from the camera through a screen point (perspective camera filling the screen).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float x = (2f * position.x / Screen.width - 1f) * tan * aspect;
            float y = (2f * position.y / Screen.height - 1f) * tan;
            Vector3 direction = transform.right * x + transform.up * y + transform.forward;
            return new Ray(transform.position, direction.normalized);
        }

        /// The screen point of a world position; z is its depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            Vector3 r = transform.right, u = transform.up, f = transform.forward;
            float x = d.x * r.x + d.y * r.y + d.z * r.z;
            float y = d.x * u.x + d.y * u.y + d.z * u.z;
            float z = d.x * f.x + d.y * f.y + d.z * f.z;
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((x / (z * tan * aspect) + 1f) * 0.5f * Screen.width, (y / (z * tan) + 1f) * 0.5f * Screen.height, z);
        }
    }

    public class Light : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
        /// No particle is simulated, so there is none to remove.
        public void Clear() { }
    }

    public static class QualitySettings
    {
        private static int level;
        public static float shadowDistance = 150f;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;

        /// <summary>
        /// Only the index is stored; in Unity switching levels also applies that level's settings,
        /// such as shadowDistance and shadowResolution, which stay as they are here.
        /// </summary>
        public static void SetQualityLevel(int index) { level = index; }
        public static int GetQualityLevel() { return level; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided }
    public enum CameraEvent { BeforeImageEffects }

    /// Records the draws asked of it; nothing is drawn.
    public class CommandBuffer
    {
        public struct Draw
        {
            public Renderer renderer;
            public Material material;
            public int submeshIndex;
            public int shaderPass;
        }

        public readonly List<Draw> draws = new List<Draw>();

        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
            draws.Add(new Draw { renderer = renderer, material = material, submeshIndex = submeshIndex, shaderPass = shaderPass });
        }

        public void Clear() { draws.Clear(); }
    }
}
