/*
 * Adds the driver from an INF document to the recovery partitions, reporting integer progress as
 * it goes.
 */
using Interfaces.Core.Inf;
using System;
using System.Threading.Tasks;

namespace Interfaces.Core.DriverInjection
{
    public interface IDriverInjector
    {
        Task InjectDriverToRecoveryPartitionsAsync(IInfDocument infDocument, IProgress<int> progress);
    }
}
