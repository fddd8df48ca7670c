using System.IO;
using Xunit;

namespace SkyGlass.Tests
{
    // J1 start-up, J33 preferences, J36 reset.
    public class StartupTests
    {
        [Fact]
        public void FirstStartShowsDefaultsAndWritesFiles_SecondStartRestoresThem()
        {
            using var h = new Harness();
            string screen = h.Player.Show();
            Assert.Contains(" | 37.09024 -95.712891", screen); // the name shown is the jumper's reverse geocode of home
            Assert.Contains("prefs: mil on | direct off | load-all off | auto-refresh off 5s | search 150", screen);
            Assert.True(File.Exists(Path.Combine(h.DataPath, "PlayerSettings.dat")));
            Assert.NotEmpty(Directory.GetFiles(h.DataPath));

            h.Do("UIController.AUXSetMilFlagButtonPress milFlagButtonImage");
            h.Restart();
            Assert.Contains("prefs: mil off", h.Player.Show());
        }
    }
}
