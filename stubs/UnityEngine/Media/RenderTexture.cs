// Stand-in of Unity's RenderTexture and Graphics.Blit (UnityEngine): a render target is a texture in memory; Blit copies pixels.
using System;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            this.format = format;
            Allocate(width, height);
        }

        /// <summary>The render target ReadPixels reads; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }

        public bool Create() => true;
        public bool IsCreated() => true;
        public void Release() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, Vector2.one, Vector2.zero);

        /// <summary>Draws source over dest (nearest pixel), dest's uv (u, v) showing source's uv (u, v) * scale + offset.</summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            if (dest == null) return;
            Color32[] src = source.Pixels;
            int sw = source.m_Width, sh = source.m_Height, dw = dest.m_Width, dh = dest.m_Height;
            if (sw == 0 || sh == 0) return;
            for (int y = 0; y < dh; y++)
            {
                int sy = Math.Clamp((int)Math.Floor(((y + 0.5f) / dh * scale.y + offset.y) * sh), 0, sh - 1);
                for (int x = 0; x < dw; x++)
                {
                    int sx = Math.Clamp((int)Math.Floor(((x + 0.5f) / dw * scale.x + offset.x) * sw), 0, sw - 1);
                    dest.m_Pixels[y * dw + x] = src[sy * sw + sx];
                }
            }
        }
    }
}
