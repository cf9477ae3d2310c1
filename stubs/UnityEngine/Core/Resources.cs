// Stand-in of Unity's Resources and TextAsset (UnityEngine): assets read from Resources/<path>.* beside the program.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>The first file Resources/path.* that makes an asset of the type: text or bytes, or a material by name.</summary>
        public static Object Load(string path, Type type)
        {
            var full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            foreach (var file in Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f))
            {
                Object asset = null;
                // Only the file's name goes into the material here, and the file is not read.
                // Unity loads the saved material with its shader and properties.
                if (Path.GetExtension(file) == ".mat") { if (type.IsAssignableFrom(typeof(Material))) asset = new Material(name); }
                else if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
                if (asset != null)
                {
                    asset.name = name;
                    return asset;
                }
            }
            return null;
        }
    }
}
