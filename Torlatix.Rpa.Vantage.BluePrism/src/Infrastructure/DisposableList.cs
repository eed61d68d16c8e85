/*
 * Lets a set of disposable items be held and released as one list; the builder disposes items it
 * already took in if reading the source sequence throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torlatix.Rpa.Vantage.BluePrism.Infrastructure
{
	public sealed class DisposableList<TElement> : List<TElement>, IDisposable
		where TElement : IDisposable
	{
		/// <summary>
		/// Disposes every element even when some throw, and skips null elements; a single failure
		/// is rethrown as is, while several are wrapped together in an AggregateException.
		/// </summary>
		public void Dispose()
		{
			var exceptions = new List<Exception>();
			foreach(var disposable in this)
			{
				try
				{
					disposable?.Dispose();
				} catch(Exception ex)
				{
					exceptions.Add(ex);
				}
			}
			if(exceptions.Any())
			{
				if(exceptions.Count == 1)
				{
					throw exceptions.First();
				}
				throw new AggregateException(exceptions);
			}
		}
	}

	public static class DisposableListHelper
	{
		public static DisposableList<TElement> ToDisposableList<TElement>(this IEnumerable<TElement> disposables)
			where TElement : IDisposable
		{
			if(disposables == null)
			{
				return null;
			}
			var result = new DisposableList<TElement>();
			try
			{
				result.AddRange(disposables);
			} catch
			{
				// Elements made before a failing one are disposed, not abandoned.
				result.Dispose();
				throw;
			}
			return result;
		}
	}
}
