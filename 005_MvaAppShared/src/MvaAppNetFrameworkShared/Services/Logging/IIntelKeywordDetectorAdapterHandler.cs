namespace MvaAppNetFrameworkShared.Services.Logging
{
    /// <summary>
    /// The Intel keyword detector adapter runs inside AAR, so AAR must be restarted after a
    /// change.
    /// </summary>
    public interface IIntelKeywordDetectorAdapterHandler : ILogsHandler
    {
    }
}
