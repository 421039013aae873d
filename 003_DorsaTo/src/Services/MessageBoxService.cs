/*
 * Shows a blocking Yes/No message box and returns true only when the user picks Yes.
 */
using System.Windows;
using MvaAppShared.Services;

namespace DorsaTo.Services
{
    public class MessageBoxService : IMessageBoxService
    {
        public bool ShowYesNoMessageBox(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButton.YesNo).Equals(MessageBoxResult.Yes);
        }
    }
}
