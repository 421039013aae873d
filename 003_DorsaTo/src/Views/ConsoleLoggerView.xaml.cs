/*
 * Makes the control's rich text box a log sink registered with the resolver, and binds the console
 * logger view model.
 */
using System.Windows.Controls;

using DorsaTo.DependencyInjection;
using DorsaTo.Logger;
using DorsaTo.ViewModels;

namespace DorsaTo.Views
{
    public partial class ConsoleLoggerView
    {
        public ConsoleLoggerView()
        {
            InitializeComponent();

            DependencyResolver dependencyResolver = DependencyResolver.GetInstance();
            IConsoleLoggerViewModel consoleLoggerViewModel = dependencyResolver.Get<IConsoleLoggerViewModel>();

            // Emptied before the logger is attached, so the box starts with no blocks.
            loggerRichTextBox.Document.Blocks.Clear();
            dependencyResolver.AddLogger(new RichTextBoxLogger(loggerRichTextBox, consoleLoggerViewModel));
            DataContext = consoleLoggerViewModel;
        }
    }
}
