// Stand-in of the StandaloneFileBrowser plugin (the system's file dialogs): the person types the chosen path on the console.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace CYTATOR.StandaloneFileBrowser
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }

        public override string ToString() => Name + " (" + string.Join(", ", Extensions.Select(e => "*." + e)) + ")";
    }

    /// <summary>
    /// Each dialog logs its title, folder and filters, then reads one line from Engine.ReadLine(): the chosen path,
    /// relative to the dialog's folder or full. An empty line or the end of input cancels: "" comes back.
    /// </summary>
    public static class FileBrowser
    {
        public static string OpenSingleFile(string title, string directory, params ExtensionFilter[] extensions) =>
            Ask("Open file", title, directory, extensions);

        public static string OpenSingleFolder(string title, string directory) =>
            Ask("Open folder", title, directory, new ExtensionFilter[0]);

        /// <summary>The first filter's first extension is added to a name typed without one.</summary>
        public static string SaveFile(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            string path = Ask("Save file (" + defaultName + ")", title, directory, extensions);
            if (path.Length > 0 && !Path.HasExtension(path) && extensions.Length > 0 && extensions[0].Extensions.Length > 0)
                path += "." + extensions[0].Extensions[0];
            return path;
        }

        public static string SaveFile(string title, string directory, string defaultName, string extension) =>
            SaveFile(title, directory, defaultName, string.IsNullOrEmpty(extension) ? new ExtensionFilter[0] : new[] { new ExtensionFilter("", extension) });

        private static string Ask(string dialog, string title, string directory, ExtensionFilter[] extensions)
        {
            Debug.Log(dialog + ": " + title + " [" + directory + "] " + string.Join(" ", extensions));
            string line = Engine.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(line)) return "";
            return string.IsNullOrEmpty(directory) ? Path.GetFullPath(line) : Path.GetFullPath(line, Path.GetFullPath(directory));
        }
    }
}
