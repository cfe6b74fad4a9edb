using System;

namespace Daldalio.Adaxes.Web.Apm
{
	/// <summary>
	/// Represents a callback for completing asynchronous operation. 
	/// Wrapped callback executes with the <see cref="ThreadContext"/>
	/// of initialization thread.
	/// </summary>
	internal class AsyncOperationCallbackWrapper
	{
		#region Fields

		private ThreadContext threadContext;
		private AsyncCallback asyncCallback;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Creates an instance of
		/// <see cref="AsyncOperationCallbackWrapper"/>
		/// class for the specified <see cref="AsyncCallback"/>.
		/// </summary>
		public AsyncOperationCallbackWrapper(AsyncCallback asyncCallback)
		{
			if (asyncCallback == null)
			{
				throw new ArgumentNullException("asyncCallback");
			}
			this.asyncCallback = asyncCallback;
			// The context is captured here, on the thread that creates the wrapper. The callback
			// then runs with the initiating request's identity and cultures rather than those of
			// whichever thread completes the operation.
			this.threadContext = new ThreadContext();
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// Completes an asynchronous operation. 
		/// Executes underlying callback with the wrapped
		/// <see cref="ThreadContext"/>.
		/// </summary>
		public void CompleteAsyncOperation(IAsyncResult asyncResult)
		{
			// Disposing after the callback undoes any impersonation that ApplyToCurrentThread
			// started. The using block makes this happen even when the callback throws.
			using (threadContext)
			{
				threadContext.ApplyToCurrentThread();
				asyncCallback(asyncResult);
			}
		}

		#endregion Methods
	}
}
