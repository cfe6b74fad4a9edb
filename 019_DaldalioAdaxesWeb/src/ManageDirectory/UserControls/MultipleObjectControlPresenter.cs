namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Threading;

	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Interop;

	/// <summary>
	/// Represents a base class for the presenter of the user control
	/// used to manage multiple directory objects.
	/// </summary>
	public abstract class MultipleObjectControlPresenter : AuthenticatedUserPresenter<IMultipleDirectoryObjectControl>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MultipleObjectControlPresenter"/> type.
		/// </summary>
		/// <param name="view">
		/// The view for the presenter.
		/// </param>
		protected MultipleObjectControlPresenter(IMultipleDirectoryObjectControl view)
			: base(view)
		{
			View.Init += new EventHandler(View_Init);
			View.Load += new EventHandler(View_Load);
		}


		/// <summary>
		///		Cancels the pending operation.
		/// </summary>
		public void CancelOperation()
		{
			// Both CancelOperation and ShowOperationResults remove the operation from the cache
			// before using it, so only one request handles the results.
			MultipleObjectsPendingOperation pendingOperation;

			try
			{
				pendingOperation = (MultipleObjectsPendingOperation)
					PendingOperationManager.Instance.GetOperation(View.PendingOperationId);
			}
			catch (CacheItemNotFoundException ex)
			{
				// The operation has already complited or removed from cache by another request or
				// there is something really wrong.
				OperationResult operationResult =
					OperationResult.CreateErrorOperationResult(ex, null);
				View.Page.DisplayResult(operationResult);
				return;
			}

			// Remove pending operation from cache.
			PendingOperationManager.Instance.RemoveOperation(View.PendingOperationId);

			// Cancel pending operation.
			pendingOperation.Cancel();

			// Show results.
			ShowOperationResults(pendingOperation);
		}

		/// <summary>
		///		Shows the pending operation results.
		/// </summary>
		public void ShowOperationResults()
		{
			MultipleObjectsPendingOperation pendingOperation;
			
			try
			{
				pendingOperation = (MultipleObjectsPendingOperation)
					PendingOperationManager.Instance.GetOperation(View.PendingOperationId);
			}
			catch (CacheItemNotFoundException ex)
			{
				// The operation has already complited or removed from cache by another request or
				// there is something really wrong.
				OperationResult operationResult =
					OperationResult.CreateErrorOperationResult(ex, null);
				View.Page.DisplayResult(operationResult);
				return;
			}
			
			// Remove pending operation from cache.
			PendingOperationManager.Instance.RemoveOperation(View.PendingOperationId);

			ShowOperationResults(pendingOperation);
		}

		/// <summary>
		///		Redirects to the pages specified in the URL.
		/// </summary>
		public void CloseOperationResults()
		{
			RedirectToOriginalPage();
		}

		/// <summary>
		/// Creates the operation.
		/// </summary>
		protected abstract MultipleObjectsPendingOperation CreateOperation();

		/// <summary>
		/// Gets the paths of the directory objects managed by the GUI.
		/// </summary>
		protected string[] GetTargetObjectPaths()
		{
			string[] paths = new string[View.TargetObjects.Count];

			for (int i = 0; i < View.TargetObjects.Count; i++)
			{
				paths[i] = View.TargetObjects[i].Path.ToString();
			}

			return paths;
		}

		/// <summary>
		///		Shows pending operation resutls.
		/// </summary>
		/// <param name="pendingOperation">
		///		Pending operation.
		/// </param>
		protected virtual void ShowOperationResults(MultipleObjectsPendingOperation pendingOperation)
		{
			if (pendingOperation == null)
				throw new ArgumentNullException("pendingOperation");

			// Wait for operation finished.
			try
			{
				// Blocks until the background work finishes. If it threw, the error is shown and
				// the user is sent back to the original page.
				pendingOperation.EndExecute(null);
			}
			catch (Exception ex)
			{
				OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
				View.Page.DisplayResult(result);
				RedirectToOriginalPage();
				return;
			}

			// Execute visitors.
			pendingOperation.PassChanged(View.Context);

			IList<OperationInfo> results = pendingOperation.GetResults();

			// Redirect if now results here (sometime not deleted objects has non-success
			// result).
			if ((results == null) || (results.Count == 0))
			{
				RedirectToOriginalPage();
				return;
			}

			// Store results in cache.
			Guid resultDataId = CrossPageDataManager.Instance.SetData(results);

			// Construct ResultView redirection string.
			NameValueCollection parameters = new NameValueCollection();

			// Skip resultDataId if any.
			foreach (string parameter in View.Context.Request.QueryString.AllKeys)
			{
				if (!StringComparer.Ordinal.Equals("resultDataId", parameter))
				{
					parameters.Add(parameter, View.Context.Request.QueryString[parameter]);
				}
			}

			parameters.Add("resultDataId", resultDataId.ToString(String.Empty, CultureInfo.InvariantCulture));
			string url = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath, parameters);
			View.Context.Response.Redirect(url);
		}

		/// <summary>
		/// Initializes the view.
		/// </summary>
		protected virtual void InitView()
		{
		}

		/// <summary>
		/// Loads the view.
		/// </summary>
		protected virtual void LoadView()
		{
		}

		/// <summary>
		/// The method that performs the operation with the all the 
		/// target objects
		/// </summary>
		protected void PerformOperation()
		{
			// Prepare MultipleObjectsPendingOperation.
			MultipleObjectsPendingOperation pendingOperation = CreateOperation();
			PerformOperation(pendingOperation);
		}

		/// <summary>
		///		The method that performs the operation for all target objects.
		/// </summary>
		/// <param name="pendingOperation">
		///		Pending operation.
		/// </param>
		private void PerformOperation(MultipleObjectsPendingOperation pendingOperation)
		{
			// This lock prevents callback from be execute before 
			// wait on this thread has started.
			lock (operationSyncRoot)
			{
				PendingOperationCompleteListener operationComleteListener = new PendingOperationCompleteListener(operationSyncRoot);

				// Start asynchronous update.
				pendingOperation.BeginExecute(operationComleteListener.OperationComleted, null);

				// Wait for operation finished.
				Monitor.Wait(operationSyncRoot, SyncProcessOperationTime);
			}

			// Work that finishes within SyncProcessOperationTime is shown on this request.
			// Otherwise it is cached and the page shows a wait panel holding its id.
			if (pendingOperation.Status.Completed)
			{
				// The operation has been completed, so show results right away.
				ShowOperationResults(pendingOperation);
			}
			else
			{
				// The operation has not been completed, so set the wait message.
				View.PendingOperationId = PendingOperationManager.Instance.AddOperation(pendingOperation);
				View.DisplayPendingOperationPanel(pendingOperation.Status.Message);
			}
		}

		/// <summary>
		/// Handles the <see cref="Control.Init"/>
		/// event for the view.
		/// </summary>
		/// <param name="sender">
		/// Sender of the event.
		/// </param>
		/// <param name="eventArgs">
		/// A <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void View_Init(object sender, EventArgs eventArgs)
		{
			InitView();
		}

		/// <summary>
		/// Handles the <see cref="Control.Load"/>
		/// event for the view.
		/// </summary>
		/// <param name="sender">
		/// Sender of the event.
		/// </param>
		/// <param name="eventArgs">
		/// A <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void View_Load(object sender, EventArgs eventArgs)
		{
			LoadView();
		}

		private class PendingOperationCompleteListener
		{
			public PendingOperationCompleteListener(object syncRoot)
			{
				this.syncRoot = syncRoot;
			}

			/// <summary>
			/// The syncRoot lock is needed because Monitor.Pulse may only be called by the thread
			/// that owns the monitor.
			/// </summary>
			public void OperationComleted(IAsyncResult asyncResult)
			{
				lock (syncRoot)
				{
					Monitor.Pulse(syncRoot);
				}
			}

			private readonly object syncRoot;
		}

		/// <summary>
		/// Waits 1000 ms.
		/// </summary>
		internal const int SyncProcessOperationTime = 1/*sec*/ * 1000 /*msec*/;
		private readonly object operationSyncRoot = new object();
	}
}
