// Stand-in of the MediaPipe plugin's TextureFramePool and TextureFrame (Mediapipe.Unity): frames read on the CPU.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mediapipe.Unity
{
    /// <summary>Lends texture frames of one size and format; a frame comes back to the pool when released.</summary>
    public class TextureFramePool : MonoBehaviour
    {
        const int POOL_SIZE = 10;

        readonly Queue<TextureFrame> m_Available = new Queue<TextureFrame>();
        int m_Width;
        int m_Height;
        TextureFormat m_Format = TextureFormat.RGBA32;
        int m_Lent;

        public void ResizeTexture(int width, int height, TextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Format = format;
            m_Available.Clear();
            m_Lent = 0;
        }

        /// <summary>False while all the pool's frames are lent.</summary>
        public bool TryGetTextureFrame(out TextureFrame textureFrame)
        {
            if (m_Available.Count == 0 && m_Lent >= POOL_SIZE)
            {
                textureFrame = null;
                return false;
            }
            textureFrame = m_Available.Count > 0 ? m_Available.Dequeue() : new TextureFrame(new Texture2D(m_Width, m_Height, m_Format, false), OnRelease);
            m_Lent++;
            return true;
        }

        void OnRelease(TextureFrame textureFrame)
        {
            if (textureFrame.width == m_Width && textureFrame.height == m_Height && textureFrame.format == m_Format)
            {
                m_Lent--;
                m_Available.Enqueue(textureFrame);
            }
        }
    }

    public class TextureFrame
    {
        readonly Texture2D m_Texture;
        readonly Action<TextureFrame> m_OnRelease;

        internal TextureFrame(Texture2D texture, Action<TextureFrame> onRelease)
        {
            m_Texture = texture;
            m_OnRelease = onRelease;
        }

        public int width => m_Texture.width;
        public int height => m_Texture.height;
        public TextureFormat format => m_Texture.format;

        public void ReadTextureFromOnCPU(WebCamTexture sourceTexture)
        {
            m_Texture.SetPixels32(sourceTexture.GetPixels32());
            m_Texture.Apply();
        }

        public void ReadTextureFromOnCPU(Texture2D sourceTexture)
        {
            m_Texture.SetPixels32(sourceTexture.GetPixels32());
            m_Texture.Apply();
        }

        /// <summary>Any other texture is drawn into a render texture, whose pixels are then read.</summary>
        public void ReadTextureFromOnCPU(Texture sourceTexture)
        {
            var renderTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(sourceTexture, renderTexture);
            var active = RenderTexture.active;
            RenderTexture.active = renderTexture;
            m_Texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            m_Texture.Apply();
            RenderTexture.active = active;
            renderTexture.Release();
        }

        /// <summary>The frame's pixels as an SRGBA image, rows as the texture holds them (bottom row first).</summary>
        public ImageFrame BuildImageFrame() => new ImageFrame(width, height, m_Texture.GetRawTextureData());

        public void Release() => m_OnRelease(this);
    }
}
