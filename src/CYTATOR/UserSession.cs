/*
 * Keeps the user's settings in one lazily loaded object, which is written back to a protobuf file
 * in the persistent data folder every time a setter runs. Instance loads the file on first access.
 * Each getter with a fallback computes its default while the field is still null, so a default is
 * never written to the file unless a setter stores it. A missing file, or one that fails to
 * deserialize, gives a fresh object with all defaults, and the next change overwrites that file.
 */
using System;
using System.IO;
using CYTATOR.Syverio.Common;
using ProtoBuf;
using UnityEngine;

namespace CYTATOR
{
    /// <summary>
    /// The user's settings, kept across runs in a file of Application.persistentDataPath; every
    /// change is saved at once. A setting never set reads its default.
    /// </summary>
    [ProtoContract]
    public class UserSession
    {
        private const string FILE_NAME = "UserSession.bin";

        private static UserSession s_Instance;

        /// <summary>
        /// The ProtoMember numbers are the field tags in the saved file, so renumbering a field
        /// would make existing files load another field's stored value into it, or nothing.
        /// </summary>
        [ProtoMember(1)] private string m_ProjectPath;
        [ProtoMember(2)] private bool m_HDQualityRecord;
        [ProtoMember(3)] private string m_PreferredWebcam;
        [ProtoMember(4)] private bool m_MainMenuFolded;
        [ProtoMember(5)] private bool m_MediaScreenCropped;
        [ProtoMember(6)] private string m_CognitiveChecklistPath;
        [ProtoMember(7)] private string m_EnvironmentalChecklistPath;
        [ProtoMember(8)] private string m_Language;

        /// <summary>
        /// Loaded on first access and then shared. ResetInstance clears it at subsystem
        /// registration, so a new run reads the file again.
        /// </summary>
        public static UserSession Instance => s_Instance ?? (s_Instance = Load());

        public static string DesktopPath => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        private static string FilePath => Path.Combine(Application.persistentDataPath, FILE_NAME);

        public string DefaultMocapDirectory => FileUtil.FormatedPath(Path.Combine(Application.persistentDataPath, "Projects"));

        public string ChecklistsDirectory => FileUtil.FormatedPath(Path.Combine(Application.persistentDataPath, "Checklists"));

        /// <summary>
        /// Stored in the form of FileUtil.FormatedPath.
        /// </summary>
        public string ProjectPath
        {
            get { return m_ProjectPath ?? DefaultMocapDirectory; }
            // Only this setter normalises its value; the other path setters store the string
            // exactly as given.
            set { m_ProjectPath = FileUtil.FormatedPath(value); Save(); }
        }

        public bool HDQualityRecord
        {
            get { return m_HDQualityRecord; }
            set { m_HDQualityRecord = value; Save(); }
        }

        public string PreferredWebcam
        {
            get { return m_PreferredWebcam; }
            set { m_PreferredWebcam = value; Save(); }
        }

        public bool MainMenuFolded
        {
            get { return m_MainMenuFolded; }
            set { m_MainMenuFolded = value; Save(); }
        }

        public bool MediaScreenCropped
        {
            get { return m_MediaScreenCropped; }
            set { m_MediaScreenCropped = value; Save(); }
        }

        /// <summary>
        /// The shipped checklist (StreamingAssets/Checklists) until another is chosen.
        /// </summary>
        public string CognitiveChecklistPath
        {
            get { return m_CognitiveChecklistPath ?? ShippedChecklist("CognitiveChecklist.xml"); }
            set { m_CognitiveChecklistPath = value; Save(); }
        }

        public string EnvironmentalChecklistPath
        {
            get { return m_EnvironmentalChecklistPath ?? ShippedChecklist("EnvironmentalChecklist.xml"); }
            set { m_EnvironmentalChecklistPath = value; Save(); }
        }

        /// <summary>
        /// A Language's name (ToLanguageName); the default language until another is chosen.
        /// </summary>
        public string Language
        {
            // default(Language) is the enum's first member, so an unset setting reads that
            // member's name.
            get { return m_Language ?? default(Language).ToLanguageName(); }
            set { m_Language = value; Save(); }
        }

        /// <summary>
        /// Each run starts from the settings file.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetInstance()
        {
            s_Instance = null;
        }

        private static string ShippedChecklist(string fileName)
        {
            return FileUtil.FormatedPath(Path.Combine(Application.streamingAssetsPath, "Checklists", fileName));
        }

        private static UserSession Load()
        {
            if (File.Exists(FilePath))
            {
                try
                {
                    return Syverio.IO.Serializer.Deserialize<UserSession>(FilePath);
                }
                catch (Exception e)
                {
                    // Any failure here, such as a corrupt or incompatible file, falls back to
                    // defaults instead of stopping the program; the unreadable file stays until
                    // the next Save replaces it.
                    Debug.LogWarning("UserSession: unreadable settings file, defaults are used. " + e.Message);
                }
            }
            return new UserSession();
        }

        private void Save()
        {
            // Creating the folder first means the write does not depend on the folder already
            // existing. Each Save rewrites every field, not only the one that changed.
            Directory.CreateDirectory(Application.persistentDataPath);
            Syverio.IO.Serializer.Serialize(this, FilePath);
        }
    }
}
