/*
 * An IProgress<int> that also raises ProgressChanged and is disposable; Get(minVal, maxVal)
 * returns a nested sink of the same type, and Get() returns a plain IProgress<int>.
 */
using System;

namespace Interfaces.Core
{
    public interface ICumulatedProgress : IProgress<int>, IDisposable
    {
        event EventHandler<int> ProgressChanged;
        int Count { get; set; }

        ICumulatedProgress Get(int minVal, int maxVal);

        IProgress<int> Get();
    }
}
