// A stand-in for the running game with ScriptHookVDotNet, not the real host: it creates HandCarWash, plays the
// player's part from commands on standard input, one a line, and ticks the script once after each.
using System;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;

namespace GameHost
{
    /// <summary>
    /// The heading is ignored here; the game turns the new ped to face it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Run(args.Length > 0 ? (Language)Enum.Parse(typeof(Language), args[0], true) : Language.American, Console.In);
        }

        public static void Run(Language language, TextReader input)
        {
            World.Entities.Clear();
            Game.Held.Clear();
            Game.Language = language;
            Game.Player = new Player();
            Script script = new HandCarWash.HandCarWash();
            if (script.IsAborted)
            {
                Console.WriteLine("HandCarWash aborted while loading");
                return;
            }
            Ped character = Game.Player.Character;
            Vehicle last = null;
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int ticks = 1;
                switch (words.FirstOrDefault())
                {
                    case "drive":
                        last = new Vehicle(words.Contains("bike") ? "bati" : "blista", At(words)) { DirtLevel = 15f, IsAlive = !words.Contains("broken"), IsOnFire = words.Contains("fire"), IsUpright = !words.Contains("upsidedown") };
                        goto case "enter";
                    case "enter":
                        character.CurrentVehicle = last;
                        character.Position = last.Position;
                        break;
                    case "park":
                        new Vehicle("asea", At(words));
                        break;
                    case "money":
                        Game.Player.Money = int.Parse(words[1]);
                        break;
                    case "wanted":
                        Game.Player.WantedLevel = int.Parse(words[1]);
                        break;
                    case "hold":
                        Game.Held.Clear();
                        Game.Held.UnionWith(words.Skip(1));
                        break;
                    case "tick":
                        ticks = int.Parse(words[1]);
                        break;
                    default:
                        Console.WriteLine("Unknown command: " + line);
                        continue;
                }
                // Each command is followed by one tick, or by as many as tick names, and an
                // unknown command by none. The game itself ticks a script on its own at its
                // Interval, whatever the player does.
                for (int i = 0; i < ticks; i++)
                {
                    script.RaiseTick();
                }
            }
            script.Abort();
        }

        private static Vector3 At(string[] words) => new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
    }
}
