/*
 * The installer's run modes; Help is 0, so an unset SetupMode is Help.
 */
namespace Interfaces.Core
{
    public enum SetupMode
    {
        Help,
        VmdComponents,
        ExtractDrivers,
        Default
    }
}
