// The player's entry point: builds the scene and reads commands from standard input or a file.
using System;
using System.Globalization;
using System.IO;

namespace ScenePlayer
{
    /// <summary>
    /// player [SCENE] [COMMAND_FILE]. The stand-ins read WEB_SERVICES_URL, PERSISTENT_DATA_PATH, API_KEY,
    /// FOLDER_DIALOG_RESULT and DEVICE_LOCATION from the environment.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Set before any number is parsed or printed, so command arguments and output use the
            // invariant culture whatever the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string scene = Scene.FlatMap;
            string file = null;
            foreach (var arg in args)
            {
                // Any argument naming one of the two scenes picks the scene, and any other
                // argument is taken as the command file, with the last one winning; "player
                // Traffic_RoundMap cmds.txt" plays the round map from cmds.txt.
                if (arg == Scene.FlatMap || arg == Scene.RoundMap) scene = arg;
                else file = arg;
            }
            TextReader input = Console.In;
            if (file != null)
            {
                if (!File.Exists(file))
                {
                    Console.Error.WriteLine("No command file " + file);
                    // A missing command file exits with 2 before the scene is built; the normal
                    // end is 0.
                    return 2;
                }
                input = new StreamReader(file);
            }

            Console.WriteLine("Scene player: " + scene + " (commands: Component.Method [arg], Component.field = value,"
                + " hover/unhover/click ICAO, press NAME, key NAME down|up, wait SECONDS, show, quit)");
            var player = new Player(scene);
            Console.WriteLine(player.Show());
            // The prompt is shown only when typing at a console, not for a file or piped input.
            bool prompt = file == null && !Console.IsInputRedirected;
            while (!player.QuitRequested)
            {
                if (prompt) Console.Write("> ");
                string line = input.ReadLine();
                // End of input stops the loop just as quit does.
                if (line == null) break;
                string output = player.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            return 0;
        }
    }
}
