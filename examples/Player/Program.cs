// The start: Genie as Unity would run it. Builds the boot scene, runs the frame loop and reads typed
// commands (see Commands) from standard input.
//   Player --api http://127.0.0.1:PORT [--data DIR] [--camera IMAGE] [--album IMAGE]
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string api = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--api":
                        api = args[i + 1];
                        break;
                    case "--data":
                        Environment.SetEnvironmentVariable("GENIE_DATA_PATH", Path.GetFullPath(args[i + 1]));
                        break;
                    case "--camera":
                        Environment.SetEnvironmentVariable("GENIE_CAMERA_IMAGE", Path.GetFullPath(args[i + 1]));
                        break;
                    case "--album":
                        Environment.SetEnvironmentVariable("GENIE_ALBUM_IMAGE", Path.GetFullPath(args[i + 1]));
                        break;
                }
            }
            if (api == null)
            {
                Console.Error.WriteLine("usage: Player --api http://127.0.0.1:PORT [--data DIR] [--camera IMAGE] [--album IMAGE]");
                return 2;
            }
            Directory.CreateDirectory(Application.persistentDataPath);

            BootScene.Build(api);
            Commands.Frames(30);

            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string output = Commands.Run(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output.TrimEnd('\n'));
                }
                Commands.Frames(1);
            }
            // Leaving the app destroys the scene, as Unity does on quitting: OnDestroy saves what is kept.
            PlayerLoop.Reset();
            return 0;
        }
    }
}
