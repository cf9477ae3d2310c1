/*
 * Lets the user pick the cognitive and environmental checklist XML files. Each picked file is
 * copied into the session's checklists directory. The copy's path is stored in the user session
 * and shown in the matching label, and the opened take, if there is one, reloads its checklist
 * data. Cancelling the dialog or picking a file that does not exist changes nothing.
 */
using System.IO;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Record;
using CYTATOR.Syverio.UI;
using CYTATOR.StandaloneFileBrowser;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    public class PreferencesManager : MonoBehaviour
    {
        public Text CognitivePathText;
        public Text EnvironmentalPathText;
        public Button CognitiveBrowserButton;
        public Button EnvironmentalBrowserButton;

        private void Start()
        {
            CognitivePathText.text = UserSession.Instance.CognitiveChecklistPath;
            EnvironmentalPathText.text = UserSession.Instance.EnvironmentalChecklistPath;
            CognitiveBrowserButton.onClick.AddListener(LoadCognitiveChecklist);
            EnvironmentalBrowserButton.onClick.AddListener(LoadEnvironmentalChecklist);
        }

        /// <summary>
        /// The current checklist path is passed as the starting location of the file dialog.
        /// </summary>
        private string OpenBrowser(string folder)
        {
            var extensionFilter = new ExtensionFilter(I18n.Tr("XML File"), "xml");

            return FileBrowser.OpenSingleFile(I18n.Tr("Checklist"), folder, extensionFilter);
        }

        private void LoadCognitiveChecklist()
        {
            var newChecklistPath = CopyChecklistFile(OpenBrowser(UserSession.Instance.CognitiveChecklistPath));

            if (newChecklistPath != null)
            {
                UserSession.Instance.CognitiveChecklistPath = newChecklistPath;
                CognitivePathText.text = newChecklistPath;
                MonoBehaviourSingleton<TakeManager>.Instance.OpenedTake?.RefreshChecklistsData();
            }

        }

        private void LoadEnvironmentalChecklist()
        {
            var newChecklistPath = CopyChecklistFile(OpenBrowser(UserSession.Instance.EnvironmentalChecklistPath));

            if (newChecklistPath != null)
            {
                UserSession.Instance.EnvironmentalChecklistPath = newChecklistPath;
                EnvironmentalPathText.text = newChecklistPath;
                MonoBehaviourSingleton<TakeManager>.Instance.OpenedTake?.RefreshChecklistsData();
            }
        }

        private string CopyChecklistFile(string checklistPath)
        {
            // A cancelled dialog gives an empty or null path; both return null, so callers keep
            // the old checklist path.
            if (string.IsNullOrEmpty(checklistPath) || !File.Exists(checklistPath))
            {
                return null;
            }

            // CreateDirectory succeeds when the folder already exists, so repeated picks need no
            // check first.
            Directory.CreateDirectory(UserSession.Instance.ChecklistsDirectory);

            var updatedChecklistPath = Path.Combine(UserSession.Instance.ChecklistsDirectory, Path.GetFileName(checklistPath));

            // If the chosen file already lies in the checklists directory, both paths resolve to
            // the same full path and no copy is made. Otherwise, a file of the same name in that
            // directory is overwritten.
            if (!Path.GetFullPath(updatedChecklistPath).Equals(Path.GetFullPath(checklistPath)))
            {
                File.Copy(checklistPath, updatedChecklistPath, true);
            }

            // The returned path is trimmed and its backslashes become forward slashes; for
            // example, a\b.xml becomes a/b.xml.
            return updatedChecklistPath.Trim().Replace('\\', '/');
        }
    }
}
