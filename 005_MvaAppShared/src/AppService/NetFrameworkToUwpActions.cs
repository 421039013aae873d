/*
 * Lists the action identifiers for messages sent from the .NET Framework side to the UWP side.
 */
namespace MvaAppShared.AppService
{
    public enum NetFrameworkToUwpActions
    {
        LogMessage,
        RegisterBackgroundTaskSet,
        GetDetectionDateTimes,
        ResetDetectionDateTimes,
        SetDetectionFlowSettings,
        GetMvaStatusCode
    }
}
