using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using GTA;
using HandCarWash.Enums;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HandCarWash.Tests
{
    public class HandCarWashTests
    {
        /// <summary>
        /// Gives $100 and drives a car to a point where the tests expect the prompt of a shipped
        /// station; tests append words such as bike or broken to this drive line.
        /// </summary>
        private const string AtStation = "money 100\ndrive 174 -1736 28.25";

        /// <summary>
        /// The American prompt for the default E key and the default $50 cost; other keybinds,
        /// costs or languages change it.
        /// </summary>
        private const string Prompt = "Help text: Press E to wash your car for $50.";

        // Plays the commands through the host in a new game folder holding the shipped scripts/, once `change` has edited them there.
        private static string Play(string commands, Action change = null, Language language = Language.American)
        {
            string from = AppDomain.CurrentDomain.BaseDirectory, game = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string file in Directory.GetFiles(Path.Combine(from, "scripts"), "*", SearchOption.AllDirectories))
            {
                // The path below BaseDirectory is kept, so a file at
                // <base>/scripts/HandCarWash.ini lands at <game>/scripts/HandCarWash.ini.
                string to = Path.Combine(game, file.Substring(from.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            // This must come before change and Run: Ini and Stations write relative paths, and the
            // Script stub reads scripts/<assembly name>.ini relative to the current directory.
            Environment.CurrentDirectory = game;
            change?.Invoke();
            StringWriter screen = new StringWriter();
            Console.SetOut(screen);
            Program.Run(language, new StringReader(commands));
            return screen.ToString();
        }

        /// <summary>
        /// Replaces the whole ini file, so any setting the text leaves out takes the script's
        /// default, and an empty string resets them all.
        /// </summary>
        private static void Ini(string text) => File.WriteAllText("scripts/HandCarWash.ini", text);

        private static void Stations(string json) => File.WriteAllText("scripts/HandCarWash/stations.json", json);

        private static int Count(string screen, string pattern) => Regex.Matches(screen, pattern).Count;

        /// <summary>
        /// Each search resumes where the previous line was found, not after it, so the lines must
        /// appear in the given order but may overlap.
        /// </summary>
        private static void AssertInOrder(string screen, params string[] lines)
        {
            int at = 0;
            foreach (string line in lines)
            {
                at = screen.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(at >= 0, $"'{line}' missing or out of order in:\n{screen}");
            }
        }

        [Fact]
        public void Load_PicksTheGameLanguagePack_FallsBackToAmerican_AbortsWithoutAPack()
        {
            // German gets a pack with the key in {0} and the cost in {1}. French has no pack and
            // is expected to show the American prompt. With american.json gone, the script must
            // abort before making any blip.
            Assert.Contains("Help text: E druecken: 50 $", Play(AtStation, () => File.WriteAllText("scripts/HandCarWash/lang/german.json", "{ \"CWASH_RIDEHLP\": \"{0} druecken: {1} $\" }"), Language.German));
            Assert.Contains(Prompt, Play(AtStation, null, Language.French));
            string screen = Play(AtStation, () => File.Delete("scripts/HandCarWash/lang/american.json"));
            Assert.Contains("HandCarWash aborted while loading", screen);
            Assert.DoesNotContain("Blip", screen);
        }

        [Fact]
        public void Settings_WashKeyNeedsItsModifier()
        {
            // MODIFIER_KEY=1 is expected to mean CTRL. Holding F alone shows the prompt without
            // charging, while ControlKey with F takes $50 of the $100.
            Action ini = () => Ini("[KEYBINDS]\nUSE_KEY=F\nMODIFIER_KEY=1");
            string keyAlone = Play(AtStation + "\nhold F", ini);
            Assert.Contains("Help text: Press CTRL + F to wash your car for $50.", keyAlone);
            Assert.DoesNotContain("Money = 50", keyAlone);
            Assert.Contains("Money = 50", Play(AtStation + "\nhold ControlKey F", ini));
        }

        [Theory]
        [InlineData("[KEYBINDS]\nUSE_KEY=F\nMODIFIER_KEY=2", "SHIFT + F", "ShiftKey F")]
        [InlineData("[KEYBINDS]\nUSE_KEY=F\nMODIFIER_KEY=3", "ALT + F", "Menu F")]
        [InlineData("[KEYBINDS]\nUSE_CONTEXT_KEY=true", "~INPUT_CONTEXT~", "Context")]
        [InlineData("", "E", "E")]
        [InlineData("", "E", "VehicleHeadlight")]
        public void Settings_KeyTextAndWhatWashes(string ini, string keyText, string held)
        {
            // Keys are held by their WinForms names, so ALT is Menu. The last row expects the
            // VehicleHeadlight control to wash as well under the default settings.
            string screen = Play(AtStation + "\nhold " + held, () => Ini(ini));
            Assert.Contains($"Help text: Press {keyText} to wash your car for $50.", screen);
            Assert.Contains("Money = 50", screen);
        }

        [Fact]
        public void Stations_MissingFile_TickerAndDefaultStations_ElseTheFile()
        {
            // With stations.json deleted, a ticker and three default stations are expected, one of
            // them at (1363, 3591, 33.5). An own file with one station at 10 20 30 costing $20
            // replaces them.
            string fallback = Play("", () => File.Delete("scripts/HandCarWash/stations.json"));
            Assert.Contains("Ticker: Failed to read stations.json, loading default data...", fallback);
            Assert.Equal(3, Count(fallback, @"Blip \d+ created at"));
            Assert.Contains("created at (1363, 3591, 33.5)", fallback);
            string own = Play("money 100\ndrive 10 20 30", () => Stations("[{ \"Name\": \"Test Wash\", \"Position\": { \"X\": 10, \"Y\": 20, \"Z\": 30 }, \"Cost\": 20, \"EnableBlip\": true }]"));
            Assert.DoesNotContain("Ticker", own);
            Assert.Contains("Name = Test Wash", own);
            Assert.Contains("Help text: Press E to wash your car for $20.", own);
        }

        [Fact]
        public void Markers_ABlipAndACheckpointForEachStation()
        {
            // With no commands the script only loads and is then aborted, so the output holds just
            // the markers of the three shipped stations; checkpoints are expected to be of type
            // 47.
            string screen = Play("");
            Assert.Equal(3, Count(screen, @"Blip \d+ Sprite = CarWash"));
            Assert.Equal(3, Count(screen, @"Blip \d+ IsShortRange = True"));
            Assert.Equal(3, Count(screen, @"Blip \d+ Name = Hand Carwash"));
            Assert.Equal(3, Count(screen, @"Blip \d+ IsFlashing = False"));
            Assert.Equal(3, Count(screen, @"CREATE_CHECKPOINT\(47, .*\) = \d+"));
        }

        [Fact]
        public void Markers_MergedAndFlashing_OrTurnedOff()
        {
            // Merging renames every blip to Car Wash. A station whose JSON leaves out EnableBlip
            // is expected to get neither a blip nor a checkpoint.
            string merged = Play("", () => Ini("[BLIP]\nFLASHING_BLIPS=true\nMERGE_BLIPS_WITH_VANILLA=true"));
            Assert.Equal(3, Count(merged, @"Blip \d+ Name = Car Wash"));
            Assert.Equal(3, Count(merged, @"Blip \d+ IsFlashing = True"));
            string off = Play("", () => Stations("[{ \"Name\": \"Test Wash\", \"Position\": { \"X\": 10, \"Y\": 20, \"Z\": 30 } }]"));
            Assert.DoesNotContain("Blip", off);
            Assert.DoesNotContain("CREATE_CHECKPOINT", off);
        }

        [Fact]
        public void Wanted_HidesBlipsAndRefuses_UntilCleared()
        {
            // Every command ticks once. The prompt shows first; wanted 2 then hides the three
            // blips with Alpha 0 and refuses service, and wanted 0 restores Alpha 255 and the
            // prompt.
            string screen = Play(AtStation + "\nwanted 2\nwanted 0");
            AssertInOrder(screen, Prompt, "Blip", "Help text: The car wash won't serve you while the police are after you.", "Alpha = 255", Prompt);
            Assert.Equal(3, Count(screen, @"Blip \d+ Alpha = 0"));
            Assert.Equal(3, Count(screen, @"Blip \d+ Alpha = 255"));
        }

        [Theory]
        [InlineData("money 10\ndrive 174 -1736 28.25", "You need $50 to wash your car.", null)]
        [InlineData("wanted 1\n" + AtStation, "The car wash won't serve you while the police are after you.", "SKIP_WANTED_CHECK")]
        [InlineData(AtStation + " bike", "Only cars can be washed here.", "SKIP_IS_CAR_CHECK")]
        [InlineData(AtStation + " broken", "This vehicle is too damaged to be washed.", "SKIP_IS_VEHICLE_BROKEN_CHECK")]
        [InlineData(AtStation + " fire", "This vehicle is too damaged to be washed.", "SKIP_IS_VEHICLE_BROKEN_CHECK")]
        [InlineData(AtStation + " upsidedown", "Turn your car the right way up to have it washed.", "SKIP_IS_VEHICLE_UPRIGHT_CHECK")]
        [InlineData("money 100\npark 174 -1736 28.25\ndrive 175 -1736 28.25", "Another vehicle is blocking the car wash.", "SKIP_IS_WAS_BLOCKED_CHECK")]
        public void Refusals_EachWithItsText_SkippedByItsSetting(string commands, string refusal, string skip)
        {
            // Holding E would start a wash, so the refusal must replace the prompt and leave the
            // car dirty. The skip run holds nothing and only checks that the prompt returns. In
            // the blocking row, a parked car sits one unit from the driven one.
            string refused = Play(commands + "\nhold E");
            Assert.Contains("Help text: " + refusal, refused);
            Assert.DoesNotContain(Prompt, refused);
            Assert.DoesNotContain("DirtLevel = 0", refused);
            if (skip != null)
            {
                string skipped = Play(commands, () => Ini($"[SKIPS]\n{skip}=true"));
                Assert.Contains(Prompt, skipped);
                Assert.DoesNotContain(refusal, skipped);
            }
        }

        [Fact]
        public void Wash_TakesTheCostAndCleansTheCar()
        {
            // E stays held over three extra ticks, yet money changes only twice, to 100 and then
            // to 50, so one wash is charged once. ADD_TO_CLOCK_TIME(0, 20, 0) moves the clock on
            // by 20 minutes.
            string screen = Play(AtStation + "\nhold E\ntick 3");
            AssertInOrder(screen, "DirtLevel = 15", Prompt, "Player Money = 50", "player_zero leaves Vehicle", "Screen fades out", "ADD_TO_CLOCK_TIME(0, 20, 0)",
                "DirtLevel = 0", "Screen fades in", "PLAY_MISSION_COMPLETE_AUDIO(FRANKLIN_BIG_01)", "IsUndriveable = False");
            Assert.Equal(2, Count(screen, "Money = "));
        }

        [Fact]
        public void Worker_HoldsASponge_ThenTakesOutAPhoneAndThanks()
        {
            // The worker is expected three units along Y from the car, as one of three models.
            string screen = Play(AtStation + "\nhold E", () => Ini("[GENERAL]\nSPAWN_WORKER=true"));
            Assert.Matches(@"Ped \d+ (a_m_y_yoga_01|a_m_y_salton_01|a_m_o_salton_01) created at \(174, -1733, 28.25\)", screen);
            AssertInOrder(screen, "Screen fades out", "gets Snowball", "w_Snowball IsVisible = False", "prop_sponge_01 attached to Prop",
                "DirtLevel = 0", "prop_sponge_01 deleted", "uses a mobile phone", "says GENERIC_THANKS");
        }

        [Fact]
        public void Worker_StillAliveNearby_IsReused()
        {
            // enter puts the player back in the same car while E is still held, so a second wash
            // runs: $1000 minus two $50 washes gives 900, yet only one worker ped is created.
            string screen = Play("money 1000\ndrive 174 -1736 28.25\nhold E\nenter", () => Ini("[GENERAL]\nSPAWN_WORKER=true"));
            Assert.Contains("Money = 900", screen);
            Assert.Equal(1, Count(screen, @"Ped \d+ a_\w+ created"));
            AssertInOrder(screen, "Money = 900", "stops its tasks", "uses a mobile phone");
        }

        [Fact]
        public void Unload_DeletesEveryBlipAndCheckpoint()
        {
            string screen = Play("");
            // Turns each blip id and checkpoint handle from the creation lines into the deletion
            // line expected at unload; 6 is three blips plus three checkpoints.
            var created = Regex.Matches(screen, @"Blip (\d+) created|CREATE_CHECKPOINT.* = (\d+)").Cast<Match>().Select(m => m.Value.StartsWith("Blip") ? "Blip " + m.Groups[1] + " deleted" : $"DELETE_CHECKPOINT({m.Groups[2]})");
            Assert.Equal(6, created.Count());
            Assert.All(created, line => Assert.Contains(line, screen));
        }

        [Fact]
        public void Scenario_PhoneWithOrWithoutSpeech_NullPedDoesNothing()
        {
            // There is no host here, so the output is captured by hand and cleared between calls;
            // a null ped must print nothing at all.
            ScenarioManager manager = new ScenarioManager();
            StringWriter screen = new StringWriter();
            Console.SetOut(screen);
            manager.PlayCustomScenario(Scenarios.USE_MOBILE, World.CreatePed("a_m_y_yoga_01", default, 0f), World.CreateProp("prop_sponge_01", default, false, false));
            AssertInOrder(screen.ToString(), "prop_sponge_01 deleted", "uses a mobile phone", "says GENERIC_THANKS");
            screen.GetStringBuilder().Clear();
            manager.PlayCustomScenario(Scenarios.USE_MOBILE_MUTED, World.CreatePed("a_m_y_yoga_01", default, 0f), World.CreateProp("prop_sponge_01", default, false, false));
            AssertInOrder(screen.ToString(), "prop_sponge_01 deleted", "uses a mobile phone");
            Assert.DoesNotContain("says", screen.ToString());
            screen.GetStringBuilder().Clear();
            manager.PlayCustomScenario(Scenarios.USE_MOBILE, null);
            Assert.Equal("", screen.ToString());
        }
    }
}
