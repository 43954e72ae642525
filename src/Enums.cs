/*
 * Custom worker scenarios that ScenarioManager.PlayCustomScenario dispatches on.
 */
using GTA;

namespace HandCarWash.Enums
{
    public enum Scenarios
    {
        USE_MOBILE,
        USE_MOBILE_MUTED
    }
}
