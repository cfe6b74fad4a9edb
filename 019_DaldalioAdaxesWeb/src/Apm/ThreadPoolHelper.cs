using System.Threading;

namespace Daldalio.Adaxes.Web.Apm
{
	/// <summary>
	/// Prepares delegates for execution in the ThreadPool.
	/// </summary>
	internal class ThreadPoolHelper
	{
		#region Methods

		/// <summary>
		/// Adds the specified delegate to the queue for further
		/// execution.
		/// Previously applies <see cref="ThreadContext"/> from the current
		/// thread to the delegate.
		/// </summary>
		public static void QueueThreadPoolWorkItem(
			WaitCallback waitCallback, object state)
		{
			// The context is created on the queuing thread, before the item is queued. This
			// captures the caller's identity and cultures, not those of a pool thread.
			ThreadContext threadContext = new ThreadContext();

			ThreadPoolWorkItemExecutionContext threadPoolWorkItemExecutionContext =
				new ThreadPoolWorkItemExecutionContext(waitCallback, state, threadContext);

			// ThreadPool accepts a single state object, so the callback, its state and the context
			// travel together in one wrapper.
			ThreadPool.QueueUserWorkItem(
				ExecuteThreadPoolWorkItem,
				threadPoolWorkItemExecutionContext);
		}

		private static void ExecuteThreadPoolWorkItem(object state)
		{
			ThreadPoolWorkItemExecutionContext
				threadPoolWorkItemExecutionContext
					= (ThreadPoolWorkItemExecutionContext)state;

			// The using block reverts impersonation even if the callback throws. Without it, the
			// pool thread would keep running as the caller for later work items.
			using (threadPoolWorkItemExecutionContext.ThreadContext)
			{
				threadPoolWorkItemExecutionContext.ThreadContext.ApplyToCurrentThread();
				threadPoolWorkItemExecutionContext.WaitCallback(
					threadPoolWorkItemExecutionContext.State);
			}
		}

		#endregion Methods

		#region Inner classes

		/// <summary>
		/// Holds the invocation context of delegate executed
		/// in the ThreadPool.
		/// </summary>
		private class ThreadPoolWorkItemExecutionContext
		{
			#region Constructor

			/// <summary>
			/// Creates an instance of
			/// <see cref="ThreadPoolWorkItemExecutionContext"/>
			/// class.
			/// </summary>
			public ThreadPoolWorkItemExecutionContext(
				WaitCallback waitCallback,
				object state,
				ThreadContext threadContext)
			{
				// This holds the callback, its state and the captured context, none of which
				// change after construction.
				this.waitCallback = waitCallback;
				this.state = state;
				this.threadContext = threadContext;
			}

			#endregion Constructor

			#region Properties

			public WaitCallback WaitCallback
			{
				get { return waitCallback; }
			}

			public object State
			{
				get { return state; }
			}

			public ThreadContext ThreadContext
			{
				get { return threadContext; }
			}

			#endregion Properties

			#region Fields

			private WaitCallback waitCallback;
			private object state;
			private ThreadContext threadContext;

			#endregion Fields
		}

		#endregion Inner classes
	}
}
