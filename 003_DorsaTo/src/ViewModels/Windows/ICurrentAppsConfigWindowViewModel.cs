/*
 * Window view model that is set up with Initialize and gives confirm and cancel commands.
 */
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using System;
using System.Windows.Input;

namespace DorsaTo.ViewModels.Windows
{
    public interface ICurrentAppsConfigWindowViewModel : IViewModelBase
    {
        ICommand ConfirmConfig { get; }
        ICommand Cancel { get; }

        /// <summary>
        /// Takes the ProblemDetectionContext that the window works on.
        /// </summary>
        void Initialize(ProblemDetectionContext context);

        /// <summary>
        /// A settable delegate property rather than an event, so assigning it replaces any handler
        /// set before.
        /// </summary>
        EventHandler CloseWindowButtonPressed { get; set; }
    }
}
