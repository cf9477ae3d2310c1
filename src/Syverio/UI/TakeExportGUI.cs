/*
 * Moves a take in and out of a zip archive with the .syverio extension. Export writes each
 * top-level file of the selected take's folder plus a protobuf TakeEntry holding the take's name,
 * date, comment and mocap and video records. Import reads that entry, creates a take in the
 * current project, extracts the other files into it and re-inserts the records.
 */
using System;
using System.IO;
using System.IO.Compression;
using CYTATOR.StandaloneFileBrowser;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Storage;
using CYTATOR.Syverio.UI.Popups;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// Exports the selected take to a .syverio file (a zip of its folder and its storage entry) and imports such a
    /// file as a take of the current project.
    /// </summary>
    public class TakeExportGUI : MonoBehaviour
    {
        private const string EXTENSION = "syverio";
        private const string ENTRY_FILE = "Take.entry";

        /// <summary>
        /// The field numbers define the archive format, so existing files depend on them staying as
        /// they are.
        /// </summary>
        [ProtoContract]
        public class TakeEntry
        {
            [ProtoMember(1)] public string Name;
            [ProtoMember(2)] public long DateTicks;
            [ProtoMember(3)] public string Comment;
            [ProtoMember(4)] public string Tracking;
            [ProtoMember(5)] public int Frames;
            [ProtoMember(6)] public long MocapBytes;
            /// <summary>
            /// A null file name marks a take without mocap, and import then skips inserting it.
            /// </summary>
            [ProtoMember(7)] public string MocapFile;
            [ProtoMember(8)] public double VideoDuration;
            [ProtoMember(9)] public long VideoWeight;
            [ProtoMember(10)] public string VideoFile;
        }

        [SerializeField]
        private Button m_ImportButton;

        [SerializeField]
        private Button m_ExportButton;

        [SerializeField]
        private TakesManagerGUI m_TakesManager;

        /// <summary>
        /// Both this list and Import are virtual, so a subclass can accept other file types in the
        /// browser and handle them.
        /// </summary>
        protected virtual string[] ImportAvailableExtensions => new[] { EXTENSION };

        private static AbstractTakeStorage Storage => MonoBehaviourSingleton<AbstractTakeStorage>.Instance;

        private void Start()
        {
            m_ImportButton.onClick.AddListener(OpenImportBrowser);
            m_ExportButton.onClick.AddListener(Export);
        }

        private void OpenImportBrowser()
        {
            string path = FileBrowser.OpenSingleFile(I18n.Tr("Import"), UserSession.DesktopPath,
                new ExtensionFilter(I18n.Tr("Takes and videos"), ImportAvailableExtensions));
            if (!string.IsNullOrEmpty(path)) Import(path);
        }

        protected virtual void Import(string filePath)
        {
            using (ZipArchive zip = ZipFile.OpenRead(filePath))
            {
                TakeEntry entry;
                // An archive without Take.entry makes GetEntry return null, and this line throws
                // before any take is created.
                using (Stream stream = zip.GetEntry(ENTRY_FILE).Open())
                    entry = Serializer.Deserialize<TakeEntry>(stream);

                // The take is created first because the files are extracted into its own folder
                // through TakeFile.
                ITake take = Storage.InsertTakeCurrentProject(entry.Name, new DateTime(entry.DateTicks), entry.Comment);
                foreach (ZipArchiveEntry file in zip.Entries)
                {
                    // Every other entry is extracted flat by its name, overwriting a same-named
                    // file.
                    if (file.Name != ENTRY_FILE) file.ExtractToFile(take.TakeFile(file.Name), true);
                }
                if (entry.MocapFile != null) Storage.InsertMocap(take.ID, entry.Tracking, entry.Frames, entry.MocapBytes, entry.MocapFile);
                if (entry.VideoFile != null) Storage.InsertVideo(take.ID, entry.VideoDuration, entry.VideoWeight, entry.VideoFile);
            }
        }

        private void Export()
        {
            ITake take = m_TakesManager.SelectedTake;
            if (take == null)
            {
                PopupManager.OpenMessageBox(I18n.Tr("Select a take to export."));
                return;
            }

            string path = FileBrowser.SaveFile(I18n.Tr("Export"), UserSession.DesktopPath, take.Name, EXTENSION);
            if (string.IsNullOrEmpty(path)) return;

            IMocap mocap = Storage.GetMocap(take.ID);
            IVideo video = Storage.GetVideo(take.ID);
            // A take without mocap or video stores nulls and zeros for it, for example Frames 0
            // and MocapFile null.
            var entry = new TakeEntry
            {
                Name = take.Name, DateTicks = take.Date.Ticks, Comment = take.Comment,
                Tracking = mocap?.Tracking, Frames = mocap?.Frames ?? 0, MocapBytes = mocap?.Bytes ?? 0, MocapFile = mocap?.Filename,
                VideoDuration = video?.Duration ?? 0, VideoWeight = video?.Weight ?? 0, VideoFile = video?.Filename
            };

            // ZipFile.Open in Create mode fails on an existing file, so the chosen file is removed
            // first.
            File.Delete(path);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Only the folder's top-level files are added; subfolders are not exported.
                foreach (string file in Directory.GetFiles(take.GetFolderPath()))
                    zip.CreateEntryFromFile(file, Path.GetFileName(file));
                // Written last, under the name that import skips when extracting.
                using (Stream stream = zip.CreateEntry(ENTRY_FILE).Open())
                    Serializer.Serialize(stream, entry);
            }
            PopupManager.OpenMessageBox(I18n.Tr("The take is exported to {0}", path));
        }
    }
}
