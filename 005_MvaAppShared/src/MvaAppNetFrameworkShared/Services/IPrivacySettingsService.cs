namespace MvaAppNetFrameworkShared.Services
{
    public interface IPrivacySettingsService
    {
        /// <summary>
        /// True when the setting allows access. The per-app settings need the app's package family
        /// name; the others ignore it.
        /// </summary>
        bool IsAllowed(PrivacySetting setting, string packageFamilyName = null);

        void SetAllowed(PrivacySetting setting, bool allowed, string packageFamilyName = null);
    }
}
