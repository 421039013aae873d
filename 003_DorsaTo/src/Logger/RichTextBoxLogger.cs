/*
 * Writes log messages into a WPF RichTextBox as colored, single-spaced paragraphs, hiding Verbose
 * entries unless the console view model's LogDebugMessages flag is set. LogAsync filters first,
 * then hands the drawing to the box's dispatcher, and the view scrolls to the newest line after
 * each write.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MvaAppShared.Logging;
using DorsaTo.ViewModels;

namespace DorsaTo.Logger
{
    public class RichTextBoxLogger : ILogger
    {
        private readonly RichTextBox _richTextBox;
        private readonly IConsoleLoggerViewModel _consoleLoggerViewModel;

        public RichTextBoxLogger(RichTextBox richTextBox, IConsoleLoggerViewModel consoleLoggerViewModel)
        {
            _richTextBox = richTextBox;
            _consoleLoggerViewModel = consoleLoggerViewModel;
        }

        public async Task LogAsync(LogMessage message)
        {
            if (shouldSkipLogging(message))
            {
                return;
            }

            // WPF document elements may only be changed on their owning thread, so building and
            // adding the paragraph goes through the document's dispatcher and is awaited there.
            await _richTextBox.Document.Dispatcher.InvokeAsync(() => logMessage(message));
        }

        private bool shouldSkipLogging(LogMessage message)
        {
            // Only Verbose is filtered here; Debug messages pass regardless of the flag.
            return message.Severity == MessageSeverity.Verbose && !_consoleLoggerViewModel.LogDebugMessages;
        }

        private void logMessage(LogMessage message)
        {
            Paragraph paragraph = new Paragraph
            {
                Margin = new Thickness
                {
                    Bottom = 0,
                    Top = 0
                }
            };

            Run run = new Run
            {
                Foreground = new SolidColorBrush(getColorForMessage(message.Severity)),
                Text = message.ToString()
            };

            paragraph.Inlines.Add(run);
            _richTextBox.Document.Blocks.Add(paragraph);

            // Layout is refreshed first so ScrollToEnd sees an extent that includes the new
            // paragraph.
            _richTextBox.UpdateLayout();
            _richTextBox.ScrollToEnd();
        }

        private Color getColorForMessage(MessageSeverity severity)
        {
            switch (severity)
            {
                case MessageSeverity.Debug:
                    return Colors.Black;
                case MessageSeverity.Raw:
                    return Colors.MediumSlateBlue;
                case MessageSeverity.Verbose:
                    return Colors.Silver;
                case MessageSeverity.Error:
                    return Colors.Red;
                case MessageSeverity.Info:
                    return Colors.DarkGreen;
                case MessageSeverity.Warning:
                    return Colors.Orange;
            }

            // Any severity not listed above falls back to black.
            return Colors.Black;
        }
    }
}
