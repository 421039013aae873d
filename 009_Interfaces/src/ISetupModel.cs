/*
 * Runs setup from an ISetupConfig, checks a minimum-version condition against it, and raises
 * ProgressChanged with integer progress.
 */
using System;
using System.Threading.Tasks;

namespace Interfaces
{
    public interface ISetupModel
    {
        Task<bool> IsMinimalVersionConditionMet(ISetupConfig config);
        Task<SetupProcedures.ISetupResult> RunSetup(ISetupConfig config);

        event EventHandler<int> ProgressChanged;
    }
}
