/*
 * Live view header that opens the device manager popup from a toggle and keeps the toggle in step
 * with it. Turning the toggle on opens the popup, and closing the popup turns the toggle off
 * again. While the recorder runs, the toggle is made non-interactable through recorder events
 * subscribed at Start and removed at OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.UI.Popups;

namespace CYTATOR.SyverioLive.UI
{
    public class LiveHeader : MonoBehaviour
    {
        public Toggle DeviceManagerToggle;
        public Toggle BottomPanelToggle;
        public InteractablePopupWindow DeviceManagerPopup;

        void Start()
        {
            if (!DeviceManagerToggle) Debug.LogError("LiveHeader: missing DeviceManagerToggle reference.");
            if (!BottomPanelToggle) Debug.LogError("LiveHeader: missing BottomPanelToggle reference.");
            if (!DeviceManagerPopup) Debug.LogError("LiveHeader: missing DeviceManagerPopup prefab reference.");

            DeviceManagerToggle.onValueChanged.AddListener(OpenDeviceSpawnerPopup);

            // Without a TakeManager the toggle is never locked; OnDestroy checks the same
            // condition, so it only unsubscribes while a TakeManager still exists.
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                TakeManager takeManager = MonoBehaviourSingleton<TakeManager>.Instance;
                takeManager.Recorder.OnRecordStarted += LockDeviceManager;
                takeManager.Recorder.OnRecordStopped += UnlockDeviceManager;
            }
        }

        void OnDestroy()
        {
            if (MonoBehaviourSingleton<TakeManager>.Exists)
            {
                TakeManager takeManager = MonoBehaviourSingleton<TakeManager>.Instance;
                takeManager.Recorder.OnRecordStarted -= LockDeviceManager;
                takeManager.Recorder.OnRecordStopped -= UnlockDeviceManager;
            }
        }

        void OpenDeviceSpawnerPopup(bool open)
        {
            // Only the on state acts; the off change caused by the popup's OnClose handler below
            // does nothing here.
            if (open)
            {
                PopupWindow popupWindow = PopupManager.OpenCustomInteractablePopup(DeviceManagerPopup);
                popupWindow.OnClose += (popup) => { DeviceManagerToggle.isOn = false; };
            }
        }

        void LockDeviceManager()
        {
            DeviceManagerToggle.interactable = false;
        }

        void UnlockDeviceManager()
        {
            DeviceManagerToggle.interactable = true;
        }
    }
}
