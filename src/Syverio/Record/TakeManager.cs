using System;
using CYTATOR.Syverio.Animation;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Core;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Playback;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Tracker;
using UnityEngine;

namespace CYTATOR.Syverio.Record
{
    /// <summary>The state of a take recording.</summary>
    public class TakeRecorder
    {
        public bool Recording { get; private set; }
        public DateTime StartDate { get; private set; }
        public float StartTime { get; private set; }

        public event Action OnRecordStarted;
        public event Action OnRecordStopped;

        internal void SetRecording(bool recording)
        {
            Recording = recording;
            if (recording)
            {
                StartDate = DateTime.Now;
                StartTime = Time.time;
                OnRecordStarted?.Invoke();
            }
            else
            {
                OnRecordStopped?.Invoke();
            }
        }
    }

    /// <summary>
    /// Records takes of the focused avatar's motion into the current project and opens takes for replay. It also
    /// runs the focused avatar's assessment every frame (counting no frame while a replay is paused).
    /// </summary>
    public class TakeManager : MonoBehaviourSingleton<TakeManager>
    {
        private const string MOTION_FILE = "MotionCapture";

        private readonly MocapSerializer m_Mocap = new MocapSerializer();
        private SyverioAvatar m_RecordedAvatar;
        private TrackingSystem m_TrackingBeforeReplay;

        public TakeRecorder Recorder { get; } = new TakeRecorder();
        public TakeReplayer Replayer { get; } = new TakeReplayer();
        public Take OpenedTake { get; private set; }
        public bool IsDirty => OpenedTake != null && OpenedTake.IsDirty;

        /// <summary>A recording stopped: the take, its motion file and its mocap entry exist.</summary>
        public event Action<ITake> OnTakeRecorded;
        public event Action<Take> OnTakeLoaded;
        public event Action OnTakeUnloaded;

        private static SyverioAvatar FocusedAvatar => MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;

        public void SaveTakeData()
        {
            OpenedTake?.Save();
        }

        public void StartRecording()
        {
            if (Recorder.Recording || FocusedAvatar == null)
                return;
            StopReplay();
            m_RecordedAvatar = FocusedAvatar;
            m_Mocap.Initialize(m_RecordedAvatar.ParametricBones.GetRecordBones());
            m_RecordedAvatar.Assessment.ResetStatistics();
            Recorder.SetRecording(true);
        }

        /// <summary>Makes the take in the current project with the motion recorded since StartRecording.</summary>
        public void StopRecording()
        {
            if (!Recorder.Recording)
                return;
            float duration = Time.time - Recorder.StartTime;
            var storage = MonoBehaviourSingleton<AbstractTakeStorage>.Instance;
            ITake take = storage.InsertTakeCurrentProject(Recorder.StartDate.ToFormatedString(), Recorder.StartDate, "");
            string fileName = take.GenerateTakeFileName(MOTION_FILE, "bin");
            int frames = m_Mocap.FrameCount;
            long bytes = m_Mocap.Serialize(take.TakeFile(fileName), frames, duration);
            m_Mocap.ClearData();
            storage.InsertMocap(take.ID, TrackingManager.GetTrackerType(m_RecordedAvatar).ToString(), frames, bytes, fileName);
            OnTakeRecorded?.Invoke(take);
            Recorder.SetRecording(false);
        }

        /// <summary>
        /// Opens a take: its video in the media platform, its motion on the focused avatar through the SYVERIO tracker.
        /// </summary>
        public void StartReplay(int takeID)
        {
            var storage = MonoBehaviourSingleton<AbstractTakeStorage>.Instance;
            ITake storageTake = storage.GetTake(takeID);
            if (storageTake == null || Recorder.Recording)
                return;
            StopReplay();

            SyverioAvatar avatar = FocusedAvatar;
            m_TrackingBeforeReplay = TrackingManager.GetTrackerType(avatar);
            OpenedTake = new Take(storageTake);

            IVideo video = storage.GetVideo(takeID);
            float duration = video != null ? (float)video.Duration : 0;
            if (video != null)
                MonoBehaviourSingleton<MediaPlatform>.Instance.OpenVideoPlayer(storageTake.TakeFile(video.Filename));

            IMocap mocap = storage.GetMocap(takeID);
            if (mocap != null && avatar)
            {
                MonoBehaviourSingleton<TrackingManager>.Instance.LoadFocusedTracker(TrackingSystem.SYVERIO);
                var tracker = avatar.GetComponent<SyverioMocapTracker>();
                tracker.Play(storageTake.TakeFile(mocap.Filename));
                duration = tracker.Duration;
            }

            Replayer.Open(duration);
            if (avatar)
                avatar.Assessment.ResetStatistics();
            OnTakeLoaded?.Invoke(OpenedTake);
        }

        /// <summary>Closes the opened take (unsaved changes are dropped) and gives the avatar back its tracker.</summary>
        public void StopReplay()
        {
            if (OpenedTake == null)
                return;
            Replayer.Close();
            if (MonoBehaviourSingleton<MediaPlatform>.Exists)
                MonoBehaviourSingleton<MediaPlatform>.Instance.Stop();
            var trackingManager = MonoBehaviourSingleton<TrackingManager>.Instance;
            bool live = m_TrackingBeforeReplay != TrackingSystem.NONE && m_TrackingBeforeReplay != TrackingSystem.SYVERIO;
            // The take stays open until the live tracker is back: the views that this shows still read it.
            trackingManager.LoadFocusedTracker(live ? m_TrackingBeforeReplay : trackingManager.DefaultTrackingSystem);
            OpenedTake = null;
            OnTakeUnloaded?.Invoke();
        }

        private void Update()
        {
            Replayer.Tick(Time.deltaTime);
        }

        private void LateUpdate()
        {
            SyverioAvatar avatar = FocusedAvatar;
            if (avatar)
                avatar.Assessment.Evaluate(!Replayer.Replaying || Replayer.Playing);
            if (Recorder.Recording && m_RecordedAvatar)
                m_Mocap.AddFrame();
        }
    }
}
