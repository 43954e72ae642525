/*
 * Loads the script's external data: a language pack chosen from the game's language with an
 * American fallback, user settings from the ScriptSettings ini, and the wash stations from a JSON
 * file with built-in defaults. The methods are static and keep no state. HandCarWash calls them
 * once at construction, in the order language, config, stations. The paths are relative, so they
 * resolve against the process working directory.
 */
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using HandCarWash.DataTypes;
using Newtonsoft.Json;

namespace HandCarWash
{
    public class ConfigManager
    {
        /// <summary>
        /// JSON array of StationData. When this file is absent, GetStationsFromFile can substitute
        /// three default stations.
        /// </summary>
        private const string STATIONS_PATH = "scripts/HandCarWash/stations.json";

        /// <summary>
        /// Used in place of the current language's file whenever that file is missing.
        /// </summary>
        private const string LANG_AMERICAN_PATH = "scripts/HandCarWash/lang/american.json";

        private const string LANG_CHINESE_SIMPLIFIED_PATH = "scripts/HandCarWash/lang/chinese_simplified.json";

        private const string LANG_CHINESE_PATH = "scripts/HandCarWash/lang/chinese.json";

        private const string LANG_FRENCH_PATH = "scripts/HandCarWash/lang/french.json";

        private const string LANG_GERMAN_PATH = "scripts/HandCarWash/lang/german.json";

        private const string LANG_ITALIAN_PATH = "scripts/HandCarWash/lang/italian.json";

        private const string LANG_JAPANESE_PATH = "scripts/HandCarWash/lang/japanese.json";

        private const string LANG_KOREAN_PATH = "scripts/HandCarWash/lang/korean.json";

        private const string LANG_MEXICAN_PATH = "scripts/HandCarWash/lang/mexican.json";

        private const string LANG_POLISH_PATH = "scripts/HandCarWash/lang/polish.json";

        private const string LANG_PORTUGUESE_PATH = "scripts/HandCarWash/lang/portuguese.json";

        private const string LANG_RUSSIAN_PATH = "scripts/HandCarWash/lang/russian.json";

        private const string LANG_SPANISH_PATH = "scripts/HandCarWash/lang/spanish.json";

        /// <summary>
        /// Returns the parsed pack, or null when the game language has no mapping here or when
        /// neither its file nor american.json exists. For example, with German selected and no
        /// german.json present, path switches to american.json and that file is read instead.
        /// </summary>
        public static LanguageContainer GetLanguagePack()
        {
            string path;
            switch (Game.Language)
            {
                case GTA.Language.American:
                    path = LANG_AMERICAN_PATH;
                    break;
                case GTA.Language.Mexican:
                    path = LANG_MEXICAN_PATH;
                    break;
                case GTA.Language.French:
                    path = LANG_FRENCH_PATH;
                    break;
                case GTA.Language.German:
                    path = LANG_GERMAN_PATH;
                    break;
                case GTA.Language.Italian:
                    path = LANG_ITALIAN_PATH;
                    break;
                case GTA.Language.Spanish:
                    path = LANG_SPANISH_PATH;
                    break;
                case GTA.Language.Portuguese:
                    path = LANG_PORTUGUESE_PATH;
                    break;
                case GTA.Language.Polish:
                    path = LANG_POLISH_PATH;
                    break;
                case GTA.Language.Russian:
                    path = LANG_RUSSIAN_PATH;
                    break;
                case GTA.Language.Korean:
                    path = LANG_KOREAN_PATH;
                    break;
                case GTA.Language.Chinese:
                    path = LANG_CHINESE_PATH;
                    break;
                case GTA.Language.Japanese:
                    path = LANG_JAPANESE_PATH;
                    break;
                case GTA.Language.ChineseSimplified:
                    path = LANG_CHINESE_SIMPLIFIED_PATH;
                    break;
                // A language not listed here yields null at once, without trying the American
                // fallback.
                default:
                    return null;
            }
            if (!File.Exists(path))
            {
                // The American file is the one already missing, so there is nothing left to fall
                // back to.
                if (path == LANG_AMERICAN_PATH)
                {
                    return null;
                }
                path = LANG_AMERICAN_PATH;
                if (!File.Exists(path))
                {
                    return null;
                }
            }
            // Malformed JSON makes JsonConvert throw here, and the exception reaches the caller.
            return JsonConvert.DeserializeObject<LanguageContainer>(File.ReadAllText(path));
        }

        /// <summary>
        /// Every boolean defaults to false when its ini key is absent. TriggerKey and ModifierKey
        /// are set only in the keyboard branch. With the context key on they stay Keys.None, which
        /// leads HandCarWash to skip the modifier test.
        /// </summary>
        public static ConfigBundle GetConfig(ScriptSettings config)
        {
            ConfigBundle configBundle = new ConfigBundle();
            configBundle.UseContextKey = config.GetValue("KEYBINDS", "USE_CONTEXT_KEY", false);
            configBundle.EnableFlashingBlips = config.GetValue("BLIP", "FLASHING_BLIPS", false);
            configBundle.MergeBlipsWithVanilla = config.GetValue("BLIP", "MERGE_BLIPS_WITH_VANILLA", false);
            configBundle.SpawnWorker = config.GetValue("GENERAL", "SPAWN_WORKER", false);
            configBundle.SkipWantedCheck = config.GetValue("SKIPS", "SKIP_WANTED_CHECK", false);
            configBundle.SkipIsVehicleBrokenCheck = config.GetValue("SKIPS", "SKIP_IS_VEHICLE_BROKEN_CHECK", false);
            configBundle.SkipIsCarCheck = config.GetValue("SKIPS", "SKIP_IS_CAR_CHECK", false);
            configBundle.SkipIsVehicleUprightCheck = config.GetValue("SKIPS", "SKIP_IS_VEHICLE_UPRIGHT_CHECK", false);
            configBundle.SkipIsWashBlockedCheck = config.GetValue("SKIPS", "SKIP_IS_WAS_BLOCKED_CHECK", false);
            if (!configBundle.UseContextKey)
            {
                configBundle.TriggerKey = config.GetValue("KEYBINDS", "USE_KEY", Keys.E);
                // Values 1, 2 and 3 select Ctrl, Shift and Alt, and any other value means no
                // modifier. For example, MODIFIER_KEY=2 with USE_KEY=E gives ShiftKey and the
                // label "SHIFT + E", which later fills the ride prompt.
                switch (config.GetValue("KEYBINDS", "MODIFIER_KEY", 0))
                {
                    case 1:
                        configBundle.ModifierKey = Keys.ControlKey;
                        configBundle.WashText = $"CTRL + {configBundle.TriggerKey}";
                        break;
                    case 2:
                        configBundle.ModifierKey = Keys.ShiftKey;
                        configBundle.WashText = $"SHIFT + {configBundle.TriggerKey}";
                        break;
                    case 3:
                        // Keys.Menu is the Windows Forms value for the Alt key.
                        configBundle.ModifierKey = Keys.Menu;
                        configBundle.WashText = $"ALT + {configBundle.TriggerKey}";
                        break;
                    default:
                        configBundle.ModifierKey = Keys.None;
                        // With no modifier the label is just the enum name of the trigger key,
                        // such as "E".
                        configBundle.WashText = configBundle.TriggerKey.ToString();
                        break;
                }
            }
            else
            {
                // This is a help-text input token, so the prompt shows the game's own context
                // control instead of a keyboard key name.
                configBundle.WashText = "~INPUT_CONTEXT~";
            }
            return configBundle;
        }

        /// <summary>
        /// Returns the stations parsed from stations.json. If that file is missing, it returns
        /// three built-in stations when allowFallback is true and null otherwise. A file that is
        /// present is read as it is, with no fallback.
        /// </summary>
        public static StationData[] GetStationsFromFile(bool allowFallback = true)
        {
            if (!File.Exists(STATIONS_PATH))
            {
                if (allowFallback)
                {
                    // All three default stations share this one array instance, so a change made
                    // through one station shows up in all of them.
                    string[] pool = new string[3]
                    {
                        "a_m_y_yoga_01",
                        "a_m_y_salton_01",
                        "a_m_o_salton_01"
                    };
                    GTA.UI.Notification.PostTicker("Failed to read stations.json, loading default data...", true, true);
                    // These defaults leave RelativeWorkerSpawnPoint at zero, so workers spawn at
                    // the station Position itself. BlipMarker and CheckpointID are filled in later
                    // by HandCarWash.CreateStations.
                    return new StationData[3]
                    {
                        new StationData
                        {
                            Name = "Hand Carwash",
                            Position = new Vector3(174f, -1736f, 28.25f),
                            Cost = 50,
                            EnableBlip = true,
                            EnableCheckpoint = true,
                            PedWorkerPool = pool
                        },
                        new StationData
                        {
                            Name = "Hand Carwash",
                            Position = new Vector3(1363f, 3591f, 33.5f),
                            Cost = 50,
                            EnableBlip = true,
                            EnableCheckpoint = true,
                            PedWorkerPool = pool
                        },
                        new StationData
                        {
                            Name = "Hand Carwash",
                            Position = new Vector3(2524f, 4194f, 38.5f),
                            Cost = 50,
                            EnableBlip = true,
                            EnableCheckpoint = true,
                            PedWorkerPool = pool
                        }
                    };
                }
                return null;
            }
            return JsonConvert.DeserializeObject<StationData[]>(File.ReadAllText(STATIONS_PATH));
        }
    }
}
