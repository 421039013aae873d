using Microsoft.Win32;

namespace OmApSvcBroker.CS
{
    /// <summary>
    /// Which overclock presets the Scenario key offers: 1 for a CPU preset, 2 for a GPU core preset.
    /// </summary>
    public enum OC_Status
    {
        None = 0,
        CPU = 1,
        GPU = 2,
        CPU_GPU = 3
    }

    public static class OverClock
    {
        /// <summary>
        /// Hands the user-scenario mode to the component SDK for each part that has a preset; the
        /// SDK applies that mode's CPU_Preset or GPU_Core_Preset from the Scenario key.
        /// </summary>
        public static void setOC(int presetFlags, string userScenarioMode)
        {
            Cfunction.Log("Set OC " + presetFlags + ", mode " + userScenarioMode);
            if ((presetFlags & (int)OC_Status.CPU) != 0)
                Registry.SetValue(MainWindow.str__ComponentSDK_registry, "CPU_OC", userScenarioMode, RegistryValueKind.String);
            if ((presetFlags & (int)OC_Status.GPU) != 0)
                Registry.SetValue(MainWindow.str__ComponentSDK_registry, "GPU_Core_OC", userScenarioMode, RegistryValueKind.String);
        }
    }
}
