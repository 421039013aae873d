/*
 * Fields LogEntryFormatter can emit, written in the configured order.
 */
namespace SetupRST.Tools.Logging
{
    public enum LogOutputField
    {
        LEVEL,
        DATE_TIME,
        MESSAGE
    }
}
