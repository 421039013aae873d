/*
 * A setup procedure with a settable WillInstallHsa flag.
 */
using Interfaces.Core.Inf;
using Interfaces.Core.Driver;

namespace Interfaces.SetupProcedures
{
    public interface IBaseSetupProcedure : ISetupProcedure
    {
        bool WillInstallHsa { get; set; }
    }
}
