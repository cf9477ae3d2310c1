using System;
using System.Collections.Generic;
using System.IO;
using CYTATOR.Syverio.Common;

namespace CYTATOR.Syverio.Storage
{
    public interface IProject
    {
        int ID { get; }
        string Name { get; }
    }

    public interface ITake
    {
        int ID { get; }
        string Name { get; }
        DateTime Date { get; }
        string Comment { get; }
        string GetFolderPath();
    }

    public interface IMocap
    {
        /// <summary>The name of the TrackingSystem that made the motion.</summary>
        string Tracking { get; }
        int Frames { get; }
        long Bytes { get; }
        string Filename { get; }
    }

    public interface IVideo
    {
        double Duration { get; }
        long Weight { get; }
        string Filename { get; }
    }

    public static class ITakeExtensions
    {
        /// <summary>The path of a file in the take's folder.</summary>
        public static string TakeFile(this ITake take, string fileName) => Path.Combine(take.GetFolderPath(), fileName);

        /// <summary>"prefix-yyyy-MM-dd_HH-mm-ss.ext" from the take's date.</summary>
        public static string GenerateTakeFileName(this ITake take, string prefix, string extension)
            => $"{prefix}-{take.Date.ToFormatedFileName()}.{extension}";
    }

    /// <summary>
    /// Projects holding takes, each take with at most one motion file and one video in its own folder.
    /// </summary>
    public abstract class AbstractTakeStorage : MonoBehaviourSingleton<AbstractTakeStorage>
    {
        public event Action<ITake> OnTakeInserted;
        public event Action<IProject> OnProjectInserted;
        public event Action<IProject> OnCurrentProjectChanged;

        public abstract IProject CurrentProject { get; }
        public abstract IEnumerable<IProject> GetProjects();
        /// <summary>The current project's takes, oldest first.</summary>
        public abstract IEnumerable<ITake> GetTakes();
        public abstract ITake GetTake(int takeID);
        public abstract IMocap GetMocap(int takeID);
        public abstract IVideo GetVideo(int takeID);

        protected abstract IProject AddProject(string name);
        protected abstract ITake AddTake(string name, DateTime date, string comment);
        protected abstract bool SelectProject(int projectID);
        public abstract void InsertMocap(int takeID, string tracking, int frames, long bytes, string filename);
        public abstract void InsertVideo(int takeID, double duration, long weight, string filename);

        public IProject InsertProject(string name)
        {
            IProject project = AddProject(name);
            OnProjectInserted?.Invoke(project);
            return project;
        }

        /// <summary>A new take of the current project; its folder exists on return.</summary>
        public ITake InsertTakeCurrentProject(string name, DateTime date, string comment)
        {
            ITake take = AddTake(name, date, comment);
            OnTakeInserted?.Invoke(take);
            return take;
        }

        public void SetCurrentProject(int projectID)
        {
            if (SelectProject(projectID))
                OnCurrentProjectChanged?.Invoke(CurrentProject);
        }
    }
}
