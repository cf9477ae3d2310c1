using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR
{
    /// <summary>
    /// Shows its Text in the current language; the text first found on it is kept as the source.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextTranslate : MonoBehaviour
    {
        private string m_SourceText;

        private void Start()
        {
            UpdateLanguage();
        }

        public void UpdateLanguage()
        {
            Text text = GetComponent<Text>();
            if (m_SourceText == null)
            {
                m_SourceText = text.text;
            }
            text.text = I18n.Tr(m_SourceText);
        }
    }
}
