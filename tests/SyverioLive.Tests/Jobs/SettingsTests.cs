/*
 * Checks the Settings and Preferences popups and the quit flow. The settings test answers each
 * confirm box once with Refuse, checking nothing changed, then with Validate. The other two build
 * on TakeSteps: a recorded take is replayed and a cognitive checklist chosen, which changes the
 * opened take's data.
 */
using System.IO;
using CYTATOR;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Storage;
using UnityEngine.StandIn;
using Xunit;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Jobs
{
    public class SettingsTests
    {
        /// <summary>
        /// Path prefix of the settings popup's children.
        /// </summary>
        const string S = "Canvas/Popups/Settings(Clone)/";

        [Fact]
        public void SettingsSetTheProjectFolderHDAndLanguageResetShowTheLicenceAndOpenPreferences()
        {
            using var env = new TestEnv();
            env.Start();
            env.Do("click Canvas/MainMenu/Settings");
            Engine.Step();
            // The new path goes through FileUtil.FormatedPath so it compares equal to the stored
            // project path.
            string old = UserSession.Instance.ProjectPath, other = FileUtil.FormatedPath(Path.Combine(env.Folder, "other"));
            env.Do($"click {S}ProjectFolder", other);
            Assert.Contains("Do you really want to set another folder ?", env.Do("show"));
            env.Do("click " + Box + "Refuse");
            Assert.Equal(old, UserSession.Instance.ProjectPath);
            env.Do($"click {S}ProjectFolder", other);
            env.Do("click " + Box + "Validate");
            Assert.Equal(other, UserSession.Instance.ProjectPath);
            Assert.Contains($"{S}ProjectPath: Text \"{other}\"", env.Do("show"));

            // GameObject.Find only finds active objects, so the warning is absent until HD is on.
            Assert.False(Active(S + "HDWarning"));
            env.Do($"click {S}HD");
            Assert.True(UserSession.Instance.HDQualityRecord && Active(S + "HDWarning"));

            // Index 1 of the language dropdown is French; its prompt is already in French.
            env.Do($"select {S}Language 1");
            Assert.Contains("La traduction ne sera complète qu'au prochain redémarrage.", env.Do("show"));
            env.Do("click " + Box + "Refuse");
            Assert.Equal(Language.English, I18n.CurrentLocale);
            // Refusing also sets the dropdown back to index 0.
            Assert.Contains($"{S}Language: Image, Dropdown 0", env.Do("show"));
            env.Do($"select {S}Language 1");
            env.Do("click " + Box + "Validate");
            Assert.Equal("French", UserSession.Instance.Language);
            Assert.Contains("Canvas/MainMenu/Project/Text: Text \"PROJET\"", env.Do("show"));

            // Reset asks, then the language change back asks too.
            env.Do($"click {S}Reset");
            env.Do("click " + Box + "Validate");
            env.Do("click " + Box + "Validate");
            Assert.Equal("English", UserSession.Instance.Language);
            // Reset restores English and makes the default mocap folder the project path.
            Assert.Equal(UserSession.Instance.DefaultMocapDirectory, UserSession.Instance.ProjectPath);
            Assert.Contains("Canvas/MainMenu/Project/Text: Text \"PROJECT\"", env.Do("show"));

            env.Do($"click {S}License");
            // The licence text begins with the app name and version.
            Assert.Contains(Box + "Message: Text \"SyverioLive 1.0.0", env.Do("show"));
            env.Do("click " + Box + "Validate");
            env.Do($"click {S}Preferences");
            Assert.True(Active("Canvas/Popups/Preferences(Clone)"));
            env.Do($"click {S}Close");
            // Closing the popup turns the Settings menu toggle off.
            Assert.Contains("Canvas/MainMenu/Settings: Image, Toggle off", env.Do("show"));
        }

        [Fact]
        public void PreferencesCopyTheChosenChecklistsShowTheirPathsAndReloadTheOpenedTake()
        {
            using var env = new TestEnv();
            var take = StartAndRecord(env);
            Replay(env, take.Name);
            ChooseChecklist(env, "<cognitive/>");
            string environmental = Path.Combine(env.Folder, "environmental.xml");
            File.WriteAllText(environmental, "<environmental/>");
            env.Do("click Canvas/Popups/Preferences(Clone)/EnvironmentalChecklist", environmental);

            // Chosen files are copied into Checklists under the persistent data folder, keeping
            // their file names, and the session paths point at the copies.
            string checklists = FileUtil.FormatedPath(Path.Combine(env.PersistentDataPath, "Checklists")), screen = env.Do("show");
            Assert.Equal(checklists + "/cognitive.xml", UserSession.Instance.CognitiveChecklistPath);
            Assert.Equal(checklists + "/environmental.xml", UserSession.Instance.EnvironmentalChecklistPath);
            Assert.Equal("<cognitive/>", File.ReadAllText(checklists + "/cognitive.xml"));
            Assert.Equal("<environmental/>", File.ReadAllText(checklists + "/environmental.xml"));
            Assert.Contains($"Preferences(Clone)/CognitivePath: Text \"{checklists}/cognitive.xml\"", screen);
            Assert.Contains($"Preferences(Clone)/EnvironmentalPath: Text \"{checklists}/environmental.xml\"", screen);
            // The opened take now holds both checklists' text, and its changes are unsaved.
            Assert.Equal("<cognitive/>", Manager.OpenedTake.Data.CognitiveChecklist);
            Assert.Equal("<environmental/>", Manager.OpenedTake.Data.EnvironmentalChecklist);
            Assert.True(Manager.IsDirty);
        }

        [Fact]
        public void QuitAsksToSaveChangedTakeDataThenQuitsAndMinimiseFindsNoWindowsApi()
        {
            using var env = new TestEnv();
            var take = StartAndRecord(env);
            Replay(env, take.Name);
            ChooseChecklist(env);
            // Minimize calls into user32, which is missing here; the exception is only logged.
            env.Do("click Canvas/Header/Minimize");
            Assert.Contains(env.Log, l => l.StartsWith("Exception: DllNotFoundException") && l.Contains("user32"));

            env.Do("click Canvas/Header/Quit");
            Engine.Step();
            // With unsaved take data, Quit first asks and does not quit.
            Assert.False(Engine.HasQuit);
            Assert.Contains("Do you want to save the take configuration ?", env.Do("show"));
            env.Do("click " + Box + "Validate");
            Engine.Step();
            Assert.True(Engine.HasQuit);
            // Validating saves the take's data as TakeData.bin before quitting.
            Assert.True(File.Exists(take.TakeFile("TakeData.bin")));
        }
    }
}
