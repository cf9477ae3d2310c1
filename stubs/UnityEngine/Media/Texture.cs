// Stand-in of Unity's Texture, Texture2D and TextureFormat (UnityEngine): RGBA32 pixels in memory, row 0 at the bottom.
using System;
using System.IO;
using System.Runtime.InteropServices;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, RGBAFloat = 20, R8 = 63 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    /// <summary>Base of textures; whatever the format, pixels are held as RGBA32, row 0 at the bottom.</summary>
    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Color32[] m_Pixels = new Color32[0];

        public virtual int width { get { Refresh(); return m_Width; } set => throw new NotSupportedException("Texture.width cannot be set"); }
        public virtual int height { get { Refresh(); return m_Height; } set => throw new NotSupportedException("Texture.height cannot be set"); }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>The pixels now (a texture fed from elsewhere, like a webcam, catches up first).</summary>
        internal Color32[] Pixels { get { Refresh(); return m_Pixels; } }
        internal virtual void Refresh() { }

        internal void Allocate(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color32[w * h];
        }

        /// <summary>Pixels of rgba bytes given top row first (as images and video frames are), turned bottom row first.</summary>
        internal static Color32[] FromTopFirst(byte[] rgba, int w, int h)
        {
            var pixels = new Color32[w * h];
            Span<byte> dst = MemoryMarshal.AsBytes(pixels.AsSpan());
            for (int row = 0; row < h; row++)
                rgba.AsSpan((h - 1 - row) * w * 4, w * 4).CopyTo(dst.Slice(row * w * 4));
            return pixels;
        }

        internal static byte[] ToTopFirst(Color32[] pixels, int w, int h)
        {
            var rgba = new byte[w * h * 4];
            ReadOnlySpan<byte> src = MemoryMarshal.AsBytes(pixels.AsSpan());
            for (int row = 0; row < h; row++)
                src.Slice((h - 1 - row) * w * 4, w * 4).CopyTo(rgba.AsSpan(row * w * 4));
            return rgba;
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D s_White;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { format = textureFormat; Allocate(width, height); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public TextureFormat format { get; private set; }

        /// <summary>A 4x4 white texture.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4) { name = "UnityWhite" };
                    Array.Fill(s_White.m_Pixels, new Color32(255, 255, 255, 255));
                }
                return s_White;
            }
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, m_Pixels, m_Pixels.Length);
        public Color[] GetPixels() => Array.ConvertAll(m_Pixels, c => (Color)c);
        public void SetPixels(Color[] colors) { for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colors[i]; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    colors[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return colors;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
        }

        /// <summary>The pixel at (x, y), clamped to the texture.</summary>
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public bool Reinitialize(int width, int height) { Allocate(width, height); return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Reinitialize(width, height); }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        /// <summary>The pixels as RGBA bytes, row 0 at the bottom.</summary>
        public byte[] GetRawTextureData() => MemoryMarshal.AsBytes(m_Pixels.AsSpan()).ToArray();
        public void LoadRawTextureData(byte[] data) => data.AsSpan(0, m_Pixels.Length * 4).CopyTo(MemoryMarshal.AsBytes(m_Pixels.AsSpan()));

        /// <summary>Reads a PNG or JPG image into the texture, taking its size.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (image == null) return false;
            format = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha
                ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            m_Width = image.Width;
            m_Height = image.Height;
            m_Pixels = FromTopFirst(image.Data, image.Width, image.Height);
            return true;
        }

        public byte[] EncodeToPNG() => Encode((writer, rgba, stream) =>
            writer.WritePng(rgba, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream));

        public byte[] EncodeToJPG(int quality = 75) => Encode((writer, rgba, stream) =>
            writer.WriteJpg(rgba, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality));

        byte[] Encode(Action<ImageWriter, byte[], Stream> write)
        {
            using var stream = new MemoryStream();
            write(new ImageWriter(), ToTopFirst(m_Pixels, m_Width, m_Height), stream);
            return stream.ToArray();
        }

        /// <summary>Copies the source rect of the active render texture (or of the blank screen) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Texture from = RenderTexture.active;
            if (from == null) from = ScreenCapture.CaptureScreenshotAsTexture();
            Color32[] src = from.Pixels;
            int sx = (int)source.x, sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
                    if (x >= 0 && y >= 0 && x < from.m_Width && y < from.m_Height && dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height)
                        m_Pixels[dy * m_Width + dx] = src[y * from.m_Width + x];
                }
        }
    }
}
