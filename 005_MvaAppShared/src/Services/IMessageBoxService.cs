/*
 * Shows a yes/no prompt with the given text and caption and returns the answer as a bool.
 */
namespace MvaAppShared.Services
{
    public interface IMessageBoxService
    {
        bool ShowYesNoMessageBox(string text, string caption);
    }
}
