/*
 * One setup run that reports integer progress and returns its result.
 */
using System;
using System.Threading.Tasks;

namespace Interfaces.SetupProcedures
{
    public interface ISetupProcedure
    {
        Task<ISetupResult> RunSetup(IProgress<int> progress);
    }
}
