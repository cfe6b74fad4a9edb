/*
 * Serves sections of the web interface configuration that is active for the current request, with
 * each action limited to the WebApp configuration type. Most actions return a section as stored.
 * The home page and mouseover popup actions build filtered copies, so a user gets only the report
 * items and object types their permissions allow. The actions section is delegated to a mediator
 * request. Report permissions are read once per controller instance and reused by every check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using MediatR;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.App.Configuration.Api;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.App.Configuration.Controllers {

	/// <summary>
	/// Only actions, homePage and mouseoverPopup carry AdmAuthorize; the other actions return their
	/// section with no filtering.
	/// </summary>
	public class ActiveConfigurationController : MediatorApiController {

		private readonly AppHttpRequestState requestState;
		private readonly IAppConfigurationRestrictor configurationRestrictor;
		private readonly IDirectoryObjectProvider admObjectProvider;

		/// <summary>
		/// Allowed report IDs, loaded on first use by GetAllowedReportIds; null means not yet
		/// loaded.
		/// </summary>
		private HashSet<Guid> allowedReportIdsCache;

		public ActiveConfigurationController(AppHttpRequestState requestState,
		                                     IAppConfigurationRestrictor configurationRestrictor,
		                                     IDirectoryObjectProvider admObjectProvider) {
			if (requestState == null) {
				throw new ArgumentNullException("requestState");
			}
			if (configurationRestrictor == null) {
				throw new ArgumentNullException("configurationRestrictor");
			}
			if (admObjectProvider == null) {
				throw new ArgumentNullException("admObjectProvider");
			}

			this.requestState = requestState;
			this.configurationRestrictor = configurationRestrictor;
			this.admObjectProvider = admObjectProvider;
		}

		[ActionName("formsViews")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		public FormsAndViewsSettingsDto GetFormsViewsSettings() {
			WebInterfaceConfiguration cfg = requestState.ActiveConfiguration;
			return cfg.FormsAndViews;
		}

		[ActionName("operations")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		public OperationsSettingsDto GetOperationsSettings() {
			WebInterfaceConfiguration cfg = requestState.ActiveConfiguration;
			return cfg.Operations;
		}

		[ActionName("actions")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		[AdmAuthorize]
		public Task<ActionsSettingsDto> GetActionsSettings() {
			// The answer comes from the handler registered for GetActionsSettingsRequest; this
			// action only forwards it.
			var request = new GetActionsSettingsRequest();
			return Mediator.Send(request);
		}

		[ActionName("search")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		public SearchSettingsDto GetSearchSettings() {
			WebInterfaceConfiguration cfg = requestState.ActiveConfiguration;
			return cfg.Search;
		}

		[ActionName("columns")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		public BrowsingColumnsSettingsDto GetColumns() {
			var cfg = requestState.ActiveConfiguration;
			return cfg.Columns;
		}

		[ActionName("displayName")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		public string GetDisplayName() {
			var cfg = requestState.ActiveConfiguration;
			return cfg.DisplayName;
		}

		[ActionName("homePage")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		[AdmAuthorize]
		public HomePageSettingsDto GetHomePageSettings() {
			var cfg = requestState.ActiveConfiguration;

			// Capacity is the source count, which is the most items that can pass the filters.
			var allowedItems = new List<HomePageContentItemDtoBase>(cfg.HomePageContent.Items.Length);
			foreach (var item in cfg.HomePageContent.Items) {
				// Disabled items and items of type None never reach the client.
				if (!item.Enabled || item.Type == HomePageContentType.None) {
					continue;
				}

				// A report item is kept only when its report info exists and is enabled and its ID
				// is among the allowed reports. For example, an enabled item whose report was
				// disabled is dropped here.
				if (item.Type == HomePageContentType.Report) {
					var reportItem = (ReportHomePageContentItemDto)item;
					if (reportItem.ReportInfo == null || reportItem.ReportInfo.Disabled) {
						continue;
					}

					if (!GetAllowedReportIds().Contains(reportItem.ReportId)) {
						continue;
					}

					var isReadAllowed =
						configurationRestrictor.ReportsSettings.IsReportBrowseAllowed(reportItem.ReportId);
					// A new item is built instead of changing the one in the configuration, so the
					// configuration keeps its original ReportInfo while the copy wraps it with the
					// user's browse permission.
					var newItem = new ReportHomePageContentItemDto {
						Id = reportItem.Id,
						Title = reportItem.Title,
						Enabled = reportItem.Enabled,
						ReportId = reportItem.ReportId,
						ReportArguments = reportItem.ReportArguments,
						ReportInfo = reportItem.ReportInfo
					};

					newItem.ReportInfo = new AppReportInfo(newItem.ReportInfo, isReadAllowed);

					allowedItems.Add(newItem);
				} else {
					// Other enabled item types are passed on unchanged.
					allowedItems.Add(item);
				}
			}

			var contentSettingsDto = new HomePageContentSettingsDto {
				Items = allowedItems.ToArray()
			};

			HomePageChartsSettingsDto chartsSettingsDto;
			// A disabled charts section is sent with an empty chart array.
			if (!cfg.HomePageCharts.Enabled) {
				chartsSettingsDto = new HomePageChartsSettingsDto {
					Enabled = false,
					Charts = Array.Empty<HomePageChartItemDto>()
				};
			} else {
				var charts = new List<HomePageChartItemDto>(cfg.HomePageCharts.Charts.Length);
				foreach (HomePageChartItemDto item in cfg.HomePageCharts.Charts) {
					if (!item.Enabled) {
						continue;
					}

					if (item.ReportInfo == null || item.ReportInfo.Disabled) {
						continue;
					}

					// A chart needs a chart type on its report unless it is forced to a
					// total-count chart: ChartType null with ForceUseTotalCountChart false drops
					// the item, while ChartType null with it true keeps the item.
					if (!item.ReportInfo.ChartType.HasValue && !item.ForceUseTotalCountChart) {
						continue;
					}

					if (!GetAllowedReportIds().Contains(item.ReportId)) {
						continue;
					}

					// Browse permission is looked up for each chart but does not decide inclusion;
					// it only travels with the copy's report info.
					bool isReadAllowed =
						configurationRestrictor.ReportsSettings.IsReportBrowseAllowed(item.ReportId);
					var newItem = new HomePageChartItemDto {
						Id = item.Id,
						Title = item.Title,
						ReportId = item.ReportId,
						Enabled = item.Enabled,
						ReportArguments = item.ReportArguments,
						ForceUseTotalCountChart = item.ForceUseTotalCountChart,
						ReportInfo = item.ReportInfo
					};
					newItem.ReportInfo = new AppReportInfo(newItem.ReportInfo, isReadAllowed);

					charts.Add(newItem);
				}

				chartsSettingsDto = new HomePageChartsSettingsDto {
					Enabled = true,
					Charts = charts.ToArray()
				};
			}

			// Cards are passed through without any permission filtering.
			return new HomePageSettingsDto {
				Content = contentSettingsDto,
				Cards = cfg.HomePageCards,
				Charts = chartsSettingsDto
			};
		}

		[ActionName("mouseoverPopup")]
		[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebApp)]
		[AdmAuthorize]
		public MouseoverPopupSettingsDto GetMouseoverPopupSettngs() {
			var cfg = requestState.ActiveConfiguration;
			var originalSet = cfg.MouseoverPopups;
			var filteredSet = new List<MouseoverPopupObjectTypeSettingsDto>();

			// Popup settings are kept only for object types the restrictor reports as readable;
			// the Enabled flag is copied as is.
			foreach (var settings in originalSet.Settings) {
				if (configurationRestrictor.IsObjectTypeReadable(settings.ObjectType)) {
					filteredSet.Add(settings);
				}
			}
		    return new MouseoverPopupSettingsDto {
				Enabled = originalSet.Enabled,
				Settings = filteredSet.ToArray()
			};
		}

		/// <summary>
		/// Queries the allowed-report settings object at most once per instance once it succeeds.
		/// When that object is not found, the cache becomes an empty set, so every report item and
		/// chart is filtered out.
		/// </summary>
		private HashSet<Guid> GetAllowedReportIds() {
			if (allowedReportIdsCache == null) {
				try {
					var allowedReportSettings =
						admObjectProvider.GetWellKnownObject(Models.WellKnownDirectoryObject.AllowedReportSettings)
							.As<IAllowedReportOps>();
					allowedReportIdsCache = allowedReportSettings.GetAllowedReportIds();
				} catch (Adsi.Exceptions.DirectoryObjectNotFoundException) {
					allowedReportIdsCache = new HashSet<Guid>();
				}
			}

			return allowedReportIdsCache;
		}
	}

}
