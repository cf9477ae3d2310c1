/*
 * Exposes the snapshot and spreadsheet export buttons of a replay control panel, so views that
 * create the panel can attach handlers.
 */
using CYTATOR.Syverio.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    [RequireComponent(typeof(ReplayerGUI))]
    public class CustomReplayControlGUI : MonoBehaviour
    {
        public Button SnapshotButton;
        /// <summary>
        /// Excel export button
        /// </summary>
        public Button ExcelExportButton;
    }
}
