/*
 * Win32 error codes as an enum, with their standard numeric values in hex with underscores between
 * digit groups; for example, 0x0000_0643 is 1603 and 0x0000_0BC2 is 3010. CloseReason uses
 * INSTALL_USEREXIT as its default return code.
 */
namespace Interfaces.Core.SystemApi
{
    public enum WindowsError
    {
        SUCCESS = 0x0000_0000,
        INVALID_FUNCTION = 0x0000_0001,
        FILE_NOT_FOUND = 0x0000_0002,
        PATH_NOT_FOUND = 0x0000_0003,
        MORE_DATA = 0x0000_00EA,
        NO_MORE_ITEMS = 0x0000_0103,

        INSTALL_SERVICE_FAILURE = 0x0000_0641,
        INSTALL_USEREXIT = 0x0000_0642,
        INSTALL_FAILURE = 0x0000_0643,
        INSTALL_ALREADY_RUNNING = 0x0000_0652,
        INSTALL_PLATFORM_UNSUPPORTED = 0x0000_0661,
        INVALID_COMMAND_LINE = 0x0000_0667,
        SUCCESS_REBOOT_INITIATED = 0x0000_0669,
        SUCCESS_REBOOT_REQUIRED = 0x0000_0BC2,
        SUCCESS_RESTART_REQUIRED = 0x0000_0BC3,
    }
}
