using UnityEngine;
using CYTATOR.Syverio.UI.Popups.MessageBox;

namespace CYTATOR.Syverio.UI.Popups
{
    /// <summary>
    /// A message box without buttons showing a progress in percent; it closes when the progress reaches its
    /// maximum.
    /// </summary>
    public class ProgressHandler
    {
        private readonly float m_Maximum;
        private readonly string m_Message;
        private readonly MessageBoxPopup m_Popup;

        /// <param name="progress">The progress so far (negative: none).</param>
        public ProgressHandler(float maximum, float progress, string message)
        {
            m_Maximum = maximum;
            m_Message = message ?? I18n.Tr("Processing");
            m_Popup = PopupManager.OpenMessageBox(m_Message, PopupType.Info, null, null, null, null);
            SetProgress(progress);
        }

        public void SetProgress(float progress)
        {
            m_Popup.Message = $"{m_Message} {Mathf.Clamp01(progress / m_Maximum) * 100f:0} %";
            if (progress >= m_Maximum) m_Popup.Close();
        }
    }
}
