/*
 * Checks how ErrorCodesHandler splits internal error codes into fatal errors and user-facing
 * warnings, and which message text each code gets. Both splits keep input order, and the warning
 * data templates follow the user warnings. Message coverage is checked by reflection over the
 * attributes on InternalErrorCode fields.
 */
using System;
using System.Linq;
using System.Reflection;
using Interfaces;
using Interfaces.Core;
using SetupRST.Tools;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class ErrorCodesHandlerTests
    {
        private readonly ErrorCodesHandler _handler = new ErrorCodesHandler();

        [Fact]
        public void SplitsFatalCodesFromUserWarningsAndTheTemplatesFollowTheWarnings()
        {
            var codes = new[]
            {
                InternalErrorCode.Setup_InstallationFailed,
                InternalErrorCode.SetupProcedure_DriverInjectionFailed,
                InternalErrorCode.SetupProcedure_SystemBatteryRegistrySettingFailed,
                InternalErrorCode.Setup_PlatformNotSupported,
                InternalErrorCode.SetupProcedure_HsaInstallationFailed
            };

            // Of the five codes, the two Setup_ codes are fatal; the battery-registry code is in
            // neither list.
            Assert.Equal(new[] { InternalErrorCode.Setup_InstallationFailed, InternalErrorCode.Setup_PlatformNotSupported },
                _handler.GetFatalErrors(codes).ToArray());
            Assert.Equal(new[] { InternalErrorCode.SetupProcedure_DriverInjectionFailed, InternalErrorCode.SetupProcedure_HsaInstallationFailed },
                _handler.GetWarningCodesForUser(codes).ToArray());
            Assert.Equal(new[] { "DriverInjectionFailedDataTemplate", "HsaInstallationFailedDataTemplate" },
                _handler.GetFilteredWarningsDataTemplates(codes));
            // A pinning failure on its own yields no template, so the result is empty.
            Assert.Empty(_handler.GetFilteredWarningsDataTemplates(new[] { InternalErrorCode.SetupProcedure_PinningInstallationFailed }));
        }

        [Fact]
        public void EveryKeyedCodeHasItsOwnTextAndTheRestGetTheGenericOne()
        {
            // The text for an arbitrary exception serves as the generic message that unkeyed codes
            // must match.
            var generic = _handler.GetUserFriendlyMessage(new InvalidOperationException("boom"));
            Assert.False(string.IsNullOrEmpty(generic));
            Assert.Equal(generic, _handler.GetUserFriendlyMessage(InternalErrorCode.Setup_InstallationFailed));
            Assert.Equal(generic, _handler.GetUserFriendlyMessage(InternalErrorCode.SetupProcedure_SystemBatteryRegistrySettingFailed));
            Assert.Contains("not supported", _handler.GetUserFriendlyMessage(InternalErrorCode.Setup_PlatformNotSupported));

            // A code counts as keyed when its field has a ResourceKeyAttribute or a
            // WarningAttribute with HasUserMessage set; the count is pinned at eight, so adding
            // such a field means updating it.
            var keyed = typeof(InternalErrorCode).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.GetCustomAttribute<ResourceKeyAttribute>() != null
                                || field.GetCustomAttribute<WarningAttribute>()?.HasUserMessage == true)
                .Select(field => (InternalErrorCode)field.GetValue(null)).ToList();
            Assert.Equal(8, keyed.Count);
            Assert.All(keyed, code => Assert.NotEqual(generic, _handler.GetUserFriendlyMessage(code)));
        }
    }
}
