// Stand-in of the MediaPipe plugin's ResourceManager: how the graph finds and reads its model files.
using System;
using System.Collections;
using System.IO;

namespace Mediapipe
{
    /// <summary>The last one made is the one the graphs read their files through.</summary>
    public abstract class ResourceManager
    {
        static Func<string, string> s_PathResolver;
        static Func<string, byte[]> s_ResourceProvider;

        protected ResourceManager(Func<string, string> pathResolver, Func<string, byte[]> resourceProvider)
        {
            s_PathResolver = pathResolver;
            s_ResourceProvider = resourceProvider;
        }

        public abstract bool IsPrepared(string name);

        public abstract IEnumerator PrepareAssetAsync(string name, string uniqueKey, bool overwrite = true);

        /// <summary>The file name of a path MediaPipe asks for, a model (.tflite) being kept as .bytes.</summary>
        protected static string GetAssetNameFromPath(string assetPath)
        {
            var assetName = Path.GetFileName(assetPath);
            return Path.GetExtension(assetName) == ".tflite" ? Path.ChangeExtension(assetName, ".bytes") : assetName;
        }

        /// <summary>Reads a file the graph needs; failed when there is no resource manager or the file can't be read.</summary>
        internal static Status ReadFile(string path)
        {
            if (s_ResourceProvider == null)
            {
                return Status.FailedPrecondition($"no ResourceManager to read {path}");
            }
            try
            {
                s_ResourceProvider(path);
                return new Status();
            }
            catch (Exception exception)
            {
                return new Status("NOT_FOUND", $"{path} ({s_PathResolver(path)}): {exception.Message}");
            }
        }
    }
}
