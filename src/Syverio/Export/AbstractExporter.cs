using CYTATOR.StandaloneFileBrowser;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Storage.Exporter.Excel;
using CYTATOR.Syverio.UI.Popups;

namespace CYTATOR.Syverio.Export
{
    /// <summary>
    /// Writes a file into a folder the person chooses.
    /// </summary>
    public abstract class AbstractExporter
    {
        public void OpenExportLocationPopup()
        {
            string folder = FileBrowser.OpenSingleFolder(I18n.Tr("Select Folder"), UserSession.DesktopPath);
            if (string.IsNullOrEmpty(folder)) return;

            if (!FileUtil.CheckDirectory(folder))
            {
                PopupManager.OpenMessageBox(I18n.Tr("Unable to export into this folder."), null, PopupType.Error);
                return;
            }
            PopupManager.OpenMessageBox(I18n.Tr("Exported to {0}", Export(folder)));
        }

        /// <summary>
        /// Writes the file into the folder and returns its path.
        /// </summary>
        protected abstract string Export(string folder);
    }

    public static class ExporterFactory
    {
        /// <summary>
        /// The exporter of the focused avatar's assessment statistics; null without a focused avatar.
        /// </summary>
        public static AbstractExporter CreateExcelStatisticExporter()
        {
            SyverioAvatar avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
            return avatar == null ? null : new ExcelStatisticExporter(avatar);
        }
    }
}
