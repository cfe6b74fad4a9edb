/*
 * Runs an action, or an action with a state object, as a job.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IAsyncJobRunner
	{
		void Run(Action action);
		void Run(Action<object> action, object state);
	}
}
