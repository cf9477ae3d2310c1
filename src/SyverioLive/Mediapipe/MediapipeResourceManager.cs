/*
 * Copies MediaPipe model and label files from Unity Resources into a Binaries folder under
 * Application.persistentDataPath and serves them from there to the MediaPipe ResourceManager base
 * class. The single instance is created lazily through Instance. Its constructor hands the base
 * class the two static lookup functions, then writes each file in m_DependentAssets that is not
 * cached yet. This way all listed files are on disk before MediaPipe asks for them.
 */
using System.Collections;
using System.IO;
using Mediapipe;
using UnityEngine;

namespace CYTATOR.SyverioLive.Mediapipe
{
    public class MediapipeResourceManager : ResourceManager
    {
        static MediapipeResourceManager m_Instance;
        public static MediapipeResourceManager Instance => m_Instance ?? (m_Instance = new MediapipeResourceManager());

        MediapipeResourceManager()
            : base(PathToResourceAsFile, GetResourceContents)
        {
            foreach (var assetName in m_DependentAssets)
            {
                PrepareAsset(assetName);
            }
        }

        /// <summary>
        /// A file that already exists is kept, so a cached copy is never refreshed from Resources.
        /// Example: "hand_landmark_full.bytes" is loaded from
        /// MediapipeConfigs/Binaries/hand_landmark_full, because Resources.Load takes paths without
        /// an extension, and is written to persistentDataPath/Binaries/hand_landmark_full.bytes.
        /// </summary>
        public void PrepareAsset(string assetName)
        {
            var path = Path.Combine(m_MediapipeCachePath, assetName);
            if (File.Exists(path))
            {
                return;
            }
            var asset = Resources.Load<TextAsset>(Path.Combine("MediapipeConfigs", "Binaries", Path.GetFileNameWithoutExtension(assetName)));
            if (!Directory.Exists(m_MediapipeCachePath))
            {
                Directory.CreateDirectory(m_MediapipeCachePath);
            }
            File.WriteAllBytes(path, asset.bytes);
        }

        /// <summary>
        /// Only the asset name of the requested path is kept, so every lookup resolves inside the
        /// cache folder whatever directory the caller passes.
        /// </summary>
        static string PathToResourceAsFile(string assetPath)
        {
            var assetName = GetAssetNameFromPath(assetPath);
            return Path.Combine(m_MediapipeCachePath, assetName);
        }

        static byte[] GetResourceContents(string path)
        {
            return File.ReadAllBytes(PathToResourceAsFile(path));
        }

        /// <summary>
        /// Both overrides throw NotImplementedException. Assets are instead prepared eagerly in the
        /// constructor.
        /// </summary>
        public override bool IsPrepared(string assetName)
        {
            throw new System.NotImplementedException("This method isn't used in our mediapipe integration, but since it's in abstract in the parent class..");
        }
        public override IEnumerator PrepareAssetAsync(string name, string uniqueKey, bool overwrite = true)
        {
            throw new System.NotImplementedException("This method isn't used in our mediapipe integration, but since it's in abstract in the parent class..");
        }

        static readonly string[] m_DependentAssets =
        {
            "face_detection_short_range.bytes", "face_landmark.bytes", "iris_landmark.bytes",
            "hand_landmark_full.bytes", "hand_recrop.bytes", "handedness.txt",
            "palm_detection_full.bytes", "pose_detection.bytes", "pose_landmark_lite.bytes", "pose_landmark_full.bytes", "pose_landmark_heavy.bytes"
        };

        static readonly string m_MediapipeCachePath = Path.Combine(Application.persistentDataPath, "Binaries");
    }
}
