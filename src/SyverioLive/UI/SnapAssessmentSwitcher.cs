/*
 * Button that toggles the snap assessment panel in the application's right panel. It rotates
 * itself 180 degrees while the panel is open and back when the panel closes.
 */
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.UI;
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    /// <summary>
    /// GUI that opens the snap assessments panel.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class SnapAssessmentSwitcher : MonoBehaviour
    {
        void Start()
        {
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            RightPanelController rightPanelController = MonoBehaviourSingleton<ApplicationView>.Instance.RightPanelController;

            if (rightPanelController.Opened)
            {
                rightPanelController.Close();
                transform.localRotation = Quaternion.identity;
            }
            else
            {
                // Generated under this button, then moved into the right panel's content by Open.
                GameObject snapAssessment = GuiPanelsManager.GeneratePanel(GuiPanelType.LIVE_SNAP_ASSESSMENT, transform);
                if (snapAssessment)
                {
                    rightPanelController.Open(snapAssessment.transform);
                    transform.localRotation = Quaternion.Euler(0, 0, 180);
                }
            }
        }

        private void OnDestroy()
        {
            // The ApplicationView may already be gone when this object is destroyed, so its
            // existence is checked before the right panel is closed at once, without its tween.
            if (MonoBehaviourSingleton<ApplicationView>.Exists)
                MonoBehaviourSingleton<ApplicationView>.Instance.RightPanelController.DestroyRightPanel();
        }
    }
}
