namespace MvaAppNetFrameworkShared.Services
{
    public interface IKnownRegsHandler
    {
        /// <summary>
        /// The EnableLUA (UAC) policy value; true when it is 1.
        /// </summary>
        bool EnableLUA { get; set; }

        /// <summary>
        /// The ForceUseAarConfig value, the same one IAarConfigService.IsAarConfigUseForced reads.
        /// </summary>
        bool UseAarConfigFile { get; }
    }
}
