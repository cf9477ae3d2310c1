// Stand-in of AVPro Movie Capture (RenderHeads.Media.AVProMovieCapture): pipes a texture's pixels, one video frame per engine frame, to ffmpeg.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RenderHeads.Media.AVProMovieCapture
{
    public enum CodecType { Video }

    public enum AudioCaptureSource { None }

    public class Codec
    {
        public int Index;
        internal string Name;
    }

    public static class CodecManager
    {
        /// <summary>The codecs the stand-in encodes with: H264 (lossless, through libx264rgb).</summary>
        private static readonly List<Codec> s_VideoCodecs = new List<Codec> { new Codec { Index = 0, Name = "H264" } };

        public static Codec FindCodec(CodecType type, string name) => s_VideoCodecs.Find(c => c.Name == name);
    }

    public class CaptureStats
    {
        internal int EncodedFrames;
        internal float FrameRate;

        public uint TotalEncodedSeconds => FrameRate > 0 ? (uint)(EncodedFrames / FrameRate) : 0;
    }

    /// <summary>Given to CompletedFileWritingAction once the file is written.</summary>
    public class FileWritingHandler
    {
    }

    public class CaptureBase : MonoBehaviour
    {
        public enum DownScale { Original, Custom }

        public float FrameRate = 30f;
        public DownScale ResolutionDownScale = DownScale.Original;
        public Vector2 ResolutionDownscaleCustom;
        /// <summary>
        /// Never read here: every capture encodes with libx264rgb at quantizer 0 whatever this
        /// index holds, whereas the plugin uses it to force one of its native video codecs.
        /// </summary>
        public int NativeForceVideoCodecIndex = -1;
        public bool AppendFilenameTimestamp = true;
        public string FilenameExtension = "mp4";
        public bool IsRealTime = true;
        public AudioCaptureSource AudioCaptureSource = AudioCaptureSource.None;
        public string OutputFolderPath = "Captures";
        public Action<FileWritingHandler> CompletedFileWritingAction;

        private Process m_Encoder;
        private int m_Width, m_Height, m_OutWidth, m_OutHeight;
        private byte[] m_Raw;

        public string LastFilePath { get; private set; }
        public CaptureStats CaptureStats { get; private set; } = new CaptureStats();

        protected virtual Texture Source => null;

        public bool IsCapturing() => m_Encoder != null;

        public virtual bool StartCapture()
        {
            Texture source = Source;
            if (IsCapturing() || source == null || source.width <= 0 || source.height <= 0)
                return false;
            m_Width = source.width;
            m_Height = source.height;
            bool custom = ResolutionDownScale == DownScale.Custom;
            m_OutWidth = custom ? (int)ResolutionDownscaleCustom.x : m_Width;
            m_OutHeight = custom ? (int)ResolutionDownscaleCustom.y : m_Height;
            m_Raw = new byte[m_OutWidth * m_OutHeight * 4];
            string name = "MovieCapture" + (AppendFilenameTimestamp ? DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss") : "") + "." + FilenameExtension;
            string folder = Path.GetFullPath(string.IsNullOrEmpty(OutputFolderPath) ? "." : OutputFolderPath);
            Directory.CreateDirectory(folder);
            LastFilePath = Path.Combine(folder, name);
            CaptureStats = new CaptureStats { FrameRate = FrameRate };
            m_Encoder = RenderHeads.Media.Ffmpeg.Start("ffmpeg", true, false, "-v", "error", "-y", "-f", "rawvideo", "-pix_fmt", "rgba",
                "-s", $"{m_OutWidth}x{m_OutHeight}", "-r", FrameRate.ToString(CultureInfo.InvariantCulture), "-i", "-",
                "-c:v", "libx264rgb", "-qp", "0", LastFilePath);
            return true;
        }

        /// <summary>Ends the file, waits for ffmpeg to write it, then raises CompletedFileWritingAction.</summary>
        public virtual void StopCapture()
        {
            if (!IsCapturing())
                return;
            m_Encoder.StandardInput.Close();
            m_Encoder.WaitForExit();
            if (m_Encoder.ExitCode != 0)
                Debug.LogError($"Movie capture: ffmpeg failed writing {LastFilePath}");
            m_Encoder.Dispose();
            m_Encoder = null;
            CompletedFileWritingAction?.Invoke(new FileWritingHandler());
        }

        private void LateUpdate()
        {
            if (!IsCapturing())
                return;
            Texture source = Source;
            // Only WebCamTexture and Texture2D sources are read, so a RenderTexture source writes
            // no frames in this stub, while the plugin's texture capture takes a RenderTexture.
            Color32[] pixels = source is WebCamTexture webcam ? webcam.GetPixels32() : source is Texture2D texture ? texture.GetPixels32() : null;
            if (pixels == null || pixels.Length != m_Width * m_Height)
                return;
            // Rows go top first to ffmpeg (a texture's row 0 is the bottom), each output pixel the nearest source pixel.
            for (int y = 0, i = 0; y < m_OutHeight; y++)
            {
                int row = (m_Height - 1 - (2 * y + 1) * m_Height / (2 * m_OutHeight)) * m_Width;
                for (int x = 0; x < m_OutWidth; x++, i += 4)
                {
                    Color32 pixel = pixels[row + (2 * x + 1) * m_Width / (2 * m_OutWidth)];
                    m_Raw[i] = pixel.r;
                    m_Raw[i + 1] = pixel.g;
                    m_Raw[i + 2] = pixel.b;
                    m_Raw[i + 3] = pixel.a;
                }
            }
            m_Encoder.StandardInput.BaseStream.Write(m_Raw, 0, m_Raw.Length);
            CaptureStats.EncodedFrames++;
        }
    }

    public class CaptureFromTexture : CaptureBase
    {
        private Texture m_Source;

        protected override Texture Source => m_Source;

        public void SetSourceTexture(Texture texture) => m_Source = texture;
    }

    public class CaptureFromWebCamTexture : CaptureFromTexture
    {
        public WebCamTexture WebCamTexture
        {
            get => Source as WebCamTexture;
            set => SetSourceTexture(value);
        }
    }
}
