/*
 * Shows the statistics screen. Four sub-views are hidden first, and a custom header is installed
 * whose four tabs each show or hide one sub-view. The MSD tab is then selected, the export menu
 * item is enabled and replay is paused. EndDisplay removes the header and disables the export menu
 * item again.
 */
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    public class StatisticsView : AbstractView
    {
        [SerializeField]
        private GameObject m_MSDView;
        [SerializeField]
        private GameObject m_ManualHandlingView;
        [SerializeField]
        private GameObject m_CognitiveChecklistView;
        [SerializeField]
        private GameObject m_EnvironmentalChecklistView;

        [SerializeField]
        private StatisticsHeader m_StatisticsHeaderPrefab;

        protected override void BeginDisplay()
        {
            // All four start hidden, so only the view of the tab selected below becomes visible.
            m_MSDView.Deactivate();
            m_ManualHandlingView.Deactivate();
            m_CognitiveChecklistView.Deactivate();
            m_EnvironmentalChecklistView.Deactivate();

            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                var applicationView = MonoBehaviourSingleton<ApplicationView>.Instance;
                var statisticsHeader = applicationView.CustomHeader.SetCustomContent(m_StatisticsHeaderPrefab);
                applicationView.LayoutInformation.TitleText = "STATISTICS";
                applicationView.Background.Activate();
                applicationView.MainMenu.ActivateExportMenuItem(true);

                // Each tab's on/off value goes straight to SetActive, so turning a tab off hides
                // its view.
                statisticsHeader.MSDTab.onValueChanged.AddListener(m_MSDView.SetActive);
                statisticsHeader.ManualHandlingTab.onValueChanged.AddListener(m_ManualHandlingView.SetActive);
                statisticsHeader.CognitiveTab.onValueChanged.AddListener(m_CognitiveChecklistView.SetActive);
                statisticsHeader.EnvironmentalTab.onValueChanged.AddListener(m_EnvironmentalChecklistView.SetActive);

                // Selecting the MSD tab inside its group makes the MSD view the one shown on
                // entry.
                statisticsHeader.MSDTab.SetOnInGroup();
            }

            // Replay is paused even when no application view exists, and this line requires the
            // take manager to exist.
            MonoBehaviourSingleton<TakeManager>.Instance.Replayer.Pause();
        }

        protected override void EndDisplay()
        {
            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                var applicationView = MonoBehaviourSingleton<ApplicationView>.Instance;
                applicationView.CustomHeader.RemoveCustomContent(m_StatisticsHeaderPrefab);
                applicationView.MainMenu.ActivateExportMenuItem(false);
            }
        }
    }
}
