/*
 * Close settings for a step, with defaults for each: the CLOSE_APP_PROMPT key, INSTALL_USEREXIT as
 * the return code, and showing the prompt.
 */
using Interfaces.Core.SystemApi;

namespace Interfaces.ViewModels
{
    public class CloseReason
    {
        public string CloseInformationKey { get; set; } = "CLOSE_APP_PROMPT";
        public WindowsError CloseRetCode { get; set; } = WindowsError.INSTALL_USEREXIT;
        public bool ShouldPromptOpened{ get; set; }= true;
    }
}
