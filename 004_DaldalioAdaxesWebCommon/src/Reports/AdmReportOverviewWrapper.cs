/*
 * Presents a report overview directory object, held by the AdmTopWrapper base, as summary info, as
 * per-section lists of item info, and as a builder wrapper made by builderFactory. The three
 * section getters read their raw arrays under enter/exit tracing and rethrow failures through the
 * context's AdsiConvert. They then share ConvertFromRawOverviewItems, which wraps each item's
 * report through the context's wrapper factory to gather report info, chart info, arguments and
 * related reports. UsnChanged gives a 32-bit value from the object's uSNChanged property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Parameters;
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	public class AdmReportOverviewWrapper : AdmTopWrapper, IAdmReportOverviewWrapper
	{
		/// <summary>
		/// Converts stored arguments and related reports for each item, while builderFactory wraps
		/// the raw builder from CreateBuilder.
		/// </summary>
		IReportConvert reportConvert;
		Func<IAdmReportOverviewBuilder, IAdmReportOverviewBuilderWrapper> builderFactory;


		public AdmReportOverviewWrapper(
			IAdmTop admTop,
			AdmTopWrapperContext context,
			IReportConvert reportConvert,
			Func<IAdmReportOverviewBuilder, IAdmReportOverviewBuilderWrapper> builderFactory
		) : base(admTop, context) {
			if (reportConvert == null) {
				throw new ArgumentNullException("reportConvert");
			}
			if (builderFactory == null) {
				throw new ArgumentNullException("builderFactory");
			}

			this.reportConvert = reportConvert;
			this.builderFactory = builderFactory;
		}


		/// <summary>
		/// Folds the 64-bit uSNChanged into an int by XOR of its halves; for example, HighPart 1
		/// and LowPart 5 give 4. A missing value or any exception, a failed cast included, yields
		/// 0.
		/// </summary>
		public int UsnChanged {
			get {
				try {
					object[] propValues = GetPropertyValues("uSNChanged", false);
					if (propValues == null || propValues.Length == 0) {
						return 0;
					}
					IADsLargeInteger usnChanged = (IADsLargeInteger) propValues[0];
					return usnChanged.HighPart ^ usnChanged.LowPart;
				} catch (Exception) {
					return 0;
				}
			}
		}


		/// <summary>
		/// The id string is parsed as a Guid, so a malformed id throws here. Counts stay 0 unless
		/// ItemCounts is set, and a null section also counts 0. These counts include null entries,
		/// which the section getters skip.
		/// </summary>
		public ReportOverviewInfo GetOverviewInfo(FetchReportOverviewInfoOptions fetchInfoOptions) {
			IAdmReportOverview overview = (IAdmReportOverview)AdmTop;

			Guid reportOverviewId = new Guid(overview.OverviewId);
			string reportOverviewName = overview.OverviewName;

			int mainReportsCount = 0;
			int sidebarReportsCount = 0;
			int relatedReportsCount = 0;
			if ((fetchInfoOptions & FetchReportOverviewInfoOptions.ItemCounts) != 0) {
				IAdmReportOverviewItem[] mainReports = overview.MainReports;
				if (mainReports != null) {
					mainReportsCount = mainReports.Length;
				}

				IAdmReportOverviewItem[] sidebarReports = overview.SidebarReports;
				if (sidebarReports != null) {
					sidebarReportsCount = sidebarReports.Length;
				}

				IAdmReportOverviewItem[] relatedReports = overview.RelatedReports;
				if (relatedReports != null) {
					relatedReportsCount = relatedReports.Length;
				}
			}

			return new ReportOverviewInfo(
				reportOverviewId,
				reportOverviewName,
				mainReportsCount,
				sidebarReportsCount,
				relatedReportsCount
			);
		}


		/// <summary>
		/// Tracing and normalization cover only the property read; conversion runs after the try,
		/// so its exceptions pass through unchanged.
		/// </summary>
		public ReportOverviewItemInfo[] GetMainReports() {
			IAdmReportOverview overview = (IAdmReportOverview)AdmTop;
			IAdmReportOverviewItem[] items;
			try {
				Context.Logger.Trace("Enter {0}", "IAdmReportOverview.get_MainReports");
				items = overview.MainReports;
				Context.Logger.Trace("Exit {0}", "IAdmReportOverview.get_MainReports");
			} catch (Exception e) {
				Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportOverview.get_MainReports", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}

			return ConvertFromRawOverviewItems(items);
		}


		public ReportOverviewItemInfo[] GetSidebarReports() {
			IAdmReportOverview overview = (IAdmReportOverview)AdmTop;
			IAdmReportOverviewItem[] items;
			try {
				Context.Logger.Trace("Enter {0}", "IAdmReportOverview.get_SidebarReports");
				items = overview.SidebarReports;
				Context.Logger.Trace("Exit {0}", "IAdmReportOverview.get_SidebarReports");
			} catch (Exception e) {
				Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportOverview.get_SidebarReports", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}

			return ConvertFromRawOverviewItems(items);
		}


		public ReportOverviewItemInfo[] GetRelatedReports() {
			IAdmReportOverview overview = (IAdmReportOverview)AdmTop;
			IAdmReportOverviewItem[] items;
			try {
				Context.Logger.Trace("Enter {0}", "IAdmReportOverview.get_RelatedReports");
				items = overview.RelatedReports;
				Context.Logger.Trace("Exit {0}", "IAdmReportOverview.get_RelatedReports");
			} catch (Exception e) {
				Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportOverview.get_RelatedReports", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}

			return ConvertFromRawOverviewItems(items);
		}


		/// <summary>
		/// The raw builder is created under tracing and exception normalization, then passed to
		/// builderFactory.
		/// </summary>
		public IAdmReportOverviewBuilderWrapper CreateBuilder() {
			IAdmReportOverview overview = (IAdmReportOverview)AdmTop;
			IAdmReportOverviewBuilder rawBuilder;
			try {
				Context.Logger.Trace("Enter {0}", "IAdmReportOverview.CreateBuilder");
				rawBuilder = overview.CreateBuilder();
				Context.Logger.Trace("Exit {0}", "IAdmReportOverview.CreateBuilder");
			} catch (Exception e) {
				Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportOverview.CreateBuilder", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}
			return builderFactory(rawBuilder);
		}


		/// <summary>
		/// A null array gives an empty array. Null entries are skipped, but the others keep their
		/// raw positions as indices: for [a, null, c] the items get indices 0 and 2.
		/// </summary>
		private ReportOverviewItemInfo[] ConvertFromRawOverviewItems(IAdmReportOverviewItem[] rawItems) {
			if (rawItems == null) {
				return new ReportOverviewItemInfo[0];
			}

			var items = new List<ReportOverviewItemInfo>(rawItems.Length);
			for (int i = 0; i < rawItems.Length; ++i) {
				IAdmReportOverviewItem rawItem = rawItems[i];
				if (rawItem == null) {
					continue;
				}

				ReportOverviewItemInfo item = ConvertFromRawOverviewItem(rawItem, i);
				items.Add(item);
			}

			return items.ToArray();
		}


		/// <summary>
		/// Chart items take chart info from the report's configuration, left null when it has no
		/// chart or the chart is disabled; every other item type gets table chart info built with 0
		/// and false. Items without stored arguments fall back to the configuration's defaults with
		/// references resolved, while stored ones are converted with false as the second argument.
		/// </summary>
		private ReportOverviewItemInfo ConvertFromRawOverviewItem(IAdmReportOverviewItem rawItem, int index) {
			// The cast requires the wrapper created for the item's report to be an
			// IAdmReportWrapper.
			var relatedReportWrapper = (IAdmReportWrapper)Context.AdmTopWrapperFactory.CreateWrapper(
				rawItem.Report, Context
			);
			ReportInfo report = relatedReportWrapper.GetReportInfo(FetchReportInfoOptions.None);

			// Title
			string title = rawItem.CustomTitle;

			// Chart info
			ReportChartInfo chartInfo = null;
			if (rawItem.Type == ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEM_CHART) {
				IAdmReportChartWrapper chartWrapper = relatedReportWrapper.GetConfiguration().Chart;
				if ((chartWrapper != null) && chartWrapper.Enabled) {
					chartInfo = chartWrapper.GetChartInfo();
				}
			} else {
				chartInfo = new ReportChartInfo(ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHART_TABLE, 0, false);
			}

			// Report arguments
			IAdmReportArguments rawArgs = rawItem.ReportArguments;
			ReportArguments reportArgs;
			if (rawArgs == null) {
				reportArgs = relatedReportWrapper.GetConfiguration().GetDefaultArguments(true);
			} else {
				reportArgs = reportConvert.FromRawArguments(rawArgs, false);
			}

			// Related reports of the item
			IAdmReport[] rawRelatedReports = rawItem.RelatedReports;
			var relatedReports = new List<ReportInfo>();
			if (rawRelatedReports != null) {
				foreach (IAdmReport rawRelatedReport in rawRelatedReports) {
					ReportInfo relatedReport = reportConvert.CreateReportInfo(rawRelatedReport);
					relatedReports.Add(relatedReport);
				}
			}
			
			return new ReportOverviewItemInfo(index, report, title, chartInfo, reportArgs, relatedReports.ToArray());
		}
	}
}
