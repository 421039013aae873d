namespace MvaAppNetFrameworkShared.Services.Logging
{
    /// <summary>
    /// A driver parameter, so a change takes effect after an OS restart.
    /// </summary>
    public interface ISecondStageDumpsHandler : ILogsHandler
    {
    }
}
