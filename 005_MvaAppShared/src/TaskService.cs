/*
 * Implements ITaskService by passing calls straight to Task.Delay and Task.Run.
 */
using System;
using System.Threading.Tasks;

namespace MvaAppShared
{
    public class TaskService : ITaskService
    {
        public Task Delay(int miliseconds)
        {
            return Task.Delay(miliseconds);
        }

        public Task Delay(uint miliseconds)
        {
            // In the default unchecked context, uint.MaxValue becomes -1, which Task.Delay treats
            // as an endless wait.
            return Task.Delay((int)miliseconds);
        }

        public Task Run(Action action)
        {
            return Task.Run(action);
        }
    }
}
