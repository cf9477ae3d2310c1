/*
 * Records the webcam into a take's folder, driven by two singleton events. When a recording
 * starts, it creates the texture recorder once, sizes it by the HD setting and starts capture.
 * When a take is recorded, it stops capture into the take's file. It then waits, one frame at a
 * time, until that file exists before storing the video's duration and size in take storage. Both
 * events are hooked only if their singletons exist when Start runs.
 */
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio;
using RenderHeads.Media.AVProMovieCapture;
using System.Collections;
using System.IO;
using UnityEngine;

namespace CYTATOR.SyverioLive.Media
{
    [RequireComponent(typeof(CaptureFromWebCamTexture))]
    public class MediaRecorder : MonoBehaviour
    {
        private IRecorder m_Recorder;

        private void Start()
        {
            if (MonoBehaviourSingleton<MediaPlatform>.Exists)
            {
                MonoBehaviourSingleton<MediaPlatform>.Instance.OnStartRecord += StartRecord;                
            }

            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.OnTakeRecorded += StopRecord;
            }
        }

        private void OnDestroy()
        {
            if (MonoBehaviourSingleton<MediaPlatform>.Exists)
            {
                MonoBehaviourSingleton<MediaPlatform>.Instance.OnStartRecord -= StartRecord;
            }

            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.OnTakeRecorded -= StopRecord;
            }
        }

        private void StartRecord(WebCamTexture texture)
        {
            // Created on the first recording and reused afterwards, so the capture component's
            // callback is subscribed only once.
            if (m_Recorder == null)
            {
                m_Recorder = new AVProTextureRecorder(GetComponent<CaptureFromWebCamTexture>());
            }

            Vector2 originalResolution = new Vector2(texture.width, texture.height);
            m_Recorder.Resolution = UserSession.Instance.HDQualityRecord ? HighResolution(originalResolution) : LowResolution(originalResolution);
            m_Recorder.Record(texture);
        }

        private void StopRecord(ITake take)
        {
            // Ignores takes recorded while no capture is running, so nothing is stopped or
            // inserted for them.
            if(m_Recorder != null && m_Recorder.Recording)
            {
                // Produces a name such as "Video-<formatted date>.mp4" from the take's date.
                var videoName = Path.ChangeExtension($"Video-{take.Date.ToFormatedFileName()}", "mp4");
                m_Recorder.Stop(take.TakeFile(videoName));
                StartCoroutine(InsertVideoWhenWritten(take, videoName));
            }
        }

        /// <summary>
        /// The recorder completes the file after Stop and moves it into the take's folder: only then
        /// do Duration and Weight describe this video.
        /// </summary>
        private IEnumerator InsertVideoWhenWritten(ITake take, string videoName)
        {
            // Has no timeout: if the move never happens, this coroutine keeps polling every frame.
            while (!File.Exists(take.TakeFile(videoName)))
                yield return null;
            MonoBehaviourSingleton<AbstractTakeStorage>.Instance.InsertVideo(take.ID, m_Recorder.Duration, m_Recorder.Weight, videoName);
        }

        /// <summary>
        /// Fixed 320 width, height keeps the aspect and is truncated: 1280x720 gives 320x180.
        /// </summary>
        private Vector2 LowResolution(Vector2 original) => new Vector2(320, (int)(320 * (original.y / original.x)));

        /// <summary>
        /// Width capped at 720, aspect kept: 1280x720 gives 720x405, while 640x480 stays 640x480.
        /// </summary>
        private Vector2 HighResolution(Vector2 original) => new Vector2(Mathf.Min(original.x, 720), Mathf.Min(original.x, 720) * (original.y / original.x));
    }
}
