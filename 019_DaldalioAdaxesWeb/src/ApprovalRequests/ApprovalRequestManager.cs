using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web.Caching;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
	/// <summary>
	/// This class encapsulates operations with approval requests: getting list, processing, etc.
	/// </summary>
	internal class ApprovalRequestManager
	{
		/// <summary>
		/// Age after which a cached count is stale. The cache entry itself is kept for twice this
		/// (20 minutes), so a stale item is still found and refreshed in place.
		/// </summary>
		private static readonly TimeSpan ItemLifeTime = TimeSpan.FromMinutes(10);

		private IHttpContext context;

		public ApprovalRequestManager(IHttpContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// Completion callback for a background approvals query. When pending approvals were
		/// queried, it also stores their count in the per-user cache.
		/// </summary>
		private void GetApprovalsComplete(IAsyncResult asyncResult)
		{
			AsyncCallState state = (AsyncCallState)asyncResult.AsyncState;
			try
			{
				object[] result = null;
				try
				{
					result = (object[])state.Caller.EndInvoke(asyncResult);
				}
				finally
				{
					// This runs in finally so the count is stored even if EndInvoke throws. In
					// that case result is still null and 0 is stored.
					if (state.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
					{
						UpdatePendingApprovalsCountCache(result == null ? 0 : result.Length);
					}
				}

				// Any exception, including one from EndInvoke, goes to the client result instead
				// of escaping on the callback thread.
				state.ClientAsyncResult.SetAsCompleted(result, false);
			}
			catch (Exception exc)
			{
				state.ClientAsyncResult.SetAsCompleted(exc, false);
			}
		}

		/// <summary>
		/// Carries the client result, the delegate needed for EndInvoke, and the queried state
		/// across the asynchronous call.
		/// </summary>
		private class AsyncCallState
		{
			private readonly AsyncResult<object[]> clientAsyncResult;
			private readonly GetApprovals caller;
			private readonly ADM_APPROVALSTATE_ENUM approvalState;

			public AsyncCallState(AsyncResult<object[]> clientAsyncResult, GetApprovals caller, ADM_APPROVALSTATE_ENUM approvalState)
			{
				this.clientAsyncResult = clientAsyncResult;
				this.caller = caller;
				this.approvalState = approvalState;
			}

			public AsyncResult<object[]> ClientAsyncResult
			{
				get { return this.clientAsyncResult; }
			}

			public GetApprovals Caller
			{
				get { return this.caller; }
			}

			public ADM_APPROVALSTATE_ENUM ApprovalState
			{
				get { return this.approvalState; }
			}
		}

		/// <summary>
		/// Works like GetApprovalsComplete but leaves the pending count cache untouched.
		/// </summary>
		private void GetRequestsComplete(IAsyncResult asyncResult)
		{
			AsyncCallState state = (AsyncCallState)asyncResult.AsyncState;
			try
			{
				object[] result = (object[])state.Caller.EndInvoke(asyncResult);
				state.ClientAsyncResult.SetAsCompleted(result, false);
			}
			catch (Exception exc)
			{
				state.ClientAsyncResult.SetAsCompleted(exc, false);
			}
		}

		/// <summary>
		/// Starts retrieving the approvals of the current user in the given state; finish with
		/// <see cref="EndGetRequestsOrApprovals"/>.
		/// </summary>
		public IAsyncResult BeginGetApprovals(ADM_APPROVALSTATE_ENUM approvalState, AsyncCallback callback, object asyncState)
		{
			IAdmUser user = GetCurrentUserObject();
			AsyncResult<object[]> clientAsyncResult = new AsyncResult<object[]>(callback, asyncState);
			GetApprovals caller = new GetApprovals(user.GetApprovals);
			caller.BeginInvoke(approvalState, new AsyncCallback(GetApprovalsComplete),
				new AsyncCallState(clientAsyncResult, caller, approvalState));
			return clientAsyncResult;
		}

		/// <summary>
		/// Starts retrieving the requests for approval of the current user in the given state;
		/// finish with <see cref="EndGetRequestsOrApprovals"/>.
		/// </summary>
		public IAsyncResult BeginGetRequests(ADM_APPROVALSTATE_ENUM approvalState, AsyncCallback callback, object asyncState)
		{
			IAdmUser user = GetCurrentUserObject();
			AsyncResult<object[]> clientAsyncResult = new AsyncResult<object[]>(callback, asyncState);
			GetApprovals caller = new GetApprovals(user.GetRequestsForApproval);
			caller.BeginInvoke(approvalState, new AsyncCallback(GetRequestsComplete),
				new AsyncCallState(clientAsyncResult, caller, approvalState));
			return clientAsyncResult;
		}

		private IAdmUser GetCurrentUserObject()
		{
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(this.context);
			return AdmObjectFactory.GetObject<IAdmUser>(userInfo.DirectoryObjectInfo.Path, this.context);
		}

		/// <summary> Suspends the current thread until list of requests or approvals is retreived from the server. </summary>
		/// <param name="asyncResult"> The asynchronous result. </param>
		/// <returns> list of approval requests. </returns>
		public object[] EndGetRequestsOrApprovals(IAsyncResult asyncResult)
		{
			if (asyncResult == null)
			{
				throw new ArgumentNullException("asyncResult");
			}

			// The cast fails for an IAsyncResult that did not come from an AsyncResult<object[]>.
			return ((AsyncResult<object[]>)asyncResult).EndInvoke();
		}

		/// <summary>
		/// Approves the request.
		/// </summary>
		/// <param name="approvalRequest">The approval request.</param>
		/// <returns></returns>
		public OperationResult ApproveRequest(IAdmApprovalRequest approvalRequest)
		{
			if (approvalRequest == null)
			{
				throw new ArgumentNullException("approvalRequest");
			}

			// A COMException from the server becomes an error result, so callers get a result
			// instead of an exception.
			try
			{
				approvalRequest.Approve();
				OperationResult result = OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(approvalRequest));
				if (result.ResultType != OperationResultType.Error || result.ResultType != OperationResultType.Pending)
				{
					// Removing the entry makes the next GetPendingApprovalsCount call start a
					// fresh query.
					ResetPendingApprovalsCountCache();
				}
				return result;
			}
			catch (COMException comex)
			{
				return OperationResult.CreateErrorOperationResult(comex, null);
			}
		}

		public OperationResult DenyRequest(IAdmApprovalRequest approvalRequest, string reason)
		{
			if (approvalRequest == null)
			{
				throw new ArgumentNullException("approvalRequest");
			}

			try
			{
				approvalRequest.Deny(reason);
				OperationResult result = OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(approvalRequest));
				if (result.ResultType != OperationResultType.Error || result.ResultType != OperationResultType.Pending)
				{
					ResetPendingApprovalsCountCache();
				}
				return result;
			}
			catch (COMException comex)
			{
				return OperationResult.CreateErrorOperationResult(comex, null);
			}
		}

		public OperationResult CancelRequest(IAdmApprovalRequest approvalRequest, string reason)
		{
			if (approvalRequest == null)
			{
				throw new ArgumentNullException("approvalRequest");
			}

			// Cancelling leaves the pending count cache as it is.
			try
			{
				approvalRequest.Cancel(reason);
				OperationResult result = OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(approvalRequest));
				return result;
			}
			catch (COMException comex)
			{
				OperationResult result = OperationResult.CreateErrorOperationResult(comex, null);
				return result;
			}
		}

		/// <summary>
		/// Gets the number of pending approvals of the current user. Determines when to execute query and when to return value from cache.
		/// </summary>
		/// <param name="timeout">The timeout to wait if pending approvals count retreving is in process.</param>
		/// <returns>Number of pending approvals</returns>
		public int GetPendingApprovalsCount(TimeSpan timeout)
		{
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(this.context);
			// A user without directory object info has no approvals to count, so 0 is returned and
			// nothing is cached.
			if (userInfo.DirectoryObjectInfo == null)
			{
				return 0;
			}

			string key = CreateKey(userInfo.DirectoryObjectInfo);

			CacheItem cached = this.context.Cache.Get(key) as CacheItem;
			if (cached == null || cached.IsExpired)
			{
				// If item doesn't exist or expired insert new sign into cache and start retreival of pending approvals number
				if (cached == null)
				{
					cached = new CacheItem();
				}
				// Reinserting keeps the entry for twice the item lifetime. An expired item is
				// reused, so a value it already holds is returned at once while the new query
				// runs.
				this.context.Cache.Insert(key, cached, ItemLifeTime.Add(ItemLifeTime), CacheItemPriority.Normal);

				IAdmUser user = AdmObjectFactory.GetObject<IAdmUser>(userInfo.DirectoryObjectInfo.Path, this.context);
				GetApprovals begin = new GetApprovals(user.GetApprovals);
				// The state carries the delegate for EndInvoke and the item to fill. The callback
				// touches only these, not the request context.
				begin.BeginInvoke(
					ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING,
					new AsyncCallback(GetApprovalsCompleteCallback),
					new object[] { begin, cached }
				);
			}

			// A new item has no value yet. The caller then waits up to timeout for the query and
			// gets 0 if it has not finished.
			return cached.GetValue(timeout);
		}

		/// <summary>
		/// Static because it runs on a pool thread without the request. Every path sets a value, so
		/// waiting readers are always woken.
		/// </summary>
		private static void GetApprovalsCompleteCallback(IAsyncResult asyncResult)
		{
			try
			{
				object[] state = (object[])asyncResult.AsyncState;
				GetApprovals caller = (GetApprovals)state[0];
				CacheItem cached = (CacheItem)state[1];
				try
				{
					object[] result = (object[])caller.EndInvoke(asyncResult);
					if (result == null)
					{
						cached.SetValue(0);
					}
					else
					{
						cached.SetValue(result.Length);
					}
				}
				catch (Exception)
				{
					// A failed query stores 0 and marks the item fresh, so no new query starts for
					// another lifetime.
					cached.SetValue(0);
				}
			}
			catch (Exception)
			{
				// Silent about any other errors in asynchronous operations.
			}
		}

		/// <summary>
		/// Builds the per-user cache key from objectGuid, so the key does not depend on the DN.
		/// Falls back to the DN when no GUID is available.
		/// </summary>
		private static string CreateKey(BoundDirectoryObjectInfo currentUser)
		{
			if (!currentUser.Contains("objectGuid"))
			{
				// Fetches the GUID only when it is not already loaded, saving a directory round
				// trip.
				currentUser.FetchProperties(new string[] { "objectGuid" });
			}

			byte[] guid = currentUser.GetPropertyValue<byte[]>("objectGuid");
			if (guid == null)
			{
				return "ApprovalRequests_" + currentUser.Path.DN;
			}
			// An empty format string gives the default "D" form: 32 hex digits in hyphenated
			// groups.
			return "ApprovalRequests_" + new Guid(guid).ToString("", CultureInfo.InvariantCulture);
		}

		private void UpdatePendingApprovalsCountCache(int newValue)
		{
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(this.context);
			if (userInfo.DirectoryObjectInfo == null)
			{
				return;
			}

			string key = CreateKey(userInfo.DirectoryObjectInfo);

			CacheItem cached = this.context.Cache.Get(key) as CacheItem;
			if (cached == null)
			{
				cached = new CacheItem();
			}
			cached.SetValue(newValue);
			// Reinserting restores the entry if it had been evicted and renews how long it is
			// kept.
			this.context.Cache.Insert(key, cached, ItemLifeTime.Add(ItemLifeTime), CacheItemPriority.Normal);
		}

		private void ResetPendingApprovalsCountCache()
		{
			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(this.context);
			if (userInfo.DirectoryObjectInfo == null)
			{
				return;
			}

			string key = CreateKey(userInfo.DirectoryObjectInfo);
			this.context.Cache.Remove(key);
		}

		private delegate object GetApprovals(ADM_APPROVALSTATE_ENUM state);

		/// <summary>
		/// Represents item for caching.
		/// </summary>
		private class CacheItem
		{
			private DateTime lastUpdateTime;
			private int? value;

			/// <summary>
			/// CacheItem Constructor
			/// </summary>
			public CacheItem()
			{
				this.lastUpdateTime = DateTime.Now;
			}

			/// <summary>
			/// Gets a value indicating whether this CacheItem instance is expired.
			/// </summary>
			/// <value><c>true</c> if the item was last updated longer than the item lifetime ago; otherwise, <c>false</c>.</value>
			public bool IsExpired
			{
				get
				{
					Monitor.Enter(this);
					bool result;
					try
					{
						// The age counts from creation until the first SetValue, then from the
						// last SetValue.
						result = this.lastUpdateTime.Add(ItemLifeTime) < DateTime.Now;
					}
					finally
					{
						Monitor.Exit(this);
					}
					return result;
				}
			}

			/// <summary>
			/// Gets the value from cached item.
			/// </summary>
			/// <param name="timeout">Time to wait if value was reset.</param>
			/// <returns>Value stored in the cached item.</returns>
			public int GetValue(TimeSpan timeout)
			{
				Monitor.Enter(this);
				try
				{
					if (this.value != null)
					{
						return this.value.Value;
					}

					// Wait releases the lock until SetValue pulses or the timeout passes. There is
					// a single wait with no retry loop, so a still-null value yields 0.
					Monitor.Wait(this, timeout);
					if (this.value != null)
					{
						return this.value.Value;
					}
				}
				finally
				{
					Monitor.Exit(this);
				}
				return 0;
			}

			/// <summary>
			/// Sets the specified value to cached item.
			/// </summary>
			/// <param name="valueArg">The value to store in the cached item.</param>
			public void SetValue(int valueArg)
			{
				Monitor.Enter(this);
				try
				{
					this.value = valueArg;
					this.lastUpdateTime = DateTime.Now;
					// Wakes every reader blocked in GetValue, not just one.
					Monitor.PulseAll(this);
				}
				finally
				{
					Monitor.Exit(this);
				}
			}
		}
	}
}
