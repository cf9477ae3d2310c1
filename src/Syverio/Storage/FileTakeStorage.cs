/*
 * Keeps the whole Index in memory, loads it from Storage.bin on first use and reloads it whenever
 * ProjectPath differs from the folder it came from. Every change goes through Data, updates the
 * in-memory lists, creates any folder it needs, then rewrites the entire index file through Save.
 * Projects and takes draw IDs from the one LastID counter, so no project and take share an ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using Serializer = CYTATOR.Syverio.IO.Serializer;

namespace CYTATOR.Syverio.Storage
{
    /// <summary>
    /// Keeps the projects and takes under UserSession.ProjectPath: a folder per project and per take, and the index
    /// in Storage.bin. A changed ProjectPath is read on the next call; a folder without index starts with one project, the current one.
    /// </summary>
    public class FileTakeStorage : AbstractTakeStorage
    {
        private const string INDEX_FILE = "Storage.bin";

        /// <summary>
        /// The protobuf field numbers identify each value in Storage.bin, so renumbering them stops
        /// existing index files from reading back correctly.
        /// </summary>
        [ProtoContract]
        public class Index
        {
            [ProtoMember(1)] public List<Project> Projects = new List<Project>();
            [ProtoMember(2)] public List<Take> Takes = new List<Take>();
            /// <summary>
            /// 0 means no current project, because IDs start at 1.
            /// </summary>
            [ProtoMember(3)] public int CurrentProjectID;
            /// <summary>
            /// The last ID given to either a project or a take; a fresh index starts at 0.
            /// </summary>
            [ProtoMember(4)] public int LastID;
        }

        [ProtoContract]
        public class Project : IProject
        {
            [ProtoMember(1)] public int ID { get; set; }
            [ProtoMember(2)] public string Name { get; set; }
        }

        [ProtoContract]
        public class Take : ITake
        {
            [ProtoMember(1)] public int ID { get; set; }
            [ProtoMember(2)] public int ProjectID { get; set; }
            [ProtoMember(3)] public string Name { get; set; }
            [ProtoMember(4)] public long DateTicks { get; set; }
            [ProtoMember(5)] public string Comment { get; set; }
            /// <summary>Relative to the project path.</summary>
            [ProtoMember(6)] public string Folder { get; set; }
            [ProtoMember(7)] public Mocap Mocap { get; set; }
            [ProtoMember(8)] public Video Video { get; set; }

            public DateTime Date => new DateTime(DateTicks);
            public string GetFolderPath() => Path.Combine(UserSession.Instance.ProjectPath, Folder);
        }

        [ProtoContract]
        public class Mocap : IMocap
        {
            [ProtoMember(1)] public string Tracking { get; set; }
            [ProtoMember(2)] public int Frames { get; set; }
            [ProtoMember(3)] public long Bytes { get; set; }
            [ProtoMember(4)] public string Filename { get; set; }
        }

        [ProtoContract]
        public class Video : IVideo
        {
            [ProtoMember(1)] public double Duration { get; set; }
            [ProtoMember(2)] public long Weight { get; set; }
            [ProtoMember(3)] public string Filename { get; set; }
        }

        private Index m_Index;
        private string m_IndexFolder;

        private Index Data
        {
            get
            {
                string folder = UserSession.Instance.ProjectPath;
                // When the session points at another folder, the cached index of the previous
                // folder is dropped without being saved.
                if (m_Index == null || m_IndexFolder != folder)
                {
                    // This is set before AddProject runs because AddProject reads Data again; with
                    // m_Index and m_IndexFolder already matching, it gets this same index instead
                    // of loading a new one.
                    m_IndexFolder = folder;
                    string path = Path.Combine(folder, INDEX_FILE);
                    m_Index = File.Exists(path) ? Serializer.Deserialize<Index>(path) : new Index();
                    // A new or empty index gets a default project, which becomes current when none
                    // is set and is saved at once.
                    if (m_Index.Projects.Count == 0)
                        AddProject(I18n.Tr("Default project"));
                }
                return m_Index;
            }
        }

        public override IProject CurrentProject => Data.Projects.FirstOrDefault(p => p.ID == Data.CurrentProjectID);
        public override IEnumerable<IProject> GetProjects() => Data.Projects;
        public override IEnumerable<ITake> GetTakes() => Data.Takes.Where(t => t.ProjectID == Data.CurrentProjectID);
        public override ITake GetTake(int takeID) => Data.Takes.FirstOrDefault(t => t.ID == takeID);
        public override IMocap GetMocap(int takeID) => Data.Takes.FirstOrDefault(t => t.ID == takeID)?.Mocap;
        public override IVideo GetVideo(int takeID) => Data.Takes.FirstOrDefault(t => t.ID == takeID)?.Video;

        protected override IProject AddProject(string name)
        {
            // Data is read first so the index is loaded before m_Index is used. For example, on a
            // fresh index LastID goes from 0 to 1, so the project is 1 and its folder is Project1.
            var project = new Project { ID = ++Data.LastID, Name = name };
            m_Index.Projects.Add(project);
            if (m_Index.CurrentProjectID == 0)
                m_Index.CurrentProjectID = project.ID;
            Directory.CreateDirectory(Path.Combine(m_IndexFolder, "Project" + project.ID));
            Save();
            return project;
        }

        protected override ITake AddTake(string name, DateTime date, string comment)
        {
            int projectID = CurrentProject.ID;
            var take = new Take { ID = ++Data.LastID, ProjectID = projectID, Name = name, DateTicks = date.Ticks, Comment = comment };
            // For example, a take added to project 1 when LastID was 3 gets ID 4 and the relative
            // folder Project1/Take4, which GetFolderPath resolves under the current project path.
            take.Folder = Path.Combine("Project" + projectID, "Take" + take.ID);
            // The folder is created before this returns, so the caller can write the take's files
            // straight away.
            Directory.CreateDirectory(take.GetFolderPath());
            m_Index.Takes.Add(take);
            Save();
            return take;
        }

        protected override bool SelectProject(int projectID)
        {
            if (!Data.Projects.Any(p => p.ID == projectID))
                return false;
            m_Index.CurrentProjectID = projectID;
            Save();
            return true;
        }

        public override void InsertMocap(int takeID, string tracking, int frames, long bytes, string filename)
        {
            // First throws when no take has the ID, and an existing mocap entry is replaced.
            Data.Takes.First(t => t.ID == takeID).Mocap = new Mocap { Tracking = tracking, Frames = frames, Bytes = bytes, Filename = filename };
            Save();
        }

        public override void InsertVideo(int takeID, double duration, long weight, string filename)
        {
            Data.Takes.First(t => t.ID == takeID).Video = new Video { Duration = duration, Weight = weight, Filename = filename };
            Save();
        }

        private void Save()
        {
            // Creates the project path if it is missing, so the first save into a new folder
            // succeeds.
            Directory.CreateDirectory(m_IndexFolder);
            Serializer.Serialize(m_Index, Path.Combine(m_IndexFolder, INDEX_FILE));
        }
    }
}
