// Stands in for launching the built game: `dotnet run --project start -- INPUTFILE [STAGE]` starts a fresh world
// at the main menu scene (build index 0) and plays the input script; a new game opens STAGE (SkyLand_01 when
// left out); the log goes to stdout. Exit code 0 when the game quits or the script ends, 1 when the input file
// cannot be read.
using System;
using System.Collections.Generic;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: dotnet run --project start -- INPUTFILE [STAGE]");
                return 1;
            }
            List<GameWorld.InputEvent> events;
            try
            {
                events = GameWorld.ReadScript(args[0]);
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is FormatException)
            {
                Console.Error.WriteLine("cannot read " + args[0] + ": " + e.Message);
                return 1;
            }
            GameWorld.Start(args.Length > 1 ? args[1] : null);
            GameWorld.Play(events);
            return 0;
        }
    }
}
