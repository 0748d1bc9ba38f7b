// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite, Graphics and ImageConversion: textures keep
// their pixels in memory (8 bits a channel, rows from the bottom), encode and decode PNG and JPG for real;
// render targets hold nothing, since nothing is drawn, so reading one gives blank (opaque black) pixels.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public abstract class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width => m_width;
        public virtual int height => m_height;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_name = "";
            Resize(width, height);
            format = textureFormat;
        }

        internal override void AfterClone(Object original) { pixels = (Color32[])pixels.Clone(); }

        void Resize(int w, int h)
        {
            m_width = Math.Max(0, w);
            m_height = Math.Max(0, h);
            pixels = new Color32[m_width * m_height];
        }

        public TextureFormat format { get; private set; }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Math.Clamp(v, 0, size - 1);
            v %= size;
            return v < 0 ? v + size : v;
        }

        Color32 Store(Color c)
        {
            Color32 p = c;
            if (format == TextureFormat.RGB24) p.a = 255;
            return p;
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0) return Color.clear;
            return pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
            pixels[y * m_width + x] = Store(color);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                Debug.LogError("SetPixels called with invalid number of pixels in the array");
                return;
            }
            for (int i = 0; i < colors.Length; i++) pixels[i] = Store(colors[i]);
        }

        // The texel centres sit at half-pixel offsets, as the GPU samples them.
        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels.Length == 0) return Color.clear;
            float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(bottom, top, ty);
        }

        // Copies a block of the current render target (RenderTexture.active, else the screen).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int tw = rt != null ? rt.width : Screen.width, th = rt != null ? rt.height : Screen.height;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (sx < 0 || sy < 0 || sx + w > tw || sy + h > th)
            {
                Debug.LogError("Trying to read pixel out of bounds");
                return;
            }
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        // Uploads to the GPU in Unity; here the pixels are already where they are read from.
        public void Apply() { }

        internal Color32[] Pixels32 => pixels;

        internal void Load(Color32[] px, int w, int h, TextureFormat f)
        {
            m_width = w; m_height = h; pixels = px; format = f;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_name = "";
            m_width = width;
            m_height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        // A render texture holds no GPU memory here, so there is nothing to discard or free.
        public void DiscardContents() { }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        Vector2 pivotPixels;
        float unitPixels;

        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                unitPixels = pixelsPerUnit,
                m_name = ""
            };
        }

        // Local bounds: the rect in world units, placed around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / unitPixels;
                Vector2 centre = (rect.size * 0.5f - pivotPixels) / unitPixels;
                return new Bounds(centre, size);
            }
        }
    }

    public static class Graphics
    {
        // Nothing is drawn, so a blit leaves the destination as it is.
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) =>
            ImageCodecs.EncodePng(tex.Pixels32, tex.width, tex.height, tex.format != TextureFormat.RGB24);

        public static byte[] EncodeToJPG(this Texture2D tex, int quality) =>
            ImageCodecs.EncodeJpg(tex.Pixels32, tex.width, tex.height, quality);

        public static byte[] EncodeToJPG(this Texture2D tex) => EncodeToJPG(tex, 75);

        // Reads a PNG into the texture, which takes the image's size; other data leaves it as it was.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (!ImageCodecs.DecodePng(data, out var px, out int w, out int h, out bool alpha)) return false;
            tex.Load(px, w, h, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24);
            return true;
        }
    }
}
