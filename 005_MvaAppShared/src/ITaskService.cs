/*
 * Lets callers delay or queue work through an injectable interface instead of calling Task methods
 * directly.
 */
using System;
using System.Threading.Tasks;

namespace MvaAppShared
{
    public interface ITaskService
    {
        Task Delay(int miliseconds);
        Task Delay(uint miliseconds);
        Task Run(Action action);
    }
}
