/*
 * Records a texture, or a webcam feed, into an MP4 file through a movie-capture component, and
 * then moves the finished file to a path chosen when recording stops. Record sets up the capture
 * and starts it. Stop only stores the destination and asks the capture to stop. The file is moved
 * later, in the capture's file-written callback, and that callback is also where Weight gets its
 * value. Until that callback has run for a recording, Weight still holds the previous file's size,
 * or 0.
 */
using UnityEngine;
using CYTATOR.Syverio.Media;
using RenderHeads.Media.AVProMovieCapture;
using System;

namespace CYTATOR.SyverioLive.Media
{
    public class AVProTextureRecorder : AbstractRecorder
    {
        private readonly CaptureFromTexture m_Capture;
        private long m_LastVideoFileWeight;
        private string m_FinalVideoPath;

        public override long Weight => m_LastVideoFileWeight;

        /// <summary>
        /// Read live from the capture statistics, so it keeps growing while a recording is running.
        /// </summary>
        public override long Duration => m_Capture.CaptureStats.TotalEncodedSeconds;

        public override Vector2 Resolution
        {
            get => m_Capture.ResolutionDownscaleCustom;
            set
            {
                // A custom resolution is ignored unless the downscale mode is switched to Custom
                // first.
                m_Capture.ResolutionDownScale = CaptureBase.DownScale.Custom;
                m_Capture.ResolutionDownscaleCustom = value;
            }
        }

        public override bool Recording => m_Capture.IsCapturing();

        public AVProTextureRecorder(CaptureFromWebCamTexture capture)
        {
            m_Capture = capture;
            capture.FrameRate = 30.0f;

            // If no H264 codec is found, the forced codec index is left as the component had it.
            var codec = CodecManager.FindCodec(CodecType.Video, "H264");

            if (codec != null)
            {
                m_Capture.NativeForceVideoCodecIndex = codec.Index;
            }

            // Paired with the removal in the finalizer, which only runs when the garbage collector
            // collects this object.
            m_Capture.CompletedFileWritingAction += OnCompleteFinalFileWriting;
        }

        ~AVProTextureRecorder()
		{
            if(m_Capture != null)
                m_Capture.CompletedFileWritingAction -= OnCompleteFinalFileWriting;
        }

        public override void Record(Texture source)
        {
            m_Capture.AppendFilenameTimestamp = false;
            m_Capture.FilenameExtension = "mp4";
            m_Capture.IsRealTime = true;
            m_Capture.AudioCaptureSource = AudioCaptureSource.None;

            if (m_Capture is CaptureFromWebCamTexture && source is WebCamTexture)
            {
                (m_Capture as CaptureFromWebCamTexture).WebCamTexture = (source as WebCamTexture);
            }
            else
            {
                m_Capture.SetSourceTexture(source);
            }

            // On platforms other than iPhone, capture writes to the system temp folder before the
            // file is moved out.
            m_Capture.OutputFolderPath = Application.platform == RuntimePlatform.IPhonePlayer ? string.Empty : System.IO.Path.GetTempPath();

            m_Capture.StartCapture();
        }

        public override void Stop(string path)
        {
            // Kept in a field because the move happens later, in the completion callback, not
            // here.
            m_FinalVideoPath = path;
            m_Capture.StopCapture();
        }

        private void OnCompleteFinalFileWriting(FileWritingHandler handler)
        {
            CutPastVideoWhenReady(m_FinalVideoPath);

        }

        private void CutPastVideoWhenReady(string path)
        {
            // File.Move throws if the destination already exists, and Weight is then not updated.
            System.IO.File.Move(m_Capture.LastFilePath, path);
            System.IO.FileInfo videoFile = new System.IO.FileInfo(path);
            m_LastVideoFileWeight = videoFile.Length;
        }
    }
}
