// Stand-in for Unity: cameras, sprites, textures (a real PNG encoding), materials, lights, particles
// and animation state. Nothing is drawn: Render() and ReadPixels give blank pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        /// <summary>
        /// The screen size is fixed here, unlike Unity, which uses the real screen or window.
        /// </summary>
        internal const int ScreenWidth = 1920, ScreenHeight = 1080;
        internal static readonly List<Camera> all = new List<Camera>();
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public RenderTexture targetTexture;
        public Color backgroundColor = Color.black;

        public static Camera main
        {
            get
            {
                foreach (var c in all)
                    if (!c.destroyed && !c.gameObject.isPrefab && c.enabledValue && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : ScreenWidth; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : ScreenHeight; } }
        public float aspect { get { return pixelWidth / (float)pixelHeight; } }
        float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var p = transform.position;
            // This is always orthographic and unrotated, whatever orthographic and the rotation
            // say. Unity projects through the camera's full transform and perspective.
            return new Vector3(p.x + (screen.x - pixelWidth / 2f) * UnitsPerPixel, p.y + (screen.y - pixelHeight / 2f) * UnitsPerPixel, p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var p = transform.position;
            return new Vector3((world.x - p.x) / UnitsPerPixel + pixelWidth / 2f, (world.y - p.y) / UnitsPerPixel + pixelHeight / 2f, world.z - p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 screen) { return new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z); }

        public void Render() { }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
        /// <summary>
        /// The bounds are a unit box at the position, unlike Unity, whose bounds follow the sprite
        /// or mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public partial class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Blank(string name) { return new Sprite { name = name, texture = new Texture2D(1, 1) }; }
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public partial class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }

        void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

        /// <summary>
        /// Coordinates out of range throw here or read a pixel on another row. Unity clamps or
        /// repeats them according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }

        /// <summary> Nothing is drawn here, so the pixels read are blank. </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                    pixels[(y + destY) * width + x + destX] = Color.clear;
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
                }
            }
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary> Takes the size of the PNG given; the pixels stay blank. </summary>
        public bool LoadImage(byte[] data)
        {
            // Only data starting like a PNG is taken, while Unity also loads JPG data.
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80) return false;
            Resize(ReadInt(data, 16), ReadInt(data, 20));
            return true;
        }

        static byte ToByte(float f) { return (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255), 0, 255); }
        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static int ReadInt(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body);
            var crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(body));
            s.Write(crc);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// This always gives a new shader and never null, unlike Unity, which gives null for a name
        /// it can't find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public partial class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        /// <summary>
        /// The shader argument is ignored.
        /// </summary>
        public Material(Shader shader) { }
    }

    public partial class AnimationClip : Object
    {
        /// <summary>
        /// The length is fixed here. In Unity a clip's length follows its curves.
        /// </summary>
        public float length = 0.25f;
    }

    public partial class Animation : Behaviour
    {
        Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        string playing;
        float endsAt;

        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; if (string.IsNullOrEmpty(clip.name)) clip.name = newName; }
        public AnimationClip GetClip(string name) { return clips.TryGetValue(name, out var c) ? c : null; }

        public bool Play(string animation)
        {
            if (!clips.TryGetValue(animation, out var clip)) return false;
            playing = animation;
            endsAt = Time.time + clip.length;
            return true;
        }

        public bool isPlaying { get { return playing != null && Time.time < endsAt; } }
        public bool IsPlaying(string name) { return playing == name && isPlaying; }
    }

    public partial class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Any name is stored here. Unity warns and keeps nothing for a parameter the controller
        /// lacks.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
    }

    public partial class ParticleSystem : Component
    {
        public float startLifetime = 1f;
        List<float> deaths = new List<float>();

        public partial struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
            float lifetime;
            bool lifetimeSet;
            public float startLifetime { get { return lifetime; } set { lifetime = value; lifetimeSet = true; } }
            internal float Lifetime(float fallback) { return lifetimeSet ? lifetime : fallback; }
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++) deaths.Add(Time.time + emitParams.Lifetime(startLifetime));
        }

        public void Emit(int count) { Emit(new EmitParams(), count); }

        public int particleCount { get { deaths.RemoveAll(d => d <= Time.time); return deaths.Count; } }

        public void Clear() { deaths.Clear(); }
        /// <summary>
        /// Play and Stop do nothing here. Unity's Play starts emission and Stop halts it.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}

namespace UnityEngine.Experimental.Rendering.LWRP
{
    public partial class Light2D : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
