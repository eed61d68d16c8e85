/*
 * Provides helpers that await tasks without resuming on the captured synchronization context (Caf)
 * and that block until a task finishes (AsSync); each rejects a null task with
 * ArgumentNullException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public static class TaskExtensions
    {
        /// <summary>
        /// GetAwaiter().GetResult() rethrows the task's own exception rather than wrapping it in an
        /// AggregateException.
        /// </summary>
        public static TResult AsSync<TResult>(this Task<TResult> task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            return task.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public static void AsSync(this Task task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            task.ConfigureAwait(false).GetAwaiter().GetResult();
        }
        
        public static ConfiguredTaskAwaitable Caf(this Task task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            return task.ConfigureAwait(false);
        }

        public static ConfiguredTaskAwaitable<TResult> Caf<TResult>(this Task<TResult> task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            return task.ConfigureAwait(false);
        }
    }
}
