/*
 * Serves three token-based approval request operations (reading status, approving and denying)
 * from one MediatR handler registered for each request type. Every call passes the caller's token
 * to IApprovalRequestTokenOps. On failure, each path awaits a random delay before the error
 * leaves. The one case without a delay is an approve or deny that is refused because the request
 * was already processed; that case is reported together with its current status.
 * HandleProcessApprovalException chooses between these two outcomes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api
{
    /// <summary>
    /// Represents a handler of queries to the approval request API
    /// for which it is necessary to ensure an approval token passed in the query body.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetApprovalRequestProcessStatusRequest, ApprovalRequestProcessStatusDto>))]
    [ServiceRegistration(typeof(IRequestHandler<ApproveApprovalRequestByTokenRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<DenyApprovalRequestByTokenRequest>))]
    public class ApprovalRequestsRequestByTokenHandler :
        IRequestHandler<GetApprovalRequestProcessStatusRequest, ApprovalRequestProcessStatusDto>,
        IRequestHandler<ApproveApprovalRequestByTokenRequest>,
        IRequestHandler<DenyApprovalRequestByTokenRequest>
    {
        #region Constants
        /// <summary>
        /// Bound passed to every RandomDelay call in this class; being internal, it is visible
        /// elsewhere in the assembly.
        /// </summary>
        internal const int MaxDelayMSec = 500;
        #endregion // Constants

        #region Fields
        private readonly IApprovalRequestTokenOps approvalRequestOps;
        /// <summary>
        /// Adds the random pause on failure paths.
        /// </summary>
        private readonly IDelayer delayer;
        /// <summary>
        /// Builds the parameters object for status lookups; both call sites invoke it with the same
        /// arguments.
        /// </summary>
        private readonly CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory;
        #endregion // Fields


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalRequestsRequestByTokenHandler"/> class.
        /// </summary>
        /// <param name="approvalRequestOps">The approval request token operations interface.</param>
        /// <param name="delayer">The delayer interface.</param>
        /// <param name="createObjectParamsFactory">The create object parameters factory.</param>
        public ApprovalRequestsRequestByTokenHandler(IApprovalRequestTokenOps approvalRequestOps,
            IDelayer delayer, CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory)
        {
            this.approvalRequestOps = approvalRequestOps;
            this.delayer = delayer;
            this.createObjectParamsFactory = createObjectParamsFactory;
        }
        #endregion // Constructors


        #region IRequestHandler<GetApprovalRequestProcessStatusRequest,ApprovalRequestProcessStatusDto> Implementation
        /// <inheritdoc />
        public async Task<ApprovalRequestProcessStatusDto> Handle(GetApprovalRequestProcessStatusRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // The parameters are built before the try, so a failure here propagates without the
            // delay.
            var parameters = this.createObjectParamsFactory.Invoke(null, true);
            try
            {
                return await this.approvalRequestOps.GetProcessStatusAsync(request.Token, parameters);
            }
            catch (Exception)
            {
                // After the pause, the original exception is rethrown with "throw;", which keeps
                // its stack trace.
                await this.delayer.RandomDelay(MaxDelayMSec);
                throw;
            }
        }
        #endregion // IRequestHandler<GetApprovalRequestProcessStatusRequest,ApprovalRequestProcessStatusDto> Implementation


        #region IRequestHandler<ApproveApprovalRequestByTokenRequest> Implementation
        /// <inheritdoc />
        public async Task Handle(ApproveApprovalRequestByTokenRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            try
            {
                // Approval and denial share one error path, in which the exception returned by
                // HandleProcessApprovalException is the one thrown.
                await this.approvalRequestOps.ApproveRequestAsync(request.Token, request.Reason);
            }
            catch (Exception e)
            {
                // The helper returns either the original exception after a delay or a wrapped
                // already-processed exception; throwing it here makes that the handler's failure.
                var ec = await this.HandleProcessApprovalException(request.Token, e);
                throw ec;
            }
        }
        #endregion // IRequestHandler<ApproveApprovalRequestByTokenRequest> Implementation


        #region IRequestHandler<DenyApprovalRequestByTokenRequest> Implementation
        /// <inheritdoc />
        public async Task Handle(DenyApprovalRequestByTokenRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            try
            {
                // Same flow as approval, with the denial reason passed through.
                await this.approvalRequestOps.DenyRequestAsync(request.Token, request.Reason);
            }
            catch (Exception e)
            {
                var ec = await this.HandleProcessApprovalException(request.Token, e);
                throw ec;
            }
        }
        #endregion // IRequestHandler<DenyApprovalRequestByTokenRequest> Implementation


        #region Non-Public Methods
        /// <summary>
        /// Turns a failed approve or deny into the exception to throw. Only an
        /// UnwillingToPerformException triggers a status lookup. If that lookup reports a
        /// non-default State, the request is treated as already processed: its status is attached
        /// to an ApprovalRequestAlreadyProcessedException, wrapped in an
        /// InappropriateDirectoryObjectException, and returned with no delay.
        /// </summary>
        private async Task<Exception> HandleProcessApprovalException(string token, Exception origE)
        {
            if (origE is UnwillingToPerformException)
            {
                try
                {
                    var parameters = this.createObjectParamsFactory.Invoke(null, true);
                    var info = await this.approvalRequestOps.GetProcessStatusAsync(token, parameters);
                    // A default State is not taken as evidence of processing, so the original
                    // error is kept.
                    if (info.State != default)
                    {
                        var alreadyProcessedE = new ApprovalRequestAlreadyProcessedException(origE.Message, info);
                        return new InappropriateDirectoryObjectException(origE.Message, alreadyProcessedE);
                    }
                }
                catch (Exception) // We can't ensure that the exception is caused by processed request
                {
                }
            }

            // Reached for other exception types, a default State, or a failed status lookup:
            // pause, then hand back the original exception.
            await this.delayer.RandomDelay(MaxDelayMSec);
            return origE;
        }
        #endregion // Non-Public Methods
    }
}
