/*
 * Bottom panel whose content lives in a dedicated RectTransform rather than under the controller
 * itself, with a resizer object toggled through Resizable.
 */
using UnityEngine;

namespace CYTATOR.SyverioLive.UI
{
    public class BottomPanelController : AbstractPanelController
    {
        [SerializeField]
        private RectTransform m_BottomPanelContent;

        [SerializeField]
        private GameObject m_PanelResizer;

        public override Transform Content
        {
            get { return m_BottomPanelContent; }
        }

        /// <summary>
        /// Shows or hides the resizer object; the panel's open state is unaffected.
        /// </summary>
        public bool Resizable
        {
            get { return m_PanelResizer.activeSelf; }
            set { m_PanelResizer.SetActive(value); }
        }
    }
}
