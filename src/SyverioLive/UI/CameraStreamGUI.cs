/*
 * Drives a webcam live panel. A toggle shows or hides the panel and either opens the shared media
 * player on the user's preferred webcam or stops it. Two buttons flip the media screen vertically
 * or horizontally. While a recording runs, the toggle cannot be clicked. The recorder start and
 * stop handlers are attached in OnEnable and detached in OnDisable, both only when the take
 * manager singleton exists, so each attach is paired with a detach.
 */
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    public class CameraStreamGUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_LivePanel;

        [SerializeField]
        private MediaScreen m_MediaScreen;

        [SerializeField]
        private Button m_VerticalFlip;
        [SerializeField]
        private Button m_HorizontalFlip;

        [SerializeField]
        private Toggle m_StreamToggle;

        /// <summary>
        /// Reads the live panel's own active flag, which ToggleWebcam keeps in step with the
        /// toggle.
        /// </summary>
        public bool CameraStreamOpened => m_LivePanel.activeSelf;

        private void OnEnable()
        {
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                var recorder = MonoBehaviourSingleton<TakeManager>.Instance.Recorder;
                recorder.OnRecordStarted += LockStreamToggle;
                recorder.OnRecordStopped += UnlockStreamToggle;
            }
        }

        private void Start()
        {
            m_VerticalFlip.onClick.AddListener(m_MediaScreen.FlipVertically);
            m_HorizontalFlip.onClick.AddListener(m_MediaScreen.FlipHorizontally);

            // The toggle is reset before its listener is added, so this initial value neither
            // opens nor stops the webcam.
            m_StreamToggle.isOn = false;
            m_StreamToggle.onValueChanged.AddListener(ToggleWebcam);
        }

        private void OnDisable()
        {
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                var recorder = MonoBehaviourSingleton<TakeManager>.Instance.Recorder;
                recorder.OnRecordStarted -= LockStreamToggle;
                recorder.OnRecordStopped -= UnlockStreamToggle;
            }
        }

        /// <summary>
        /// Public so other views can open the stream from code as well as through the toggle.
        /// SetIsOnWithoutNotify at the end keeps the toggle's shown state in step without
        /// re-entering this method through onValueChanged.
        /// </summary>
        public void ToggleWebcam(bool toggleOn)
        {
            m_LivePanel.SetActive(toggleOn);

            if (toggleOn)
            {
                MonoBehaviourSingleton<MediaPlatform>.Instance.OpenWebcamPlayer(UserSession.Instance.PreferredWebcam);
            }
            else
            {
                MonoBehaviourSingleton<MediaPlatform>.Instance.Stop();
            }

            m_StreamToggle.SetIsOnWithoutNotify(toggleOn);
        }

        private void LockStreamToggle()
        {
            m_StreamToggle.interactable = false;
        }

        private void UnlockStreamToggle()
        {
            m_StreamToggle.interactable = true;
        }
    }
}
