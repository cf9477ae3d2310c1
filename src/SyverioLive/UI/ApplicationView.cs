/*
 * Singleton root of the live application's UI. It holds scene references to the four main views,
 * the main menu, the right and bottom panels and the header widgets, checks them at Start, and
 * then hands the initial Live view to MainMenu. It also builds and removes the dashboard timeline
 * in the bottom panel. Two fields keep the timeline's zoom range, so a regenerated timeline
 * reopens at the zoom it had when it was destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using CYTATOR;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.UI;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Labeling.UI;
using CYTATOR.Syverio.Tracker;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.IO;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.Core;

namespace CYTATOR.SyverioLive.UI
{
    public class ApplicationView : MonoBehaviourSingleton<ApplicationView>
    {
        #region Parameters

        public ProjectView ProjectView;
        public LiveView LiveView;
        public DashboardView DashboardView;
        public StatisticsView StatisticsView;

        // Main Menu
        public MainMenu MainMenu;
        public RightPanelController RightPanelController;
        public BottomPanelController BottomPanelController;
        public CustomHeaderGUI CustomHeader;
        public LayoutInformationGUI LayoutInformation;

        public GameObject Background;

        /// <summary>
        /// Zoom range saved by DestroyDashboardTimeline and restored by GenerateDashboardTimeline;
        /// a maximum of 0 means nothing is saved, which is the state ResetDashboardTimeline returns
        /// to.
        /// </summary>
        private float m_TimelineMinBackup;

        private float m_TimelineMaxBackup;
        #endregion

        #region MonoBehaviour methods

        void Start()
        {
            if (!ProjectView) Debug.LogError("ApplicationView: missing ProjectView reference.");
            if (!LiveView) Debug.LogError("ApplicationView: missing LiveView reference.");
            if (!DashboardView) Debug.LogError("ApplicationView: missing DashboardView reference.");
            if (!StatisticsView) Debug.LogError("ApplicationView: missing StatisticsView reference.");
            if (!MainMenu) Debug.LogError("ApplicationView: missing MainMenu reference.");
            if (!RightPanelController) Debug.LogError("ApplicationView: missing RightPanelController reference.");
            if (!BottomPanelController) Debug.LogError("ApplicationView: missing BottomPanelController reference.");
            if (!CustomHeader) Debug.LogError("ApplicationView: missing CustomHeader reference.");
            if (!LayoutInformation) Debug.LogError("ApplicationView: missing LayoutInformation reference.");

            // The main menu starts on the Live view; Initialize wires the menu toggles and
            // recorder events before it selects that view.
            MainMenu.Initialize(MainView.Live);
        }

        #endregion

        #region Public methods

        public void GenerateDashboardTimeline()
        {
            // Made beside the content, which Open clears when the panel is already open; Open then
            // moves it in.
            GameObject dashboardTimeline = GuiPanelsManager.GeneratePanel(GuiPanelType.DASHBOARD_TIMELINE, BottomPanelController.transform);
            if (dashboardTimeline)
            {
                BottomPanelController.Open(dashboardTimeline.transform);
                // The timeline panel can be resized, so the bottom panel's resizer is shown while
                // the timeline is open.
                BottomPanelController.Resizable = true;

                // Example: after a destroy that saved 2 and 10, the new timeline's zoom handles
                // are set back to 2 and 10; after ResetDashboardTimeline both are 0 and the
                // generated panel keeps its own handle values.
                if (m_TimelineMaxBackup != 0)
                {
                    AbscissaConfiguration configuration = dashboardTimeline.GetComponent<AbscissaConfiguration>();
                    configuration.ZoomSlider.MaximumHandle.Value = m_TimelineMaxBackup;
                    configuration.ZoomSlider.MinimumHandle.Value = m_TimelineMinBackup;
                }
            }
        }

        public void DestroyDashboardTimeline()
        {
            GameObject dashboardTimeline = GuiPanelsManager.GetPanel(GuiPanelType.DASHBOARD_TIMELINE);
            if (dashboardTimeline)
            {
                // The zoom handles are read while the panel still exists, before DestroyPanel
                // removes it.
                HorizontalDraggableRange zoomSlider = dashboardTimeline.GetComponent<AbscissaConfiguration>().ZoomSlider;
                m_TimelineMinBackup = zoomSlider.MinimumHandle.Value;
                m_TimelineMaxBackup = zoomSlider.MaximumHandle.Value;
                GuiPanelsManager.DestroyPanel(GuiPanelType.DASHBOARD_TIMELINE);
                // Closing also deactivates the bottom panel and clears whatever else remains in
                // its Content.
                BottomPanelController.Close();
            }
        }

        public void ResetDashboardTimeline()
        {
            m_TimelineMinBackup = 0;
            m_TimelineMaxBackup = 0;
        }
        #endregion
    }
}
