/*
 * Reads and writes two HKLM registry values through IRegistryService and treats each one as on
 * only when it holds the integer 1.
 */
using Microsoft.Win32;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    public class KnownRegsHandler : IKnownRegsHandler
    {
        #region Private members

        private const string EnableLuaValueName = "EnableLUA";

        private readonly IRegistryService _registryService;

        #endregion

        #region Constructors

        public KnownRegsHandler(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        #endregion

        #region IKnownRegsHandler members

        public bool EnableLUA
        {
            // A missing value or one that is not an int gives null, so the property reads false.
            get => _registryService.GetValue(RegistryHive.LocalMachine, RegistryConsts.EnableLuaKey, EnableLuaValueName) as int? == 1;
            // Written as DWORD 1 or 0, the form the getter expects.
            set => _registryService.SetValue(RegistryHive.LocalMachine, RegistryConsts.EnableLuaKey, EnableLuaValueName, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public bool UseAarConfigFile =>
            _registryService.GetValue(RegistryHive.LocalMachine, MvaConsts.ForceUseAarConfigKeyPath, MvaConsts.ForceUseAarConfigValueName) as int? == 1;

        #endregion
    }
}
