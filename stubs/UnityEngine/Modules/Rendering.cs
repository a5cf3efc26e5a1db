// Stand-in for UnityEngine's rendering module: renderers, materials, textures, cameras, lights, render settings (plain: stores what is set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Material[] materials = { new Material() };
        /// <summary>
        /// material and sharedMaterial are the same object, while Unity's material getter first
        /// gives the renderer its own copy.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
        public Material sharedMaterial { get { return materials[0]; } set { materials[0] = value; } }
        /// <summary>
        /// A box of the transform's scale around its position, while Unity's bounds come from the
        /// mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float widthMultiplier = 1f; }

    public class Material : Object
    {
        public Dictionary<string, object> allProperties = new Dictionary<string, object>();
        public void SetFloat(string _name, float _value) { allProperties[_name] = _value; }
        public void SetColor(string _name, Color _value) { allProperties[_name] = _value; }
        public void SetVector(string _name, Vector4 _value) { allProperties[_name] = _value; }
        public void SetTexture(string _name, Texture _value) { allProperties[_name] = _value; }
    }

    public class Shader : Object
    {
        public static Dictionary<string, object> allGlobals = new Dictionary<string, object>();
        public static void SetGlobalFloat(string _name, float _value) { allGlobals[_name] = _value; }
        public static void SetGlobalColor(string _name, Color _value) { allGlobals[_name] = _value; }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }
    public enum TextureFormat { RGBA32 = 4 }
    public class Texture2D : Texture
    {
        Color[] allPixels;
        public Texture2D(int _width, int _height, TextureFormat _format, bool _mipChain) { width = _width; height = _height; allPixels = new Color[_width * _height]; }
        /// <summary>
        /// Out-of-range coordinates always clamp, while Unity clamps or repeats them by the
        /// texture's wrap mode.
        /// </summary>
        public Color GetPixel(int _x, int _y) { return allPixels[Mathf.Clamp(_y, 0, height - 1) * width + Mathf.Clamp(_x, 0, width - 1)]; }
        public void SetPixel(int _x, int _y, Color _color) { allPixels[_y * width + _x] = _color; }
        public void ReadPixels(Rect _source, int _destX, int _destY) { }
        public void Apply() { }

        // The pixels as an RGBA PNG, top row first (ReadPixels draws nothing on the stand-in, so a screenshot is blank).
        public byte[] EncodeToPNG()
        {
            System.IO.MemoryStream png = new System.IO.MemoryStream(), rows = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 });
            using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(rows, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = allPixels[y * width + x];
                        row[1 + x * 4] = (byte)(Mathf.Clamp01(c.r) * 255f);
                        row[2 + x * 4] = (byte)(Mathf.Clamp01(c.g) * 255f);
                        row[3 + x * 4] = (byte)(Mathf.Clamp01(c.b) * 255f);
                        row[4 + x * 4] = (byte)(Mathf.Clamp01(c.a) * 255f);
                    }
                    z.Write(row);
                }
            }
            Chunk(png, "IDAT", rows.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Chunk(System.IO.Stream _png, string _type, byte[] _data)
        {
            byte[] all = new byte[_data.Length + 4];
            System.Text.Encoding.ASCII.GetBytes(_type).CopyTo(all, 0);
            _data.CopyTo(all, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in all)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
            }
            crc = ~crc;
            _png.Write(new byte[] { (byte)(_data.Length >> 24), (byte)(_data.Length >> 16), (byte)(_data.Length >> 8), (byte)_data.Length });
            _png.Write(all);
            _png.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int _width, int _height, int _depth) { width = _width; height = _height; }
    }
    public class Sprite : Object { }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float aspect = 16f / 9f;
        public float depth;
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public bool allowDynamicResolution;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        /// <summary>
        /// UsePlayerSettings always resolves to Forward here, while Unity resolves it from the
        /// player settings.
        /// </summary>
        public RenderingPath actualRenderingPath { get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; } }
        /// <summary>
        /// Draws nothing, not even into targetTexture.
        /// </summary>
        public void Render() { }

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        // A plain perspective projection from the camera's transform, fieldOfView and aspect.
        float HalfHeight { get { return MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 _position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (_position - transform.position);
            float h = HalfHeight;
            return new Vector3(0.5f + l.x / (2f * h * aspect * l.z), 0.5f + l.y / (2f * h * l.z), l.z);
        }

        public Ray ScreenPointToRay(Vector3 _position)
        {
            float h = HalfHeight;
            Vector3 d = transform.rotation * new Vector3((_position.x / Screen.width - 0.5f) * 2f * h * aspect, (_position.y / Screen.height - 0.5f) * 2f * h, 1f);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float range = 10f;
        public float intensity = 1f;
        public LightShadows shadows;
    }
    public class Projector : Behaviour { }
    public class Canvas : Behaviour { }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
        public static float lodBias = 1f;
        public static int qualityLevel;
        /// <summary>
        /// Only the index is stored and no other setting changes, while Unity applies the level's
        /// settings, such as vSyncCount and lodBias.
        /// </summary>
        public static void SetQualityLevel(int _index, bool _applyExpensiveChanges = true) { qualityLevel = _index; }
    }

    public enum GraphicsTier { Tier1, Tier2, Tier3 }
    public static class Graphics { public static GraphicsTier activeTier = GraphicsTier.Tier3; }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 _normal, Vector3 _point) { normal = _normal.normalized; distance = -Vector3.Dot(normal, _point); }
    }

    public static class GeometryUtility
    {
        // Near, far and the four sides of the camera's view, normals pointing inward.
        public static Plane[] CalculateFrustumPlanes(Camera _camera)
        {
            Transform t = _camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float h = MathF.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * _camera.aspect;
            return new[]
            {
                new Plane(r + f * w, p), new Plane(f * w - r, p), new Plane(u + f * h, p), new Plane(f * h - u, p),
                new Plane(f, p + f * _camera.nearClipPlane), new Plane(-f, p + f * _camera.farClipPlane)
            };
        }

        public static bool TestPlanesAABB(Plane[] _planes, Bounds _bounds)
        {
            foreach (Plane pl in _planes)
            {
                Vector3 n = pl.normal, e = _bounds.size * 0.5f;
                float reach = Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z;
                if (Vector3.Dot(n, _bounds.center) + pl.distance + reach < 0f) return false;
            }
            return true;
        }
    }

    public static class ScalableBufferManager
    {
        public static float widthScaleFactor = 1f;
        public static float heightScaleFactor = 1f;
        /// <summary>
        /// Only the factors are stored; no buffer is resized.
        /// </summary>
        public static void ResizeBuffers(float _widthScale, float _heightScale) { widthScaleFactor = _widthScale; heightScaleFactor = _heightScale; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
