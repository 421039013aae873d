/*
 * An open DISM session that is disposable, can be closed explicitly and can return its native
 * handle.
 */
using System;

namespace Interfaces.Dism
{
    public interface IDismSession : IDisposable
    {
        IDismSessionNative GetNative();
        void Close();
    }
}
