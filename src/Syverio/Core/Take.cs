using System.IO;
using CYTATOR.Syverio.Storage;
using ProtoBuf;
using Serializer = CYTATOR.Syverio.IO.Serializer;

namespace CYTATOR.Syverio.Core
{
    /// <summary>
    /// An opened take: its storage entry and its data (the checklists it was assessed with), kept in its folder.
    /// </summary>
    public class Take
    {
        private const string DATA_FILE = "TakeData.bin";

        [ProtoContract]
        public class TakeData
        {
            /// <summary>The XML text of the cognitive checklist.</summary>
            [ProtoMember(1)] public string CognitiveChecklist;
            [ProtoMember(2)] public string EnvironmentalChecklist;
        }

        public ITake StorageTake { get; }
        public TakeData Data { get; private set; }
        public bool IsDirty { get; private set; }

        private string DataPath => StorageTake.TakeFile(DATA_FILE);

        public Take(ITake storageTake)
        {
            StorageTake = storageTake;
            if (File.Exists(DataPath))
                Data = Serializer.Deserialize<TakeData>(DataPath);
            else
                ReadChecklists();
        }

        /// <summary>Reads again the checklist files named by UserSession; the take then has unsaved changes.</summary>
        public void RefreshChecklistsData()
        {
            ReadChecklists();
            IsDirty = true;
        }

        public void Save()
        {
            Serializer.Serialize(Data, DataPath);
            IsDirty = false;
        }

        private void ReadChecklists()
        {
            Data = new TakeData
            {
                CognitiveChecklist = ReadText(UserSession.Instance.CognitiveChecklistPath),
                EnvironmentalChecklist = ReadText(UserSession.Instance.EnvironmentalChecklistPath)
            };
        }

        private static string ReadText(string path) => File.Exists(path) ? File.ReadAllText(path) : null;
    }
}
