/*
 * MediatR handlers for report pinning: listing the user's pinned reports, pinning, unpinning and
 * checking whether a report is pinned. Each handler first refuses with ActionNotAllowedException
 * when pinning is disabled in host settings. Listing and unpinning go through the pinned-reports
 * operations of the report root container, while pinning and the check act on the report fetched
 * by ID. The two request types at the end carry the report ID and the pin details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;

using Autofac;
using MediatR;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.ClientApp;
using Daldalio.Adaxes.Web.App.Reports.Api;
using Daldalio.Adaxes.Web.Common.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;


namespace Daldalio.Adaxes.Web.App.Reports.Api.Pinned
{
	[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<PinnedReportDto[]>, PinnedReportDto[]>))]
	[ServiceRegistration(typeof(IRequestHandler<PinReportRequest>))]
	[ServiceRegistration(typeof(IRequestHandler<UnpinReportRequest, PinnedReportDto>))]
	[ServiceRegistration(typeof(IRequestHandler<IsReportPinnedRequest, bool>))]
	public class PinnedReportRequestHandler :
		IRequestHandler<GetEmptyRequest<PinnedReportDto[]>, PinnedReportDto[]>,
		IRequestHandler<PinReportRequest>,
		IRequestHandler<UnpinReportRequest, PinnedReportDto>,
		IRequestHandler<IsReportPinnedRequest, bool>
	{
		private ReportRequestHandlerContext context;
		private readonly IAuthenticatedUserInfoProvider authUserProvider;


		public PinnedReportRequestHandler(
			ReportRequestHandlerContext context,
			IAuthenticatedUserInfoProvider authUserProvider)
		{
			this.context = context;
			this.authUserProvider = authUserProvider;
		}


		public async Task<PinnedReportDto[]> Handle(GetEmptyRequest<PinnedReportDto[]> request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			EnsurePinningEnabled();

			var container = context.ReportRootContainer;
			var pinnedReportsOps = container.As<IPinnedReportsOps>();

			try
			{
				// Allowed report IDs are fetched at most once, and only if some pinned report
				// passes the browse check first; the Lazy is created without thread safety.
				var allowedReportIds = new Lazy<System.Collections.Generic.HashSet<Guid>>(() =>
				{
					var allowedReportOps = container.As<IAllowedReportOps>();
					return allowedReportOps.GetAllowedReportIds();
				}, false);

				// A pinned report is kept only if host settings allow browsing it and its ID is in
				// the allowed set; a report allowed by settings but missing from the set is
				// dropped.
				return await pinnedReportsOps.GetPinnedReportsAsync(id =>
				{
					if (!context.HostAppOperationsSettings.ReportsSettings.IsReportBrowseAllowed(id))
						return false;
					
					if (!allowedReportIds.Value.Contains(id))
						return false;

					return true;
				});
			}
			catch (InvalidOperationException)
			{
				// An InvalidOperationException from listing becomes an empty list for users
				// outside the managed domain, or for users whose own object lookup is refused; in
				// every other case the original exception is rethrown.
				var authUserInfo = authUserProvider.GetAuthUserInfo();
				if (!authUserInfo.IsFromManagedDomain)
					return Array.Empty<PinnedReportDto>();

				try
				{
					authUserProvider.GetAuthUser();
				}
				catch (UnauthorizedAccessException)
				{
					// The problem is that authenticated user is not under the managed scope so he has
					// no access to the RBAC container, not that it doesn't exist.
					return Array.Empty<PinnedReportDto>();
				}

				throw;
			}
		}


		public Task Handle(PinReportRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			EnsurePinningEnabled();

			var report = context.GetReport(request.ReportId);
			report.Pin(request.DisplayName, request.Arguments);
			return Task.CompletedTask;
		}


		public async Task<PinnedReportDto> Handle(UnpinReportRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			EnsurePinningEnabled();

			var container = context.ReportRootContainer;
			var pinnedReportsOps = container.As<IPinnedReportsOps>();

			// ReportId.Equals serves as the filter predicate. The entry is read before Unpin so
			// the response describes the report as it was pinned, and finding none returns null
			// without calling Unpin.
			var pinnedReport = await pinnedReportsOps.GetPinnedReportsAsync(request.ReportId.Equals);
			if (pinnedReport.Length < 1)
				return null;
			var result = pinnedReport[0];

			var report = context.GetReport(request.ReportId);
			report.Unpin();
			return result;
		}


		public Task<bool> Handle(IsReportPinnedRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			EnsurePinningEnabled();

			var report = context.GetReport(request.ReportId);
			return Task.FromResult(report.IsPinned());
		}


		/// <summary>
		/// Called first by every handler, so a disabled setting blocks the request before any
		/// directory access.
		/// </summary>
		private void EnsurePinningEnabled()
		{
			if (!context.HostAppOperationsSettings.ReportsSettings.PinningOfReportsEnabled)
				throw new ActionNotAllowedException();
		}
	}


	/// <summary>
	/// DisplayName and Arguments are passed unchanged to the report's Pin call, and the request has
	/// no response value.
	/// </summary>
	public class PinReportRequest : IRequest
	{
		[Required]
		public Guid ReportId { get; set; }
		public string? DisplayName { get; set; }
		public ReportArgumentsDto? Arguments { get; set; }
	}


	public class UnpinReportRequest : IRequest<PinnedReportDto>
	{
		[Required]
		public Guid ReportId { get; set; }
	}
}
