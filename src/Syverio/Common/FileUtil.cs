using System;
using System.IO;

namespace CYTATOR.Syverio.Common
{
    public static class FileUtil
    {
        public static string ProgramFilesx86 => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

        public static string ProgramFiles => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

        /// <summary>
        /// The full path of exe, as given or found in a folder of the PATH; null if not found.
        /// </summary>
        public static string FindExePath(string exe)
        {
            exe = Environment.ExpandEnvironmentVariables(exe);
            if (File.Exists(exe))
            {
                return Path.GetFullPath(exe);
            }

            if (Path.GetDirectoryName(exe) == string.Empty)
            {
                foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                {
                    string path = Path.Combine(folder.Trim(), exe);
                    if (folder.Trim().Length > 0 && File.Exists(path))
                    {
                        return Path.GetFullPath(path);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the directory exists or can be made, and a file can be written in it.
        /// </summary>
        public static bool CheckDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                string probe = Path.Combine(path, Path.GetRandomFileName());
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The form of a path stored in the settings: full path, forward slashes, no trailing slash.
        /// </summary>
        public static string FormatedPath(string path)
        {
            return Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)).Replace('\\', '/');
        }
    }
}
