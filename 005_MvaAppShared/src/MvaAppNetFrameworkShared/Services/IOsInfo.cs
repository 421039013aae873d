namespace MvaAppNetFrameworkShared.Services
{
    public interface IOsInfo
    {
        /// <summary>
        /// The bare user name, without the domain.
        /// </summary>
        string UserName { get; }

        string MachineName { get; }

        string OsVersion { get; }
    }
}
