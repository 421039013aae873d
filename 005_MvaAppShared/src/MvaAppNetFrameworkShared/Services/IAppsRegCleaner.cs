namespace MvaAppNetFrameworkShared.Services
{
    public interface IAppsRegCleaner
    {
        /// <summary>
        /// Removes the keyword registrations (signal detection configurations) AAR keeps for the
        /// MVA test apps.
        /// </summary>
        void CleanAppsRegistrations();
    }
}
