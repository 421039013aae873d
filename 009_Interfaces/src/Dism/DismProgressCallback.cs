/*
 * A progress callback with current and total steps plus a user-data pointer; for example, current
 * 25 of total 100 means 25 percent.
 */
using System;

namespace Interfaces.Dism
{
    public delegate void DismProgressCallback(uint current, uint total, IntPtr userData);
}
