/*
 * Exposes the current time through an interface so callers can swap in another clock.
 */
using System;

namespace MvaAppShared
{
    public interface ITimeService
    {
        DateTime DateTimeNow { get; }
    }
}
