/*
 * Adapts token-addressed approval request operations for the web layer over a lazily created
 * IApprovalRequestOps2 from the service. GetProcessStatusAsync loads the request info and maps its
 * state, actor, date and reason into a DTO. The info comes from IApprovalRequestOps3 when the
 * adaptee implements it and answers a ping, and from IApprovalRequestOps2 otherwise. Approve and
 * Deny go through ExecuteOperation, which adds trace logging and exception normalization. Those
 * two methods are not async, so their errors are thrown straight to the caller, while
 * GetProcessStatusAsync reports errors through its task.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Task = System.Threading.Tasks.Task;
using ApprovalRequestInfo = Daldalio.Adaxes.ApprovalRequests.ApprovalRequestInfo;
using ApprovalRequestState = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestState;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.ApprovalRequests
{
	[ServiceRegistration(typeof(IApprovalRequestTokenOps))]
	public class ApprovalRequestTokenOps : BaseAdsiAdapter<IApprovalRequestOps2>, IApprovalRequestTokenOps
	{
		private readonly IDirectoryObjectDtoFactory dtoFactory;


		/// <summary>
		/// A null service throws ArgumentNullException from CreateAdaptee before the base
		/// constructor runs.
		/// </summary>
		public ApprovalRequestTokenOps(IAdaxesService service, AdsiAdapterContext context, IDirectoryObjectDtoFactory dtoFactory)
			: base(CreateAdaptee(service), context)
		{
			// Not null-checked; it is used only when a referenced object carries a search result.
			this.dtoFactory = dtoFactory;
		}


		#region IApprovalRequestTokenOps Members

		public async Task<ApprovalRequestProcessStatusDto> GetProcessStatusAsync(string requestToken, 
            CreateDirectoryObjectDtoParameters createObjectParams)
		{
			// This method is async, so these argument errors fault the returned task instead of
			// being thrown at the call.
			ExceptionHelper.ThrowIfNullOrEmpty(requestToken, "requestToken");
			ExceptionHelper.ThrowIfNull(createObjectParams, "createObjectParams");

			ApprovalRequestInfo info = await GetApprovalInfo(requestToken, createObjectParams);

			ApprovalRequestProcessStatusDto statusDto = new ApprovalRequestProcessStatusDto();

			// This is a direct numeric cast, so each value of the web enum must equal the matching
			// value of the service's enum.
			statusDto.State = (ApprovalRequestState)info.ApprovalState;

			// For approved or denied requests By is the processor. For pending requests it is
			// the requestor. For any other state By stays null.
			if (statusDto.State == ApprovalRequestState.Approved || statusDto.State == ApprovalRequestState.Denied)
			{
				statusDto.By = ConvertToDirectoryObject(info.ProcessedBy, createObjectParams);
			}

			if ( statusDto.State == ApprovalRequestState.Pending)
			{
				statusDto.By = ConvertToDirectoryObject(info.Requestor, createObjectParams);
			}

			// Date and reason are copied for every state, including pending.
			statusDto.Date = info.ProcessingDateUtc;
			statusDto.Reason = info.ProcessingReason;

			return statusDto;
		}

		/// <summary>
		/// Approves the request named by the token, with the given reason.
		/// </summary>
		public Task ApproveRequestAsync(string requestToken, string reason)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestToken, "requestToken");

			// Adaptee is read when this delegate is formed, before ExecuteOperation starts logging
			// and normalizing errors.
			return ExecuteOperation(Adaptee.ApproveRequest, requestToken, reason, "IApprovalRequestOps2.ApproveRequest");
		}

		/// <summary>
		/// Denies the request named by the token, with the given reason.
		/// </summary>
		public Task DenyRequestAsync(string requestToken, string reason)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestToken, "requestToken");

			return ExecuteOperation(Adaptee.DenyRequest, requestToken, reason, "IApprovalRequestOps2.DenyRequest");
		}
		#endregion


		#region Private Methods

		/// <summary>
		/// Runs the operation synchronously on the caller's thread and returns an already completed
		/// task. Any failure is logged and replaced by the exception that NormalizeException
		/// returns.
		/// </summary>
		private Task ExecuteOperation(Action<string, string> operation, string requestToken, string reason, string methodName)
		{
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);

			try
			{
				operation(requestToken, reason);

				Context.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);

				throw Context.AdsiConvert.NormalizeException(ex);
			}

			return Task.CompletedTask;
		}

		private Task<ApprovalRequestInfo> GetApprovalInfo(string requestToken, CreateDirectoryObjectDtoParameters createObjParams)
		{
			// The cast is null when the adaptee does not implement the v3 interface.
			IApprovalRequestOps3 ops3 = Adaptee as IApprovalRequestOps3;
			if (ops3 != null)
			{
				try
				{
					// Probes whether the v3 interface actually works; any exception sends this
					// call down the v2 path.
					ops3.PingIWebUIApprovalRequestOps3();
				}
				catch (Exception)
				{
					ops3 = null;
				}
			}

			if (ops3 == null)
			{
				IApprovalRequestOps2 ops2 = Adaptee;

				Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IApprovalRequestOps2.GetApprovalRequest");

				try
				{
					ApprovalRequestInfo info = ops2.GetApprovalRequest(requestToken);

					Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IApprovalRequestOps2.GetApprovalRequest");

					return Task.FromResult(info);
				}
				catch (Exception ex)
				{
					Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IApprovalRequestOps2.GetApprovalRequest", ex);

					throw Context.AdsiConvert.NormalizeException(ex);
				}
			}
			else
			{
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IApprovalRequestOps3.GetApprovalRequest");

				try
				{
					ApprovalRequestInfo info;
                    // Only this path passes the requested properties. ConvertToDirectoryObject
                    // builds a full DTO only when a reference carries a search result and
                    // otherwise returns just a key.
                    info = ops3.GetApprovalRequest(requestToken, createObjParams.BuildAllPropertiesToFetch());

					Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IApprovalRequestOps3.GetApprovalRequest");

					return Task.FromResult(info);
				}
				catch (Exception ex)
				{
					Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IApprovalRequestOps3.GetApprovalRequest", ex);

					throw Context.AdsiConvert.NormalizeException(ex);
				}
			}
		}

        /// <summary>
        /// Returns null for a null reference, a directory object key when the reference has no
        /// search result, or a DTO from the factory otherwise, so By can hold any of these types.
        /// </summary>
        private object ConvertToDirectoryObject(Interop.Adsi.IAdmObjectReference objRef, CreateDirectoryObjectDtoParameters createObjectParams)
		{
			if (objRef == null)
			{
				return null;
			}

			Adaxes.Adsi.AdmObjectReference objRefWrpr = Adaxes.Adsi.AdmObjectReference.ToAdmObjectReference(objRef);

			if (objRefWrpr.SearchResult == null)
			{
				return objRef.ToDirectoryObjectKey(false);
			}
			else
			{
				return dtoFactory.CreateObject(objRefWrpr.SearchResult, createObjectParams);
			}
		}

        private static Lazy<IApprovalRequestOps2> CreateAdaptee(IAdaxesService adaxesService)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException("adaxesService");
            }

            // With isThreadSafe false, first access must not happen on several threads at once. If
            // GetApprovalRequestOps throws, the Lazy keeps that exception and rethrows it on every
            // later access.
            return new Lazy<IApprovalRequestOps2>(
                adaxesService.GetApprovalRequestOps,
                false
            );
        }

		#endregion
	}
}
