// A stand-in for GTA V with ScriptHookVDotNet (v3 API), not the real game: it keeps the game's state in memory
// and prints on standard output, one line each, what the game would show the player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;

namespace GTA
{
    public abstract class Script
    {
        protected Script()
        {
            Settings = new ScriptSettings($"scripts/{GetType().Assembly.GetName().Name}.ini");
        }

        public event EventHandler Tick;

        public event EventHandler Aborted;

        public int Interval { get; set; }

        public ScriptSettings Settings { get; }

        // The host's side: whether the script still runs, and one tick of it.
        public bool IsAborted { get; private set; }

        /// <summary>
        /// Ticks once for each call from the host and ignores Interval, which ScriptHookVDotNet
        /// waits between ticks.
        /// </summary>
        public void RaiseTick()
        {
            if (!IsAborted)
            {
                Tick?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Abort()
        {
            if (!IsAborted)
            {
                IsAborted = true;
                Aborted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns at once, unlike ScriptHookVDotNet, where Wait yields the script to the game for
        /// the given milliseconds.
        /// </summary>
        public static void Wait(int ms)
        {
        }
    }

    public class ScriptSettings
    {
        private readonly IniData _data;

        public ScriptSettings(string path)
        {
            if (File.Exists(path))
            {
                _data = new FileIniDataParser().ReadFile(path);
            }
        }

        public T GetValue<T>(string section, string name, T defaultValue)
        {
            string value = _data?[section]?[name];
            if (value == null)
            {
                return defaultValue;
            }
            return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value, true) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class Game
    {
        // Names of the keys and controls the host holds down.
        public static readonly HashSet<string> Held = new HashSet<string>();

        public static Language Language { get; set; }

        public static Player Player { get; set; }

        // As in the game, only a virtual key (a key code with no modifier flags) can be down.
        public static bool IsKeyPressed(Keys key) => (key & Keys.KeyCode) == key && Held.Contains(key.ToString());

        public static bool IsControlPressed(Control control) => Held.Contains(control.ToString());
    }

    // Something the player sees: each change of its properties is printed.
    public abstract class GameObject
    {
        private static int _lastId;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public readonly int Id = ++_lastId;

        protected T Get<T>(T initial = default, [CallerMemberName] string name = null) => _values.TryGetValue(name, out object value) ? (T)value : initial;

        protected void Set(object value, [CallerMemberName] string name = null)
        {
            _values[name] = value;
            Console.WriteLine($"{this} {name} = {value}");
        }
    }

    public class Player : GameObject
    {
        public Ped Character { get; } = new Ped("player_zero", default);

        public int Money { get => Get<int>(); set => Set(value); }

        public int WantedLevel { get => Get<int>(); set => Set(value); }

        public override string ToString() => "Player";
    }

    public enum Language
    {
        American, French, German, Italian, Spanish, Portuguese, Polish, Russian, Korean, Chinese, Japanese, Mexican, ChineseSimplified
    }

    public enum Control
    {
        Context = 51,
        VehicleHeadlight = 74
    }

    public enum BlipSprite
    {
        CarWash = 100
    }

    public enum LeaveVehicleFlags
    {
        None = 0
    }

    public enum WeaponHash : uint
    {
        Snowball = 0x787F0BB
    }

    public enum SpeechModifier
    {
        Force = 14
    }
}
