/*
 * Serves the report-pinning endpoints: listing pinned reports, pinning, unpinning and checking
 * whether a report is pinned. Each handler rejects a null request and then calls
 * EnsurePinningEnabled before touching anything, so turning the setting off stops every operation
 * with ActionNotAllowedException. Listing and unpinning query the pinned-reports operations of the
 * report root container. Pin, unpin and the pinned check act on the report object that the shared
 * context returns for the given id. Listing keeps only entries that the browse setting allows and
 * that are among the user's allowed report ids.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.Pinned
{
    /// <summary>
    /// Registered once per request type, so this one class serves all four pinning requests.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<PinnedReportDto[]>, PinnedReportDto[]>))]
    [ServiceRegistration(typeof(IRequestHandler<PinReportRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<UnpinReportRequest, PinnedReportDto?>))]
    [ServiceRegistration(typeof(IRequestHandler<IsReportPinnedRequest, bool>))]
    public class PinnedReportRequestHandler :
        IRequestHandler<GetEmptyRequest<PinnedReportDto[]>, PinnedReportDto[]>,
        IRequestHandler<PinReportRequest>,
        IRequestHandler<UnpinReportRequest, PinnedReportDto?>,
        IRequestHandler<IsReportPinnedRequest, bool>
    {
        /// <summary>
        /// Supplies the report root container, the host settings and per-id report objects used by
        /// every handler.
        /// </summary>
        private ReportRequestHandlerContext _context;
        /// <summary>
        /// Used only when listing fails, to decide between returning an empty list and rethrowing.
        /// </summary>
        private readonly IAuthenticatedUserInfoProvider _authUserProvider;

        public PinnedReportRequestHandler(
            ReportRequestHandlerContext context,
            IAuthenticatedUserInfoProvider authUserProvider)
        {
            _context = context;
            _authUserProvider = authUserProvider;
        }

        public async Task<PinnedReportDto[]> Handle(GetEmptyRequest<PinnedReportDto[]> request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // Checked after the null guard and before any directory access.
            EnsurePinningEnabled();

            var rootContainer = _context.ReportRootContainer;
            var pinnedOps = rootContainer.As<IPinnedReportsOps>();
            try
            {
                // Built on first use and without thread safety, so the allowed ids are fetched at
                // most once per call, and only if some pinned id passes the browse check.
                var allowedReportIds = new Lazy<HashSet<Guid>>(() => 
                    rootContainer.As<IAllowedReportOps>().GetAllowedReportIds(), false);

                // The predicate keeps an id only when the host settings allow browsing it and the
                // id is in the user's allowed set. For example, an id that may be browsed but is
                // absent from the set is dropped.
                return await pinnedOps.GetPinnedReportsAsync(id =>
                {
                    if (!_context.HostAppOperationsSettings.ReportsSettings.IsReportBrowseAllowed(id))
                        return false;

                    if (!allowedReportIds.Value.Contains(id))
                        return false;

                    return true;
                });
            }
            catch (InvalidOperationException)
            {
                // For a user outside the managed domain, an InvalidOperationException yields an
                // empty list instead of an error.
                if (!_authUserProvider.GetAuthUserInfo().IsFromManagedDomain)
                    return Array.Empty<PinnedReportDto>();

                try
                {
                    // Called only for its exception: if the managed-domain user can't be resolved,
                    // the list is also empty.
                    _authUserProvider.GetAuthUser();
                }
                catch (UnauthorizedAccessException)
                {
                    return Array.Empty<PinnedReportDto>();
                }

                // In any other case the original InvalidOperationException is rethrown.
                throw;
            }
        }

        public Task Handle(PinReportRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePinningEnabled();

            // Pinning runs synchronously; the display name and the arguments may be null.
            _context.GetReport(request.ReportId)
                .Pin
                (
                  request.DisplayName,
                  request.Arguments
                );

            return Task.CompletedTask;
        }

        public async Task<PinnedReportDto?> Handle(UnpinReportRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePinningEnabled();

            // Equals on the requested id acts as the filter, so only that report's pinned entry,
            // if any, comes back.
            var pinnedInfo = await _context.ReportRootContainer.As<IPinnedReportsOps>()
                .GetPinnedReportsAsync(request.ReportId.Equals);

            // When the report is not pinned, null is returned and Unpin is never called.
            if (pinnedInfo.Length == 0)
                return null;

            // The entry is read before unpinning so it can be returned to the caller after
            // removal.
            var info = pinnedInfo[0];

            _context.GetReport(request.ReportId)
                .Unpin();
            return info;
        }

        public Task<bool> Handle(IsReportPinnedRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePinningEnabled();

            // A synchronous check wrapped in a completed task.
            bool isPinned = _context.GetReport(request.ReportId).IsPinned();
            return Task.FromResult(isPinned);
        }

        /// <summary>
        /// Throws ActionNotAllowedException when the host settings turn pinning off; every handler
        /// here calls it right after the null check.
        /// </summary>
        private void EnsurePinningEnabled()
        {
            if (!this._context.HostAppOperationsSettings.ReportsSettings.PinningOfReportsEnabled)
                throw new ActionNotAllowedException();
        }
    }
}
