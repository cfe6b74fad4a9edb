using System;
using System.Threading;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Runs work on a thread-pool thread; the caller does not wait for it.
	/// </summary>
	public class AsyncJobRunner : IAsyncJobRunner
	{
		public void Run(Action action)
		{
			ExceptionHelper.ThrowIfNull(action, nameof(action));
			ThreadPool.QueueUserWorkItem(_ => action());
		}

		public void Run(Action<object> action, object state)
		{
			ExceptionHelper.ThrowIfNull(action, nameof(action));
			ThreadPool.QueueUserWorkItem(s => action(s), state);
		}
	}
}
