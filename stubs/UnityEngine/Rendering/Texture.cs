// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: a size, sampling settings and a pixel buffer in memory; ReadPixels copies from the active render texture, EncodeToPNG writes a real PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum TextureWrapMode { Clamp = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1 }

    public class Texture : Object
    {
        [SerializeField] internal int _width, _height;
        [SerializeField] internal Color[] pixels = new Color[0];

        public int width { get { return _width; } }
        public int height { get { return _height; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;

        internal void Allocate(int w, int h)
        {
            _width = Math.Max(w, 0);
            _height = Math.Max(h, 0);
            pixels = new Color[_width * _height];
        }

        internal void Fill(Color c) { for (var i = 0; i < pixels.Length; i++) pixels[i] = c; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D _black, _white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        // Whatever the format, the pixels are kept at 8 bits a channel; there are no mipmaps.
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Allocate(width, height);
        }

        public static Texture2D blackTexture { get { return _black ?? (_black = Solid("UnityBlack", Color.black)); } }
        public static Texture2D whiteTexture { get { return _white ?? (_white = Solid("UnityWhite", Color.white)); } }

        private static Texture2D Solid(string name, Color c)
        {
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
            t.Fill(c);
            return t;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = colors.Select(Quantize).ToArray();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = colors.Select(c => (Color)c).ToArray();
        }

        // Would upload the pixels to the GPU; there is none, and the pixels stay as they are.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // Copies a rectangle of the active render texture (the screen, when none is active) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var from = (Texture)RenderTexture.active ?? RenderTexture.Screen();
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= from._width || sy >= from._height || dx >= _width || dy >= _height) continue;
                    pixels[dy * _width + dx] = Quantize(from.pixels[sy * from._width + sx]);
                }
        }

        // An 8-bit RGBA PNG of the pixels, rows from the top as the format wants.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (var y = _height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < _width; x++)
                {
                    Color32 c = pixels[y * _width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, _width); BigEndian(header, 4, _height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (var i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            var crc = 0xFFFFFFFFu;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }

        private static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        // The pixels keep the precision of the texture's format (8 bits a channel here).
        private Color Quantize(Color c) { return (Color)(Color32)c; }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture() { EngineHost.Resetting += () => active = null; }

        // The screen as a camera that draws nothing leaves it: the main camera's background colour.
        internal static RenderTexture Screen()
        {
            var s = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 0);
            var cam = Camera.main;
            s.Fill(cam != null ? cam.backgroundColor : Color.black);
            return s;
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            Allocate(width, height);
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        // Frees what the texture holds; it stays usable, blank, as the engine creates it again on use.
        public void Release() { Allocate(width, height); }
    }
}
