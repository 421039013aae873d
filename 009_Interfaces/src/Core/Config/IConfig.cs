/*
 * Settings the installer runs with: paths for driver extraction and logs, driver-selection
 * switches, the run mode and consent flags, checked together by Validate.
 */
namespace Interfaces.Core.Config
{
    public interface IConfig
    {
        void Validate();

        string ExtractDriversRootPath { get; set; }
        string LegacyPelravelLogPath { get; set; }
        string LogDirPath { get; set; }
        string LogFilePath { get; set; }
        bool NoDriver { get; set; }
        bool OnlyDriver { get; set; }

        SetupMode SetupMode { get; set; }
        bool SilentMode { get; set; }
        bool EulaAccepted { get; set; }
        
    }
}
