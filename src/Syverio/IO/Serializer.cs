/*
 * Each call opens its own stream and disposes it on return, even when the protobuf call throws.
 */
using System.IO;

namespace CYTATOR.Syverio.IO
{
    /// <summary>
    /// Reads and writes protobuf-net contracts to files.
    /// </summary>
    public static class Serializer
    {
        public static void Serialize<T>(T obj, string path)
        {
            // File.Create truncates an existing file, so a save replaces the previous contents.
            using (FileStream stream = File.Create(path))
            {
                global::ProtoBuf.Serializer.Serialize(stream, obj);
            }
        }

        public static T Deserialize<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return global::ProtoBuf.Serializer.Deserialize<T>(stream);
            }
        }
    }
}
