/*
 * Implements ITimeService by reading the machine's local clock on every access.
 */
using System;

namespace MvaAppShared
{
    public class TimeService : ITimeService
    {
        public DateTime DateTimeNow => DateTime.Now;
    }
}
