/*
 * Holds the settings ConfigManager.GetConfig reads from the script's ini: the key binding and its
 * help-text label, blip options, worker spawning and switches that bypass the wash checks.
 */
using System.Windows.Forms;

namespace HandCarWash.DataTypes
{
    public class ConfigBundle
    {
        public Keys TriggerKey;

        public Keys ModifierKey;

        public string WashText;

        public bool UseContextKey;

        public bool EnableFlashingBlips;

        public bool MergeBlipsWithVanilla;

        public bool SpawnWorker;

        public bool SkipWantedCheck;

        public bool SkipIsVehicleBrokenCheck;

        public bool SkipIsCarCheck;

        public bool SkipIsVehicleUprightCheck;

        public bool SkipIsWashBlockedCheck;
    }
}
