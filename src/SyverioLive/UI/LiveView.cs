/*
 * Builds the live capture screen. It creates the timeline, recorder and assessment result panels
 * and installs a custom header whose toggle slides the bottom panel. When the focused avatar has a
 * webcam solution, that solution draws its 2D avatar into the camera rendering area. The
 * recorder's webcam dropdown is wired to the camera stream panel and to the media player. Outside
 * the editor, starting a recording goes through TryStartRecord, which records only while the
 * webcam is streaming and otherwise offers to turn the stream on. EndDisplay removes the header
 * and the three panels.
 */
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Common;
using CYTATOR.SyverioLive.Mediapipe;
using CYTATOR.Syverio.Playback;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.UI;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.Syverio.Storage.Exporter.Excel;
using UnityEngine;
using UnityEngine.UI;
using WhiteCat.Tween;

namespace CYTATOR.SyverioLive.UI
{
    public class LiveView : AbstractView
    {
        [SerializeField]
        private RectTransform m_LiveTimelineContainer;
        [SerializeField]
        private RectTransform m_RecorderContainer;
        [SerializeField]
        private RectTransform m_RapidAssessmentContainer;
        [SerializeField]
        private Tweener m_BottomPanelTweener;
        [SerializeField]
        private CameraStreamGUI m_MediaPlatformGUI;
        [SerializeField]
        private LiveHeader m_LiveHeaderPrefab;
        [SerializeField]
        private RectTransform m_CameraRendering;

        public RectTransform CameraRendering => m_CameraRendering;

        private AssessmentResultGui m_LiveAssessmentGUI;

        protected override void BeginDisplay()
        {
            GuiPanelsManager.GeneratePanel(GuiPanelType.Timeline, m_LiveTimelineContainer);
            var recorderGUI = GuiPanelsManager.GeneratePanel(GuiPanelType.Recorder, m_RecorderContainer).GetComponent<RecorderGUI>();
            GuiPanelsManager.GeneratePanel(GuiPanelType.AssessmentResult, m_RapidAssessmentContainer).GetComponent<AssessmentResultGui>();

            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                var applicationView = MonoBehaviourSingleton<ApplicationView>.Instance;
                var liveHeader = applicationView.CustomHeader.SetCustomContent(m_LiveHeaderPrefab);
                applicationView.LayoutInformation.TitleText = "LIVE";
                applicationView.Background.Deactivate();
                applicationView.ResetDashboardTimeline();

                // Every change of the header toggle, whether on or off, calls Toggle on the
                // tweener, so the bottom panel's position relies on the tween direction staying in
                // step with the toggle.
                liveHeader.BottomPanelToggle.onValueChanged.AddListener(x =>
                {
                    m_BottomPanelTweener.Toggle();
                });

                // Only an avatar carrying a WebcamSolution gets its 2D avatar manager loaded into
                // CameraRendering; other avatars are left as they are.
                if (MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar.TryGetComponent<WebcamSolution>(out var webcamSolution))
                {
                    webcamSolution.Load2DAvatarManager(CameraRendering);
                }
            }

            // In the editor the recorder keeps its default start behaviour, so recording there
            // does not require a streaming webcam.
            if (!Application.isEditor)
            {
                recorderGUI.SetStartRecordBehavior(TryStartRecord);
            }

            var webcamManagerGUI = recorderGUI.GetComponent<WebcamManagerGUI>();
            webcamManagerGUI.SetUp(m_MediaPlatformGUI);
            // Choosing a different camera in the dropdown opens it at once in the media player.
            webcamManagerGUI.OnWebcamSelected += MonoBehaviourSingleton<MediaPlatform>.Instance.OpenWebcamPlayer;
        }

        private void Start()
        {
            // Disables the tween and places it at the end of a forward run, so the bottom panel
            // starts in its final forward state instead of animating when the scene loads.
            m_BottomPanelTweener.enabled = false;
            m_BottomPanelTweener.normalizedTime = 1.0f;

            if (!m_BottomPanelTweener.isForward)
            {
                m_BottomPanelTweener.ReverseDirection();
            }
        }

        protected override void EndDisplay()
        {
            if (m_LiveAssessmentGUI)
            {
                Destroy(m_LiveAssessmentGUI.gameObject);
                m_LiveAssessmentGUI = null;
            }

            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                MonoBehaviourSingleton<ApplicationView>.Instance.CustomHeader.RemoveCustomContent(m_LiveHeaderPrefab);
            }

            GuiPanelsManager.DestroyPanel(GuiPanelType.Timeline);
            GuiPanelsManager.DestroyPanel(GuiPanelType.Recorder);
            GuiPanelsManager.DestroyPanel(GuiPanelType.AssessmentResult);
        }

        private void TryStartRecord()
        {
            if (MonoBehaviourSingleton<MediaPlatform>.Instance.StreamingWebcam)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.StartRecording();
                return;
            }

            // The popup's confirm button reads MOVIE CAPTURE. Confirming only turns on the stream
            // through ToggleWebcam; recording does not start, so the user has to start it again.
            PopupManager.OpenMessageBox(I18n.Tr("Click on the 'MOVIE CAPTURE' button to activate the video stream of the webcam before starting a recording."),
            popup =>
            {
                if (popup.Validated)
                {
                    m_MediaPlatformGUI.ToggleWebcam(true);
                }
            },
            PopupType.Warning, I18n.Tr("MOVIE CAPTURE"), I18n.Tr("Cancel"));
        }
    }
}
