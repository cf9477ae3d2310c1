using System;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.UI.Popups.MessageBox;
using UnityEngine;

namespace CYTATOR.Syverio.UI.Popups
{
    /// <summary>
    /// WARNING, ERROR and QUESTION are other names of Warning, Error and Question.
    /// </summary>
    public enum PopupType
    {
        Info,
        Warning,
        Error,
        Question,
        WARNING = Warning,
        ERROR = Error,
        QUESTION = Question
    }

    /// <summary>
    /// Opens popups in the scene's popup container; a message box calls its callback when one of its buttons
    /// closes it.
    /// </summary>
    public class PopupManager : MonoBehaviourSingleton<PopupManager>
    {
        [SerializeField]
        private MessageBoxPopup m_MessageBoxPrefab;

        [SerializeField]
        private Transform m_PopupContainer;

        /// <summary>
        /// Validated is true for the validate button (by default "OK"), false for the refuse button, shown
        /// only with a text.
        /// </summary>
        public static MessageBoxPopup OpenMessageBox(string message, Action<PopupWindow> buttonValidateCallback = null,
            PopupType type = PopupType.Info, string textButtonValidate = null, string textButtonRefuse = null)
        {
            return OpenMessageBox(message, type, buttonValidateCallback, textButtonValidate ?? I18n.Tr("OK"), textButtonRefuse, null);
        }

        /// <summary>
        /// ComplexValidated is true for the first button (yes), false for cancel and null for the third (no).
        /// </summary>
        public static MessageBoxPopup OpenComplexMessageBox(string message, string yes, string cancel, string no, Action<PopupWindow> callback)
        {
            return OpenMessageBox(message, PopupType.Question, callback, yes, cancel, no);
        }

        public static InteractablePopupWindow OpenCustomInteractablePopup(InteractablePopupWindow prefab) => Open(prefab);

        /// <summary>
        /// A button without text is hidden.
        /// </summary>
        internal static MessageBoxPopup OpenMessageBox(string message, PopupType type, Action<PopupWindow> callback, string validate, string refuse, string third)
        {
            MessageBoxPopup popup = Open(Instance.m_MessageBoxPrefab);
            popup.SetUp(message, type, validate, refuse, third);
            if (callback != null) popup.OnClose += callback;
            return popup;
        }

        private static T Open<T>(T prefab) where T : PopupWindow
        {
            PopupManager manager = Instance;
            T popup = Instantiate(prefab, manager.m_PopupContainer != null ? manager.m_PopupContainer : manager.transform);
            popup.gameObject.SetActive(true);
            return popup;
        }
    }
}
