/*
 * Builds the home page settings from the active web-interface configuration and drops content that
 * should not reach the client. Disabled or Unknown content items are skipped. Report items and
 * charts also need report info that is present and not disabled, and a report ID in the allowed
 * set. The allowed set is fetched once from the report root and cached on this handler instance.
 * Each report item or chart that is kept is copied, and its ReportInfo is wrapped in an
 * AppReportInfo together with whether browsing that report is allowed. Header and Cards are passed
 * through unchanged.
 */
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Dto;
using HomePageSettingsDto = Daldalio.Adaxes.Web.App.Configuration.Dto.HomePageSettingsDto;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Configuration.Api
{
	[ServiceRegistration(
		typeof(IRequestHandler<GetEmptyRequest<HomePageSettingsDto>, HomePageSettingsDto>))]
	public class GetHomePageSettingsRequestHandler :
		IRequestHandler<GetEmptyRequest<HomePageSettingsDto>, HomePageSettingsDto>
	{
		private readonly AppHttpRequestState requestState;
		private readonly IHostAppOperationsSettings hostAppSettings;
		private readonly IDirectoryObjectProvider objectProvider;

		/// <summary>
		/// Stays null until the first report item or chart needs it; it is then reused for the
		/// remaining items of this instance.
		/// </summary>
		private HashSet<Guid> allowedReportIdsCache;

		public GetHomePageSettingsRequestHandler(
			AppHttpRequestState requestState,
			IHostAppOperationsSettings hostAppSettings,
			IDirectoryObjectProvider objectProvider)
		{
			ExceptionHelper.ThrowIfNull(requestState, nameof(requestState));
			ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));
			ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));

			this.requestState = requestState;
			this.hostAppSettings = hostAppSettings;
			this.objectProvider = objectProvider;
		}

		public Task<HomePageSettingsDto> Handle(
			GetEmptyRequest<HomePageSettingsDto> request,
			CancellationToken cancellationToken)
		{
			var webInterfaceConfiguration =
				(WebInterfaceConfiguration)this.requestState.ActiveConfiguration;

			// The capacity is the configured item count, an upper bound, because filtering only
			// removes items.
			var items = new List<HomePageContentItemDtoBase>(
				webInterfaceConfiguration.HomePageContent.Items.Length);
			
			foreach (HomePageContentItemDtoBase itemBase in
			         webInterfaceConfiguration.HomePageContent.Items)
			{
				// Disabled items and items of type Unknown are never sent to the client.
				if(!itemBase.Enabled || itemBase.Type == HomePageContentType.Unknown)
					continue;
				
				if (itemBase.Type == HomePageContentType.Report)
				{
					var item = (ReportHomePageContentItemDto)itemBase;

					// Report items without report info, or with disabled report info, are dropped
					// before the allowed-ID lookup, so the lookup is skipped for them.
					if (item.ReportInfo == null || item.ReportInfo.Disabled)
						continue;

					var allowedIds = GetAllowedReportIds();

					if (!allowedIds.Contains(item.ReportId))
						continue;

					bool reportBrowseAllowed =
						this.hostAppSettings.ReportsSettings.IsReportBrowseAllowed(item.ReportId);

					// Building a new DTO leaves the configured item's ReportInfo as it is; only
					// the copy gets the AppReportInfo wrapper.
					var reportItem = new ReportHomePageContentItemDto
					{
						Id = item.Id,
						Title = item.Title,
						Enabled = item.Enabled,
						ReportId = item.ReportId,
						ReportArguments = item.ReportArguments,
						ReportInfo = item.ReportInfo,
						ColumnsCustomization = item.ColumnsCustomization,
					};

					reportItem.ReportInfo = new AppReportInfo(reportItem.ReportInfo, reportBrowseAllowed);

					items.Add(reportItem);
				}
				else
				{
					// Non-report items are added as the same instances held by the configuration.
					items.Add(itemBase);
				}
			}

			var homePageContentSettings = new HomePageContentSettingsDto
			{
				Items = items.ToArray(),
			};

			HomePageChartsSettingsDto homePageChartsSettings;
			// When charts are turned off, the client still gets a DTO, with Enabled false and an
			// empty Charts array, rather than null.
			if (webInterfaceConfiguration.HomePageCharts.Enabled)
			{
				var chartsList =
					new List<HomePageChartItemDto>(webInterfaceConfiguration.HomePageCharts.Charts.Length);

				foreach (HomePageChartItemDto chartSetting in webInterfaceConfiguration.HomePageCharts.Charts)
				{
					if (!chartSetting.Enabled || chartSetting.ReportInfo == null ||
						chartSetting.ReportInfo.Disabled)
					{
						continue;
					}

					// A chart needs a chart type on its report, unless ForceUseTotalCountChart is
					// set. For example, a report with no ChartType is kept only when that flag is
					// true.
					if (chartSetting.ReportInfo.ChartType == null &&
						!chartSetting.ForceUseTotalCountChart)
					{
						continue;
					}
					
					var allowedIds = GetAllowedReportIds();

					if (!allowedIds.Contains(chartSetting.ReportId))
						continue;

					bool reportBrowseAllowed =
						this.hostAppSettings.ReportsSettings.IsReportBrowseAllowed(chartSetting.ReportId);

					var resultChartSetting = new HomePageChartItemDto
					{
						Id = chartSetting.Id,
						Title = chartSetting.Title,
						ReportId = chartSetting.ReportId,
						Enabled = chartSetting.Enabled,
						ReportArguments = chartSetting.ReportArguments,
						ForceUseTotalCountChart = chartSetting.ForceUseTotalCountChart,
						ReportInfo = chartSetting.ReportInfo,
					};

					resultChartSetting.ReportInfo =
						new AppReportInfo(resultChartSetting.ReportInfo, reportBrowseAllowed);

					chartsList.Add(resultChartSetting);
				}

				homePageChartsSettings = new HomePageChartsSettingsDto
				{
					Enabled = true,
					Charts = chartsList.ToArray(),
				};
			}
			else
			{
				homePageChartsSettings = new HomePageChartsSettingsDto
				{
					Enabled = false,
					Charts = Array.Empty<HomePageChartItemDto>(),
				};
			}

			return Task.FromResult(new HomePageSettingsDto
			{
				Header = webInterfaceConfiguration.HomePageHeader,
				Content = homePageContentSettings,
				Cards = webInterfaceConfiguration.HomePageCards,
				Charts = homePageChartsSettings,
			});
		}

		/// <summary>
		/// If the report root does not exist, an empty set is cached. Every report item and chart
		/// is then filtered out, and no exception reaches the caller.
		/// </summary>
		private HashSet<Guid> GetAllowedReportIds()
		{
			if (this.allowedReportIdsCache == null)
			{
				try
				{
					IAllowedReportOps allowedReportOps = this.objectProvider
						.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot)
						.As<IAllowedReportOps>();

					this.allowedReportIdsCache = allowedReportOps.GetAllowedReportIds();
				}
				catch (DirectoryObjectNotFoundException)
				{
					this.allowedReportIdsCache = new HashSet<Guid>();
				}
			}

			return this.allowedReportIdsCache;
		}
	}
}
