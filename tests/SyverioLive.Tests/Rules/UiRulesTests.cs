using System.IO;
using System.Linq;
using CYTATOR;
using CYTATOR.Syverio.Storage;
using CYTATOR.SyverioLive;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static SyverioLive.Tests.Jobs.TakeSteps;

namespace SyverioLive.Tests.Rules
{
    public class UiRulesTests
    {
        static void OpenSettings(TestEnv env)
        {
            env.Do("click Canvas/MainMenu/Settings");
            Engine.Step();
        }

        [Fact]
        public void QuitWithoutSavingDropsTheChangeAndDoesNotAskAgainAndAnUnchangedTakeQuitsAtOnce()
        {
            using var env = new TestEnv();
            var take = StartAndRecord(env);
            Replay(env, take.Name);
            ChooseChecklist(env);
            env.Do("click Canvas/Header/Quit");
            env.Do("click " + Box + "Refuse");
            Engine.Step();
            Assert.True(Engine.HasQuit);
            Assert.False(File.Exists(take.TakeFile("TakeData.bin")));
            Assert.False(Active("Canvas/Popups/MessageBox(Clone)"));

            Engine.Reset();
            MainScene.Load();
            Engine.Step();
            Replay(env, take.Name);
            env.Do("click Canvas/Header/Quit");
            Engine.Step();
            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void ALanguageOutsideTheKnownOnesIsRefused()
        {
            using var env = new TestEnv();
            env.Start();
            OpenSettings(env);
            GameObject.Find("Canvas/Popups/Settings(Clone)/Language").GetComponent<Dropdown>().options.Add(new Dropdown.OptionData("German"));
            env.Do("select Canvas/Popups/Settings(Clone)/Language 2");
            Assert.Contains(Box + "Message: Text \"Unable to change the language.\"", env.Do("show"));
            Assert.Equal(Language.English, I18n.CurrentLocale);
        }

        [Fact]
        public void AChecklistIsCopiedOnlyWhenChosenAndExistingOverwritingTheSameNameAndMayBeTheCopyItself()
        {
            using var env = new TestEnv();
            env.Start();
            OpenSettings(env);
            env.Do("click Canvas/Popups/Settings(Clone)/Preferences");
            Engine.Step();
            int logged = env.Log.Count;
            string shipped = UserSession.Instance.CognitiveChecklistPath, xml = Path.Combine(env.Folder, "a.xml");
            void Choose(string path) => env.Do("click Canvas/Popups/Preferences(Clone)/CognitiveChecklist", path);
            Choose("");
            Choose(xml);
            Assert.Equal(shipped, UserSession.Instance.CognitiveChecklistPath);

            File.WriteAllText(xml, "1");
            Choose(xml);
            File.WriteAllText(xml, "2");
            Choose(xml);
            string copy = UserSession.Instance.CognitiveChecklistPath;
            Assert.Equal("2", File.ReadAllText(copy));
            Choose(copy);
            Assert.Equal(copy, UserSession.Instance.CognitiveChecklistPath);
            Assert.DoesNotContain(env.Log.Skip(logged), l => l.StartsWith("Exception"));
        }
    }
}
