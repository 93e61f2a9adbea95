// Stand-in for Unity's engine API (UnityEngine): textures (PNG/JPEG via StbImageSharp/StbImageWriteSharp), sprites, materials, renderers, camera, raycasts, gizmos, Resources, ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    // Pixels are stored bottom-up (row 0 = bottom); Alpha8 keeps 1 byte per pixel, every other format 4 (RGBA).
    public class Texture2D : Texture
    {
        int w, h;
        byte[] data;

        public TextureFormat format { get; private set; }
        public override int width { get { return w; } }
        public override int height { get { return h; } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width; h = height; format = textureFormat;
            data = new byte[w * h * Bpp];
        }
        int Bpp { get { return format == TextureFormat.Alpha8 ? 1 : 4; } }

        public bool LoadImage(byte[] bytes)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            w = img.Width; h = img.Height; format = TextureFormat.RGBA32;
            data = Flip(img.Data, w, h, 4);
            return true;
        }
        static byte[] Flip(byte[] src, int w, int h, int bpp)
        {
            var dst = new byte[w * h * bpp];
            int row = w * bpp;
            for (int y = 0; y < h; y++) Buffer.BlockCopy(src, y * row, dst, (h - 1 - y) * row, row);
            return dst;
        }
        // Top-down RGBA rows for the encoders; Alpha8 becomes white with the alpha kept.
        byte[] Rgba()
        {
            if (format != TextureFormat.Alpha8) return Flip(data, w, h, 4);
            var rgba = new byte[w * h * 4];
            for (int i = 0; i < data.Length; i++) { rgba[i * 4] = rgba[i * 4 + 1] = rgba[i * 4 + 2] = 255; rgba[i * 4 + 3] = data[i]; }
            return Flip(rgba, w, h, 4);
        }
        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            new ImageWriter().WritePng(Rgba(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1);
            int i = (y * w + x) * Bpp;
            if (format == TextureFormat.Alpha8) return new Color(1f, 1f, 1f, data[i] / 255f);
            return new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            int i = (y * w + x) * Bpp;
            if (format == TextureFormat.Alpha8) { data[i] = (byte)Mathf.RoundToInt(Mathf.Clamp01(color.a) * 255f); return; }
            Color32 c = color;
            data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
        }
        public byte[] GetRawTextureData() { return (byte[])data.Clone(); }
        /// <summary>
        /// Bytes beyond the texture are dropped and a short array fills only the start of the
        /// pixels, while Unity throws when too little data is given.
        /// </summary>
        public void LoadRawTextureData(byte[] bytes) { Buffer.BlockCopy(bytes, 0, data, 0, Math.Min(bytes.Length, data.Length)); }
        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, where it uploads the pixel changes to the
        /// GPU; here SetPixel already writes the array that GetPixel and the encoders read.
        /// </summary>
        public void Apply(bool updateMipmaps) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>
        /// The pivot is ignored in this stub, while Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material() };
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The getter hands back the stored entry itself, while Unity's material getter gives the
        /// renderer its own copy of a shared material on first use.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material[] materials { get { return mats; } set { mats = value; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        // World box: the rotated (lossyScale x local size) box, axis-aligned, around the position.
        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, LocalSize);
                Quaternion q = transform.rotation;
                Vector3 ax = q * new Vector3(s.x, 0, 0), ay = q * new Vector3(0, s.y, 0), az = q * new Vector3(0, 0, s.z);
                var size = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                                       Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                                       Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.position, size);
            }
        }
        internal override void AfterClone() { mats = mats.Select(m => m == null ? null : new Material(m)).ToArray(); }
    }

    public class MeshRenderer : Renderer
    {
        // Host: the size of the mesh in its own space (a Unity plane is 10 x 0 x 10).
        public Vector3 meshSize = Vector3.one;
        public MeshRenderer() { materials = new[] { new Material(), new Material() }; }
        internal override Vector3 LocalSize { get { return meshSize; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override Vector3 LocalSize
        {
            get { return sprite == null ? Vector3.zero : new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0); }
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                return Engine.SceneObjects(false).Where(g => g.tag == "MainCamera")
                    .SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.enabled);
            }
        }

        // Orthographic: one screen pixel is 2*orthographicSize/Screen.height world units; the ray looks down +z.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // The camera's rotation is ignored here, while Unity's ray follows the camera's
            // orientation and, for a perspective camera, its projection.
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 origin = transform.position + new Vector3((pos.x - Screen.width / 2f) * unit, (pos.y - Screen.height / 2f) * unit, 0);
            return new Ray(origin, Vector3.forward);
        }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        /// <summary>
        /// The direction is dropped in this stub; Unity's Ray keeps it, normalized.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
        // Nearest enabled BoxCollider of an active object whose box contains the ray's x,y and is not behind it.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            // Only BoxColliders take part and their rotation is ignored, while Unity tests every
            // collider type, as oriented shapes, along the ray's own direction.
            foreach (BoxCollider b in Engine.SceneObjects(false).SelectMany(g => g.components).OfType<BoxCollider>())
            {
                if (!b.enabled) continue;
                Vector3 s = b.transform.lossyScale;
                Vector3 c = b.transform.position + Vector3.Scale(b.center, s);
                Vector3 half = Vector3.Scale(b.size, s) * 0.5f;
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                Vector3 o = ray.origin;
                if (Math.Abs(o.x - c.x) > half.x || Math.Abs(o.y - c.y) > half.y || c.z + half.z < o.z) continue;
                float d = Math.Max(0f, c.z - half.z - o.z);
                if (d < best && d <= maxDistance)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = b };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class Gizmos
    {
        // What DrawWireCube drew, in order (the editor is not here).
        public static readonly List<(Vector3 center, Vector3 size, Color color)> wireCubes = new List<(Vector3, Vector3, Color)>();
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { wireCubes.Add((center, size, color)); }
    }

    // Blank placeholders, one object per path: textures 256x256 Alpha8 zeros, sprites over a 4x4 blank texture, 1-sample silent clips.
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string kind = typeof(Texture).IsAssignableFrom(type) ? "texture" : type == typeof(Sprite) ? "sprite"
                : type == typeof(AudioClip) ? "audio" : null;
            if (kind == null) return null;
            if (cache.TryGetValue(kind + ":" + path, out Object o)) return o;
            if (kind == "texture") o = new Texture2D(256, 256, TextureFormat.Alpha8, false);
            else if (kind == "sprite") o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f);
            else o = AudioClip.Create(path, 1, 1, 44100, false);
            o.name = path;
            return cache[kind + ":" + path] = o;
        }
    }

    public static class ScreenCapture
    {
        // The file is written at the end of the frame: a blank PNG of a tenth of the screen size.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            Engine.screenshots.Add(filename);
            Engine.Log("ScreenCapture " + filename);
        }
        internal static void Write(string filename)
        {
            var tex = new Texture2D(Math.Max(1, Screen.width / 10), Math.Max(1, Screen.height / 10));
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), tex.EncodeToPNG());
        }
    }
}
