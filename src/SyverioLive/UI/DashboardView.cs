/*
 * Sets up the dashboard screen. On display it creates the assessment result and replay control
 * panels, sets the title, shows the background, builds the dashboard timeline and makes the main
 * camera orbit the focused avatar. The camera behaviour found on entry is stored and put back when
 * the view ends, so BeginDisplay must run before EndDisplay for that restore to hold the right
 * value. A snapshot click asks for a folder, then writes a capture of the game panel there, plus
 * one of the media panel when a video is playing.
 */
using CYTATOR.Syverio.camera;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Media;
using CYTATOR.Syverio.UI;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.StandaloneFileBrowser;
using CYTATOR.Syverio.Ergo;
using System;
using System.IO;
using System.Security;
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    public class DashboardView : AbstractView
    {
        [SerializeField]
        private RectTransform m_RapidAssessmentContainer;
        [SerializeField]
        private RectTransform m_MediaPanel;
        [SerializeField]
        private RectTransform m_GamePanel;

        private CameraBehavior m_LastCameraBehaviour;
        /// <summary>
        /// Starts at the desktop path and is replaced by each folder accepted for a snapshot, so
        /// the next folder dialog opens where the last one was saved.
        /// </summary>
        private string m_LastScreenshotFolder = UserSession.DesktopPath;

        protected override void BeginDisplay()
        {
            GuiPanelsManager.GeneratePanel(GuiPanelType.AssessmentResult, m_RapidAssessmentContainer);
            GuiPanelsManager.GeneratePanel(GuiPanelType.CustomReplayControls, transform)
                .GetComponent<CustomReplayControlGUI>().SnapshotButton.onClick.AddListener(TakeSnapshot);

            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                var applicationView = MonoBehaviourSingleton<ApplicationView>.Instance;
                applicationView.LayoutInformation.TitleText = "DASHBOARD";
                applicationView.Background.Activate();
                applicationView.GenerateDashboardTimeline();
            }

            UpdateDashboardCamera();
        }

        protected override void EndDisplay()
        {
            if (MonoBehaviourSingleton<MainCameraController>.Exists)
            {
                MonoBehaviourSingleton<MainCameraController>.Instance.BehaviorType = m_LastCameraBehaviour;
            }

            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                MonoBehaviourSingleton<ApplicationView>.Instance.DestroyDashboardTimeline();
            }

            GuiPanelsManager.DestroyPanel(GuiPanelType.AssessmentResult);
            GuiPanelsManager.DestroyPanel(GuiPanelType.CustomReplayControls);
        }

        private void TakeSnapshot()
        {
            var folder = FileBrowser.OpenSingleFolder(I18n.Tr("Select Folder"), m_LastScreenshotFolder);

            // An empty result, such as a cancelled dialog, or a folder that fails the directory
            // check skips capturing and falls through to the error message below.
            if (!string.IsNullOrEmpty(folder) && FileUtil.CheckDirectory(folder))
            {
                m_LastScreenshotFolder = folder;

                // The capture is deferred to the end of the frame, after rendering, so the panels'
                // finished pixels can be read.
                this.StartEndOfFrameCoroutine(delegate
                {
                    try
                    {
                        m_GamePanel.CaptureTexture2D(folder);
                        if (MonoBehaviourSingleton<MediaPlatform>.Instance.PlayingVideo)
                        {
                            m_MediaPanel.CaptureTexture2D(folder);
                        }
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is SecurityException)
                    {
                        // Only IO, access and security failures are caught and shown to the user;
                        // any other exception from the capture is not handled here.
                        Debug.LogError("DashboardView: Invalid access rights.");
                        PopupManager.OpenMessageBox("Invalid access rights.", null, PopupType.Error);
                    }
                });

                // Returning here keeps the error message below for the rejected-folder case only;
                // capture failures are reported inside the deferred callback instead.
                return;
            }

            Debug.LogError("DashboardView: Unable to save screenshots.");
            PopupManager.OpenMessageBox("Unable to save screenshots.", null, PopupType.Error);
        }

        private void UpdateDashboardCamera()
        {
            var cameraController = MonoBehaviourSingleton<MainCameraController>.Instance;
            // The previous behaviour is saved before switching, so EndDisplay can restore it.
            m_LastCameraBehaviour = cameraController.BehaviorType;
            cameraController.BehaviorType = CameraBehavior.Target;
            // Requires the Target behaviour to be a MouseOrbitTarget, since the as-cast gives null
            // otherwise and the next call would fail.
            var mouseOrbit = cameraController.AbstractBehavior as MouseOrbitTarget;
            mouseOrbit.SetTarget(MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar);
        }
    }
}
