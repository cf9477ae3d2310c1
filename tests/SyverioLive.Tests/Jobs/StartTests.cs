using Xunit;

namespace SyverioLive.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void StartOpensOnTheLiveViewWithReplayViewsLocked()
        {
            using var env = new TestEnv();
            env.Start();

            string screen = env.Do("show");
            Assert.Contains("Canvas/Header/Title: Text \"LIVE\"", screen);
            Assert.Contains("Canvas/Header/AppVersion: Text \"1.0.0\"", screen);
            Assert.Contains("Canvas/MainMenu/Dashboard: Image, Toggle off (not interactable)", screen);
            Assert.Contains("Canvas/MainMenu/Statistics: Image, Toggle off (not interactable)", screen);
        }
    }
}
