/*
 * DISM logging levels in increasing detail: errors, then warnings, then information.
 */
namespace Interfaces.Dism
{
    public enum DismLogLevel
    {
        LogErrors,
        LogErrorsWarnings,
        LogErrorsWarningsInfo
    }
}
