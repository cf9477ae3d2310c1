/*
 * Shows the project screen with the project manager and takes manager panels. Selecting a project
 * in the list, or inserting a new project, makes that project the storage's current project.
 * Loading a take switches the main menu to the dashboard. Each handler added in BeginDisplay is
 * removed in EndDisplay behind existence checks, so teardown still works if a singleton or the
 * panel is already gone.
 */
using CYTATOR.Syverio.UI;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.Core;
using CYTATOR.Syverio.Storage;
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    public class ProjectView : AbstractView
    {
        [SerializeField]
        private RectTransform m_ProjectManagerContainer;
        [SerializeField]
        private RectTransform m_TakesManagerContainer;

        protected override void BeginDisplay()
        {
            var projectManagerGUI = GuiPanelsManager.GeneratePanel(GuiPanelType.ProjectManager, m_ProjectManagerContainer).GetComponent<ProjectManagerGUI>();
            GuiPanelsManager.GeneratePanel(GuiPanelType.TakesManager, m_TakesManagerContainer);
            projectManagerGUI.OnProjectItemSelected += UpdateOpenedProject;

            if (MonoBehaviourSingleton<ApplicationView>.Exists)
            {
                var applicationView = MonoBehaviourSingleton<ApplicationView>.Instance;
                applicationView.LayoutInformation.TitleText = "PROJECT";
                applicationView.Background.Activate();
                applicationView.ResetDashboardTimeline();
            }

            // The take-loaded handler is attached only when the take manager exists, matching the
            // guarded removal in EndDisplay.
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.OnTakeLoaded += OpenDashboardView;
            }

            // Unlike the other singletons, the storage is not checked here and must exist;
            // EndDisplay does check it before detaching.
            MonoBehaviourSingleton<AbstractTakeStorage>.Instance.OnProjectInserted += UpdateOpenedProject;
        }

        protected override void EndDisplay()
        {
            // The panel is looked up again because its handler has to be detached before
            // DestroyPanel removes the panel below.
            var projectManagerPanel = GuiPanelsManager.GetPanel(GuiPanelType.ProjectManager);

            if (projectManagerPanel)
            {
                projectManagerPanel.GetComponent<ProjectManagerGUI>().OnProjectItemSelected -= UpdateOpenedProject;
            }

            if (MonoBehaviourSingleton<AbstractTakeStorage>.Exists)
            {
                MonoBehaviourSingleton<AbstractTakeStorage>.Instance.OnProjectInserted -= UpdateOpenedProject;
            }

            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                MonoBehaviourSingleton<TakeManager>.Instance.OnTakeLoaded -= OpenDashboardView;
            }

            GuiPanelsManager.DestroyPanel(GuiPanelType.ProjectManager);
            GuiPanelsManager.DestroyPanel(GuiPanelType.TakesManager);
        }

        private void UpdateOpenedProject(IProject project)
        {
            // Only the project's ID is passed on to set the current project.
            MonoBehaviourSingleton<AbstractTakeStorage>.Instance.SetCurrentProject(project.ID);
        }

        /// <summary>
        /// The loaded take is not used; any take load leads to the dashboard.
        /// </summary>
        private void OpenDashboardView(Take take)
        {
            MonoBehaviourSingleton<ApplicationView>.Instance.MainMenu.OpenView(MainView.Dashboard);
        }
    }
}
