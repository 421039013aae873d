/*
 * Checks that a DorsaToCommand built without a predicate reports it cannot execute while its
 * action is still running.
 */
using System.Threading;
using DorsaTo.ViewModels;
using Xunit;

namespace Pelravel.Tests.DorsaTo
{
    public class DorsaToCommandTests
    {
        [Fact]
        public void CommandWithoutPredicateCannotRunAgainWhileItsActionRuns()
        {
            // Gives the thread a current synchronization context for the command to use.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            using (var release = new ManualResetEventSlim())
            {
                var command = new DorsaToCommand(() => release.Wait());
                Assert.True(command.CanExecute(null));

                // Execute returns while the action is still blocked on release, so the action runs
                // off this thread.
                command.Execute(null);
                Assert.False(command.CanExecute(null));
                // Unblocks the action before the event is disposed at the end of the using block.
                release.Set();
            }
        }
    }
}
