// Test harness: the web-services stand-in in-process on a free loopback port with tests/test-world.json,
// a fresh data folder per test, and the player built through its own code.
using System;
using System.IO;
using ScenePlayer;
using WebServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Harness : IDisposable
    {
        static readonly WebServicesServer server = new WebServicesServer(Path.Combine(AppContext.BaseDirectory, "test-world.json"));

        public readonly string DataPath = Directory.CreateTempSubdirectory("app-test").FullName;
        public Player Player;

        public Harness(string scene = "Traffic_FlatMap")
        {
            Environment.SetEnvironmentVariable("WEB_SERVICES_URL", server.BaseUrl);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("API_KEY", "test-key");
            Environment.SetEnvironmentVariable("FOLDER_DIALOG_RESULT", null);
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
            Player = new Player(scene);
        }

        public string ServerAddress => server.BaseUrl.Substring("http://".Length);

        /// <summary>Runs the commands in order; returns the screen after the last one.</summary>
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                string result = Player.Run(command);
                Assert.DoesNotContain("error:", result);
                Assert.DoesNotContain("exception:", result);
            }
            return Player.Show();
        }

        /// <summary>Quits and starts the player again on the same data folder.</summary>
        public void Restart(string scene = "Traffic_FlatMap")
        {
            Player = new Player(scene);
        }

        public void Dispose()
        {
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
