namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    /// <summary>
    /// The Agent Activation Runtime service, a per-user service named AarSvc_&lt;suffix&gt;.
    /// </summary>
    public interface IAarServiceHandler : IWindowsServiceHandler
    {
    }
}
