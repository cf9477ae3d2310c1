/*
 * Fills a message box popup with a translated title chosen by popup type, the message, and three
 * buttons. Each button closes the popup with its own answer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI.Popups.MessageBox
{
    /// <summary>
    /// A message with its type and up to three buttons (validate, refuse or cancel, third).
    /// </summary>
    public class MessageBoxPopup : PopupWindow
    {
        /// <summary>
        /// Indexed by the PopupType value, so its order must follow Info, Warning, Error, Question;
        /// the upper-case aliases share those indexes.
        /// </summary>
        private static readonly string[] TypeTitles = { "Information", "Warning", "Error", "Question" };

        [SerializeField]
        private Text m_TitleText;

        [SerializeField]
        private Text m_MessageText;

        [SerializeField]
        private Button m_ValidateButton;

        [SerializeField]
        private Button m_RefuseButton;

        [SerializeField]
        private Button m_ThirdButton;

        public string Message
        {
            get => m_MessageText.text;
            set => m_MessageText.text = value;
        }

        public void SetUp(string message, PopupType type, string validate, string refuse, string third)
        {
            m_TitleText.text = I18n.Tr(TypeTitles[(int)type]);
            Message = message;
            SetUpButton(m_ValidateButton, validate, true, true);
            SetUpButton(m_RefuseButton, refuse, false, false);
            SetUpButton(m_ThirdButton, third, false, null);
        }

        private void SetUpButton(Button button, string text, bool validated, bool? complexValidated)
        {
            // A null text hides the button; an empty string still shows it.
            button.gameObject.SetActive(text != null);
            button.GetComponentInChildren<Text>(true).text = text;
            // Validate answers (true, true), refuse answers (false, false) and the third button
            // answers (false, null), so callers tell the three apart by ComplexValidated.
            button.onClick.AddListener(() => Answer(validated, complexValidated));
        }
    }
}
