/*
 * Fills a dropdown with the names of the webcams the device reports. It selects the user's
 * preferred webcam, or the first webcam when the preferred one is absent. Each selection is stored
 * in the user session, and an event is raised when the choice differs from the previous
 * preference.
 */
using System;
using System.Linq;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Extensions;
using CYTATOR.Syverio.UI;
using UnityEngine;
using UnityEngine.UI;
using Dropdown = UnityEngine.UI.Dropdown;

namespace CYTATOR.SyverioLive.UI
{
    [RequireComponent(typeof(RecorderGUI))]
    public class WebcamManagerGUI : MonoBehaviour
    {
        [SerializeField]
        private Dropdown m_WebcamDropdown;

        private CameraStreamGUI m_CameraStreamView;

        public event Action<string> OnWebcamSelected;

        public void SetUp(CameraStreamGUI cameraStreamView)
        {
            m_CameraStreamView = cameraStreamView;
            // The listener is added before the initial value is set below, so setting that value
            // can call WebcamSelection when the index changes.
            m_WebcamDropdown.onValueChanged.AddListener(WebcamSelection);
            m_WebcamDropdown.ClearOptions();
            m_WebcamDropdown.AddOptions(WebCamTexture.devices.Select(webcam => new Dropdown.OptionData(webcam.name)).ToList());
            // With no webcam devices the dropdown is disabled and the stored preference is left
            // unchanged.
            if (m_WebcamDropdown.options.IsEmpty())
            {
                m_WebcamDropdown.interactable = false;
                return;
            }

            // Matching is by exact device name; -1 means the stored preferred webcam is not among
            // the connected devices.
            int index = m_WebcamDropdown.options.FindIndex(webcam => webcam.text.Equals(UserSession.Instance.PreferredWebcam));
            if (index == -1)
            {
                // Set first webcam device as UserSession.Instance.PreferredWebcam
                m_WebcamDropdown.value = 0;
                UserSession.Instance.PreferredWebcam = m_WebcamDropdown.options.First().text;
            }
            else
            {
                // Set UserSession.Instance.PreferredWebcam as default webcam device shown in the dropdown list
                m_WebcamDropdown.value = index;
            }
        }

        private void WebcamSelection(int webcamIndex)
        {
            var newWebcam = m_WebcamDropdown.options[webcamIndex].text;
            // The event fires only on a real change, so picking the current webcam again does not
            // reopen it; the preference is stored in either case.
            if (UserSession.Instance.PreferredWebcam != newWebcam)
            {
                OnWebcamSelected?.Invoke(newWebcam);
            }
            UserSession.Instance.PreferredWebcam = newWebcam;
        }
    }
}
