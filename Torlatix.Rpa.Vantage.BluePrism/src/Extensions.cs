/*
 * Blocks until the task finishes and returns its result, rethrowing the task's own exception
 * rather than an AggregateException.
 */
using System.Threading.Tasks;

namespace Torlatix.Rpa.Vantage.BluePrism
{
	internal static class Extensions
	{
		public static T AsSync<T>(this Task<T> task)
		{
			return task.ConfigureAwait(false).GetAwaiter().GetResult();
		}
		public static void AsSync(this Task task)
		{
			task.ConfigureAwait(false).GetAwaiter().GetResult();
		}
	}
}
