/*
 * Drives the main views from a group of menu toggles. Once a view's toggle turns on, it hides the
 * current view and shows its own: Project and Live first stop any replay, while Dashboard and
 * Statistics simply switch. Initialize must run first: it registers the toggle listeners, ties
 * recording to locking the Live, Project and settings controls, ties take loading to unlocking
 * Dashboard and Statistics, and restores the menu's folded state. The menu's own Button folds and
 * unfolds it through a tween, and separate controls open a settings popup and start a statistics
 * export.
 */
using UnityEngine;
using UnityEngine.UI;
using WhiteCat.Tween;

using CYTATOR.Syverio;
using CYTATOR.Syverio.UI;
using CYTATOR.Syverio.Core;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using static CYTATOR.I18n;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.Syverio.Export;

namespace CYTATOR.SyverioLive.UI
{
    /// <summary>
    /// Main menu controller, it activates views and UI panels
    /// according to the user selections.
    /// </summary>
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(Tweener))]
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Indexed by (int)MainView and sized to the enum count, so the inspector order must match
        /// the enum for GetMenuItem and the lock methods to reach the right item.
        /// </summary>
        [SerializeField]
        [EnumArray(typeof(MainView))]
        private SyverioMenuItem[] m_MainViewsMenuItems = new SyverioMenuItem[EnumExtension.Count<MainView>()];

        [SerializeField]
        private Toggle m_SettingsToggle;

        [SerializeField]
        private Button m_ExportToggle;

        /// <summary>
        /// The item whose view is shown. It is null until the first view opens, and it is the item
        /// the final branch of OpenLiveView's popup callback re-selects.
        /// </summary>
        private SyverioMenuItem m_CurrentMenuItem;

        [SerializeField]
        private InteractablePopupWindow m_SettingsGuiPrefab;

        public void Initialize(MainView mainView)
        {
            GetMenuItem(MainView.Project).Toggle.onValueChanged.AddListener(OnProjectToggleChanged);
            GetMenuItem(MainView.Live).Toggle.onValueChanged.AddListener(OnLiveToggleChanged);
            GetMenuItem(MainView.Dashboard).Toggle.onValueChanged.AddListener(OnDashboardToggleChanged);
            GetMenuItem(MainView.Statistics).Toggle.onValueChanged.AddListener(OnStatisticsToggleChanged);
            m_SettingsToggle.onValueChanged.AddListener(OpenSettingsPopup);
            m_ExportToggle.onClick.AddListener(ExportStatsToExcel);

            TakeManager takeManager = MonoBehaviourSingleton<TakeManager>.Instance;
            takeManager.Recorder.OnRecordStarted += LockLiveViews;
            takeManager.Recorder.OnRecordStopped += UnlockLiveViews;
            takeManager.OnTakeLoaded += UnlockReplayViews;
            takeManager.OnTakeUnloaded += LockReplayViews;

            // The tween's end is the folded menu.
            Tweener tweener = GetComponent<Tweener>();
            tweener.enabled = false;
            // Restores the stored fold state without animating: folded puts the tween at its end
            // (time 1) and unfolded at its start (time 0), and the tween stays disabled until it
            // is toggled.
            tweener.isForward = UserSession.Instance.MainMenuFolded;
            tweener.normalizedTime = tweener.isForward ? 1f : 0f;
            tweener.onArriveAtEnding += FoldMainMenu;
            tweener.onBackToBeginning += UnfoldMainMenu;
            GetComponent<Button>().onClick.AddListener(tweener.Toggle);

            // Replay views start locked until a take is loaded; the view is selected last so the
            // listeners above are in place to show it.
            ActivateExportMenuItem(false);
            LockReplayViews();
            OpenView(mainView);
        }

        public void ActivateExportMenuItem(bool activate)
        {
            m_ExportToggle.gameObject.SetActive(activate);
        }

        public SyverioMenuItem GetMenuItem(MainView mainView)
        {
            return m_MainViewsMenuItems[(int)mainView];
        }

        public void OpenView(MainView mainView)
        {
            GetMenuItem(mainView).Toggle.SetOnInGroup();
        }

        void OpenLiveView(SyverioMenuItem menuItem)
        {
            // Re-selecting the current item, as the final branch below does to undo a change,
            // returns here without stopping the replay.
            if (menuItem == m_CurrentMenuItem)
                return;

            TakeManager takeManager = MonoBehaviourSingleton<TakeManager>.Instance;

            // Only an unsaved replay asks first. A result of true saves then stops, null stops
            // without saving, and any other result puts the toggle back on the current item,
            // leaving the replay and view as they were.
            if (takeManager.Replayer.Replaying && takeManager.IsDirty)
            {
                PopupManager.OpenComplexMessageBox(Tr("Do you want to save the take configuration ?"), Tr("Yes"), Tr("Cancel"), Tr("No"),
                    (popup) =>
                    {
                        if (popup.ComplexValidated == true)
                        {
                            takeManager.SaveTakeData();
                            takeManager.StopReplay();
                            OpenView(menuItem);
                        }
                        else if (popup.ComplexValidated == null)
                        {
                            takeManager.StopReplay();
                            OpenView(menuItem);
                        }
                        else
                        {
                            m_CurrentMenuItem.Toggle.SetOnInGroup();
                        }
                    });
            }
            else
            {
                takeManager.StopReplay();
                OpenView(menuItem);
            }
        }

        /// <summary>
        /// Dashboard and Statistics switch without stopping the replay.
        /// </summary>
        void OpenReplayView(SyverioMenuItem menuItem)
        {
            if (menuItem == m_CurrentMenuItem)
                return;

            OpenView(menuItem);
        }

        /// <summary>
        /// Hiding the previous view disables its GameObject, which runs its EndDisplay before the
        /// new view's BeginDisplay.
        /// </summary>
        void OpenView(SyverioMenuItem menuItem)
        {
            if (m_CurrentMenuItem)
                m_CurrentMenuItem.View.Hide();

            menuItem.View.Show();
            m_CurrentMenuItem = menuItem;
        }

        /// <summary>
        /// Recording locks Live, Project and settings; Dashboard and Statistics are left to
        /// LockReplayViews.
        /// </summary>
        void LockLiveViews(bool @lock)
        {
            m_MainViewsMenuItems[(int)MainView.Live].Toggle.interactable = !@lock;
            m_MainViewsMenuItems[(int)MainView.Project].Toggle.interactable = !@lock;
            m_SettingsToggle.interactable = !@lock;
        }

        void LockReplayViews(bool @lock)
        {
            m_MainViewsMenuItems[(int)MainView.Dashboard].Toggle.interactable = !@lock;
            m_MainViewsMenuItems[(int)MainView.Statistics].Toggle.interactable = !@lock;
        }

        /// <summary>
        /// As with the header's device toggle, closing the popup turns the toggle off, and that off
        /// change does nothing here.
        /// </summary>
        void OpenSettingsPopup(bool open)
        {
            if (open)
            {
                PopupWindow popupWindow =
                    PopupManager.OpenCustomInteractablePopup(m_SettingsGuiPrefab);

                popupWindow.OnClose += (popup) =>
                {
                    m_SettingsToggle.isOn = false;
                };
            }
        }

        void ExportStatsToExcel()
        {
            // A null exporter is taken to mean there is no focused avatar, and the user is told so
            // instead.
            AbstractExporter exporter = ExporterFactory.CreateExcelStatisticExporter();
            if (exporter != null)
                exporter.OpenExportLocationPopup();
            else
                PopupManager.OpenMessageBox(Tr("There is no focused avatar, no data can be exported."));
        }

        /// <summary>
        /// These parameterless wrappers match the recorder and take events, which pass either
        /// nothing or a Take that is ignored.
        /// </summary>
        void LockLiveViews()
        {
            LockLiveViews(true);
        }

        void UnlockLiveViews()
        {
            LockLiveViews(false);
        }

        void UnlockReplayViews(Take take)
        {
            LockReplayViews(false);
        }

        void LockReplayViews()
        {
            LockReplayViews(true);
        }

        void OnProjectToggleChanged(bool value)
        {
            if (value)
                OpenLiveView(GetMenuItem(MainView.Project));
        }

        void OnLiveToggleChanged(bool value)
        {
            if (value)
                OpenLiveView(GetMenuItem(MainView.Live));
        }

        void OnDashboardToggleChanged(bool value)
        {
            if (value)
                OpenReplayView(GetMenuItem(MainView.Dashboard));
        }

        void OnStatisticsToggleChanged(bool value)
        {
            if (value)
                OpenReplayView(GetMenuItem(MainView.Statistics));
        }

        void FoldMainMenu()
        {
            UserSession.Instance.MainMenuFolded = true;
        }

        void UnfoldMainMenu()
        {
            UserSession.Instance.MainMenuFolded = false;
        }
    }
}
