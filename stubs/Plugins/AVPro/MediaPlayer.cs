// Stand-in of AVPro Video's MediaPlayer (RenderHeads.Media.AVProVideo): opens a video file and decodes its frames on demand with ffmpeg.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL }

    public enum ErrorCode { None }

    public class MediaPath
    {
        public string Path;
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { FirstFrameReady }
    }

    public interface IMediaControl
    {
        void Seek(double time);
        void SeekFast(double time);
        void SeekToFrame(int frame, float overrideFrameRate = 0f);
        int GetCurrentTimeFrames(float overrideFrameRate = 0f);
    }

    public interface IMediaInfo
    {
        int GetVideoWidth();
        int GetVideoHeight();
        /// <summary>Seconds.</summary>
        double GetDuration();
        int GetDurationFrames(float overrideFrameRate = 0f);
    }

    public class MediaPlayer : MonoBehaviour
    {
        public bool AutoOpen = true;
        public bool AutoStart = true;
        public float PlaybackRate = 1f;
        public MediaPath MediaPath = new MediaPath();
        public MediaPlayerEvent Events = new MediaPlayerEvent();

        private readonly FfmpegVideo m_Video = new FfmpegVideo();
        private bool m_Playing;
        private bool m_FirstFrameReady;

        public IMediaControl Control => m_Video;
        public IMediaInfo Info => m_Video;
        internal Texture2D Frame => m_Video.Texture;

        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            MediaPath.Path = path;
            AutoStart = autoPlay;
            m_Playing = m_FirstFrameReady = false;
            if (m_Video.Open(path))
                return true;
            Debug.LogError($"MediaPlayer: cannot open {path}");
            return false;
        }

        public void Play()
        {
            if (m_Video.IsFinished)
                m_Video.Seek(0);
            m_Playing = true;
        }

        public void Pause() => m_Playing = false;

        public void Stop() => m_Playing = false;

        private void Start()
        {
            if (AutoOpen && !m_Video.IsOpen && !string.IsNullOrEmpty(MediaPath.Path))
                OpenMedia(MediaPathType.AbsolutePathOrURL, MediaPath.Path, AutoStart);
        }

        private void Update()
        {
            if (!m_Video.IsOpen)
                return;
            if (m_Playing)
            {
                m_Video.Seek(m_Video.Time + Time.deltaTime * PlaybackRate);
                m_Playing = !m_Video.IsFinished;
            }
            if (!m_FirstFrameReady)
            {
                m_Video.Seek(m_Video.Time);
                m_FirstFrameReady = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
                if (AutoStart)
                    Play();
            }
        }

        private void OnDestroy() => m_Video.Close();
    }

    /// <summary>
    /// One video stream read by a sequential ffmpeg decoder: moving forward reads on, moving back or far ahead restarts
    /// it with an accurate seek. Only the shown frame is held.
    /// </summary>
    internal sealed class FfmpegVideo : IMediaControl, IMediaInfo
    {
        private string m_Path;
        private int m_Width, m_Height, m_FrameCount;
        private double m_FrameRate;
        private Process m_Decoder;
        private int m_Next, m_Shown;
        private byte[] m_Raw;
        private Color32[] m_Pixels;

        public double Time { get; private set; }
        public Texture2D Texture { get; private set; }
        public bool IsOpen => m_Path != null;
        public bool IsFinished => IsOpen && Time >= GetDuration();

        public bool Open(string path)
        {
            Close();
            var values = new Dictionary<string, string>();
            using (Process probe = RenderHeads.Media.Ffmpeg.Start("ffprobe", false, true, "-v", "error", "-select_streams", "v:0",
                "-show_entries", "stream=width,height,avg_frame_rate,r_frame_rate,nb_frames:format=duration", "-of", "default=nw=1", path))
            {
                foreach (string line in probe.StandardOutput.ReadToEnd().Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        values[line.Substring(0, eq)] = line.Substring(eq + 1).Trim();
                }
                probe.WaitForExit();
                if (probe.ExitCode != 0 || !values.ContainsKey("width"))
                    return false;
            }
            m_Width = int.Parse(values["width"]);
            m_Height = int.Parse(values["height"]);
            m_FrameRate = Rate(values["avg_frame_rate"]);
            if (!(m_FrameRate > 0))
                m_FrameRate = Rate(values["r_frame_rate"]);
            if (!values.TryGetValue("nb_frames", out string frames) || !int.TryParse(frames, out m_FrameCount))
                m_FrameCount = (int)Math.Round(double.Parse(values["duration"], CultureInfo.InvariantCulture) * m_FrameRate);
            m_Raw = new byte[m_Width * m_Height * 4];
            m_Pixels = new Color32[m_Width * m_Height];
            Texture = new Texture2D(m_Width, m_Height, TextureFormat.RGBA32, false);
            m_Path = path;
            return true;
        }

        public void Close()
        {
            Kill();
            m_Path = null;
            m_Shown = -1;
            Time = 0;
        }

        public int GetVideoWidth() => m_Width;
        public int GetVideoHeight() => m_Height;
        public double GetDuration() => m_FrameRate > 0 ? m_FrameCount / m_FrameRate : 0;
        public int GetDurationFrames(float overrideFrameRate = 0f) => overrideFrameRate > 0 ? (int)Math.Round(GetDuration() * overrideFrameRate) : m_FrameCount;
        public int GetCurrentTimeFrames(float overrideFrameRate = 0f) => FrameAt(Time, overrideFrameRate);
        public void SeekFast(double time) => Seek(time);
        public void SeekToFrame(int frame, float overrideFrameRate = 0f) => Seek(frame / (overrideFrameRate > 0 ? overrideFrameRate : m_FrameRate));

        /// <summary>Moves to time (seconds) and decodes the frame shown there before returning.</summary>
        public void Seek(double time)
        {
            if (!IsOpen)
                return;
            Time = Math.Clamp(time, 0, GetDuration());
            int frame = FrameAt(Time, 0);
            if (frame == m_Shown)
                return;
            if (m_Decoder == null || frame < m_Next || frame - m_Next > 30)
                Restart(frame);
            bool read = false;
            while (m_Next <= frame && m_Decoder.StandardOutput.BaseStream.ReadAtLeast(m_Raw, m_Raw.Length, false) == m_Raw.Length)
            {
                m_Next++;
                read = true;
            }
            m_Shown = frame;
            if (!read)
                return;
            // ffmpeg gives the top row first; a texture's row 0 is the bottom.
            for (int y = 0, i = 0; y < m_Height; y++)
                for (int x = 0, p = (m_Height - 1 - y) * m_Width; x < m_Width; x++, p++, i += 4)
                    m_Pixels[p] = new Color32(m_Raw[i], m_Raw[i + 1], m_Raw[i + 2], m_Raw[i + 3]);
            Texture.SetPixels32(m_Pixels);
            Texture.Apply();
        }

        private int FrameAt(double time, float rate)
        {
            int count = GetDurationFrames(rate);
            return Math.Clamp((int)Math.Floor(time * (rate > 0 ? rate : m_FrameRate) + 1e-6), 0, Math.Max(count - 1, 0));
        }

        private void Restart(int frame)
        {
            Kill();
            // Half a frame before the frame's time, so the accurate seek keeps that frame first.
            string start = (Math.Max(frame - 0.5, 0) / m_FrameRate).ToString("R", CultureInfo.InvariantCulture);
            m_Decoder = RenderHeads.Media.Ffmpeg.Start("ffmpeg", false, true, "-v", "error", "-ss", start, "-i", m_Path, "-map", "0:v:0",
                "-fps_mode", "passthrough", "-f", "rawvideo", "-pix_fmt", "rgba", "-");
            m_Next = frame;
        }

        private void Kill()
        {
            if (m_Decoder == null)
                return;
            m_Decoder.Kill();
            m_Decoder.Dispose();
            m_Decoder = null;
        }

        private static double Rate(string fraction)
        {
            string[] parts = fraction.Split('/');
            return double.Parse(parts[0], CultureInfo.InvariantCulture) / (parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : 1);
        }
    }
}
