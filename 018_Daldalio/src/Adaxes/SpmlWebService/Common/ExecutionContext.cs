/*
 * Holds per-request caller state, here a network credential, behind a static Current property that
 * delegates to a replaceable storage object. The default storage keeps the context in an
 * AsyncLocal, so a value set in one asynchronous flow is seen by code continuing in that flow and
 * by tasks started from it, but not by other concurrent flows.
 */
using System;
using System.Net;
using System.Threading;

namespace Daldalio.Adaxes.SpmlWebService.Common
{
	public class ExecutionContext
	{
		public static ExecutionContext Current
		{
			get
			{
				ExecutionContext executionContext = CurrentContextStorage.GetExecutionContext();
				return executionContext;
			}
			set
			{
				// Null is rejected, so the context cannot be cleared through this setter.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				CurrentContextStorage.SetExecutionContext(value);
			}
		}

		public NetworkCredential UserCredential
		{
			get
			{
				return this.userCredential;
			}
			set
			{
				this.userCredential = value;
			}
		}

		internal static IExecutionContextStorage CurrentContextStorage
		{
			get
			{
				return ExecutionContext.currentContextStorage;
			}
			set
			{
				ExecutionContext.currentContextStorage = value;
			}
		}

		private NetworkCredential userCredential;

		private static IExecutionContextStorage currentContextStorage = new ExecutionContext.HttpExecutionContextStorage();

		private class HttpExecutionContextStorage : IExecutionContextStorage
		{
			public ExecutionContext GetExecutionContext()
			{
				return this.context.Value;
			}

			public void SetExecutionContext(ExecutionContext executionContext)
			{
				this.context.Value = executionContext;
			}

			private readonly AsyncLocal<ExecutionContext> context = new AsyncLocal<ExecutionContext>();
		}
	}
}
