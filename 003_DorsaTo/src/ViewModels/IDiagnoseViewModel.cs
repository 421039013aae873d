/*
 * Exposes two commands for resolving problems and collecting dumps, and two string sequences the
 * view lists.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public interface IDiagnoseViewModel : IViewModelBase
    {
        ICommand RunProblemsResolving { get; }
        ICommand CollectDumps { get; }

        IEnumerable<string> ListOfProblemsToResolveSource { get; }
        IEnumerable<string> ListOfDumpsSource { get; }
    }
}
