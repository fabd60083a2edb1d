// The start: does the engine's part. Runs the frame loop at 60 frames a second and feeds the input script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.InputSystem.StandIn;
using UnityEngine.StandIn;

namespace Start
{
    public static class Program
    {
        private const int FramesAfterLastEvent = 600;

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: dotnet run --project start -- INPUTFILE");
                return 2;
            }
            List<(int frame, string path, string value)> events = ReadScript(args[0]);
            Engine.Reset();
            int last = events.Count > 0 ? events[events.Count - 1].frame : 0;
            int next = 0;
            while (!Engine.QuitRequested && Engine.Frame <= last + FramesAfterLastEvent)
            {
                while (next < events.Count && events[next].frame <= Engine.Frame)
                {
                    InputFeed.Set(events[next].path, events[next].value);
                    next++;
                }
                Engine.Step();
            }
            return 0;
        }

        private static List<(int, string, string)> ReadScript(string file)
        {
            var events = new List<(int, string, string)>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
                events.Add((int.Parse(parts[0], CultureInfo.InvariantCulture), parts[1], parts.Length > 2 ? parts[2].Trim() : "1"));
            }
            events.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            return events;
        }
    }
}
