using System;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI.Popups
{
    /// <summary>
    /// A popup: closing it destroys it and raises OnClose once, with the answer it was closed with.
    /// </summary>
    public class PopupWindow : MonoBehaviour
    {
        private bool m_Closed;

        public event Action<PopupWindow> OnClose;

        public bool Validated { get; private set; }

        /// <summary>
        /// True for the first button, false for cancel, null for the third button.
        /// </summary>
        public bool? ComplexValidated { get; private set; }

        /// <summary>
        /// Closes as cancelled.
        /// </summary>
        public void Close() => Answer(false, false);

        protected void Answer(bool validated, bool? complexValidated)
        {
            if (m_Closed) return;
            m_Closed = true;
            Validated = validated;
            ComplexValidated = complexValidated;
            gameObject.SetActive(false);
            Destroy(gameObject);
            OnClose?.Invoke(this);
        }
    }

    /// <summary>
    /// A popup of any content (a prefab of the scene) closed by its close button.
    /// </summary>
    public class InteractablePopupWindow : PopupWindow
    {
        [SerializeField]
        private Button m_CloseButton;

        private void Start()
        {
            m_CloseButton.onClick.AddListener(Close);
        }
    }
}
