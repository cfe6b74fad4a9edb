/*
 * Wraps a raw report overview object whose reports are grouped into main, sidebar and related
 * sections. GetOverviewInfo reads the id and name and, on request, the section sizes. The three
 * section getters fetch raw items with trace logging and normalized exceptions, then
 * ConvertFromRawOverviewItems turns them into item infos. Each item conversion builds an IReport
 * through the context's object creator and reads its info, chart and arguments, falling back when
 * raw values are missing or fail to convert. CreateBuilder hands the raw builder to the injected
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Represents a report overview.
	/// </summary>
	[ServiceRegistration(typeof(IReportOverview))]
	public class ReportOverview : DirectoryObject<IAdmReportOverview>, IReportOverview, Core.Common.IDirectoryObject
	{
		/// <summary>
		/// Converts raw item arguments and related report entries in ConvertFromRawOverviewItem.
		/// </summary>
		private readonly IReportConvert reportConvert;
		/// <summary>
		/// Turns the raw builder from CreateBuilder into the core builder interface.
		/// </summary>
		private readonly Func<IAdmReportOverviewBuilder, Core.AdaxesConfiguration.Reports.IReportOverviewBuilder> builderFactory;


		public ReportOverview(IAdmTop admTop, AdmTopAdapterContext context, IReportConvert reportConvert,
			Func<IAdmReportOverviewBuilder, Core.AdaxesConfiguration.Reports.IReportOverviewBuilder> builderFactory)
			: base(admTop, context)
		{
			// Both dependencies are required; null throws at construction.
			if (reportConvert == null)
			{
				throw new ArgumentNullException(nameof(reportConvert));
			}

			if (builderFactory == null)
			{
				throw new ArgumentNullException(nameof(builderFactory));
			}

			this.reportConvert = reportConvert;
			this.builderFactory = builderFactory;
		}


		/// <summary>
		/// Gets a value of this object's USN Changed attribute.
		/// </summary>
		/// <returns>
		/// Returns USN Changed attribute value.
		/// </returns>
		public int UsnChanged
		{
			get
			{
				try
				{
					var usnChangedValues = GetPropertyValuesCore<IADsLargeInteger>("uSNChanged", false);
					if (usnChangedValues == null || usnChangedValues.Length == 0)
					{
						// A missing attribute is reported as 0.
						return 0;
					}
					var usnChanged = usnChangedValues[0];
					// Folds the 64-bit value into an int by XOR of its halves. HighPart 0, LowPart
					// 7 gives 7, and HighPart 1, LowPart 6 also gives 7.
					return usnChanged.HighPart ^ usnChanged.LowPart;
				}
				catch (Exception)
				{
					// Any failure while reading also gives 0, so 0 does not tell a failure from a
					// missing value.
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets an overview info.
		/// </summary>
		/// <returns>
		/// Returns an overview info.
		/// </returns>
		public ReportOverviewInfo GetOverviewInfo(FetchReportOverviewInfoOptions fetchInfoOptions)
		{
			var adaptee = Adaptee;

			// OverviewId is parsed as a GUID string; a malformed value throws FormatException.
			var id = new Guid(adaptee.OverviewId);
			var name = adaptee.OverviewName;
			var mainReportsCount = 0;
			var sidebarReportsCount = 0;
			var relatedReportsCount = 0;

			// Counts are read only when ItemCounts is set; otherwise all three stay 0, and a null
			// section also counts as 0. These counts include null entries, which the section
			// getters skip.
			if ((fetchInfoOptions & FetchReportOverviewInfoOptions.ItemCounts) != 0)
			{
				var mainReportsRaw = adaptee.MainReports;
				if (mainReportsRaw != null)
				{
					mainReportsCount = mainReportsRaw.Length;
				}

				var sidebarReportsRaw = adaptee.SidebarReports;
				if (sidebarReportsRaw != null)
				{
					sidebarReportsCount = sidebarReportsRaw.Length;
				}

				var relatedReportsRaw = adaptee.RelatedReports;
				if (relatedReportsRaw != null)
				{
					relatedReportsCount = relatedReportsRaw.Length;
				}
			}

			return new ReportOverviewInfo(id, name, mainReportsCount,
				sidebarReportsCount, relatedReportsCount);
		}


		/// <summary>
		/// Gets main section reports' overview item infos.
		/// </summary>
		/// <returns>
		/// Returns main section reports' overview item infos.
		/// </returns>
		public ReportOverviewItemInfo[] GetMainReports()
		{
			var adaptee = Adaptee;

			IAdmReportOverviewItem[] result;
			try
			{
				// Each raw getter is wrapped in enter and exit traces; a failure is traced with
				// the exception and rethrown as a normalized exception.
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.MainReports)}");
				result = adaptee.MainReports;
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.MainReports)}");
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.MainReports)}", ex);
				throw Context.AdsiConvert.NormalizeException(ex);
			}

			// The conversion runs outside the try, so its exceptions are not normalized.
			return ConvertFromRawOverviewItems(result);
		}


		/// <summary>
		/// Gets sidebar section reports' overview item infos.
		/// </summary>
		/// <returns>
		/// Returns sidebar section reports' overview item infos.
		/// </returns>
		public ReportOverviewItemInfo[] GetSidebarReports()
		{
			var adaptee = Adaptee;

			IAdmReportOverviewItem[] result;
			try
			{
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.SidebarReports)}");
				result = adaptee.SidebarReports;
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.SidebarReports)}");
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.SidebarReports)}", ex);
				throw Context.AdsiConvert.NormalizeException(ex);
			}

			return ConvertFromRawOverviewItems(result);
		}


		/// <summary>
		/// Gets related section reports' overview item infos.
		/// </summary>
		/// <returns>
		/// Returns related section reports' overview item infos.
		/// </returns>
		public ReportOverviewItemInfo[] GetRelatedReports()
		{
			var adaptee = Adaptee;

			IAdmReportOverviewItem[] result;
			try
			{
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.RelatedReports)}");
				result = adaptee.RelatedReports;
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.RelatedReports)}");
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, $"{nameof(IAdmReportOverview)}.get_{nameof(IAdmReportOverview.RelatedReports)}", ex);
				throw Context.AdsiConvert.NormalizeException(ex);
			}

			return ConvertFromRawOverviewItems(result);
		}


		/// <summary>
		/// Creates report overview builder.
		/// </summary>
		/// <returns>
		/// Returns object <see cref="IReportOverviewBuilder"/>.
		/// </returns>
		public Core.AdaxesConfiguration.Reports.IReportOverviewBuilder CreateBuilder()
		{
			var adaptee = Adaptee;

			IAdmReportOverviewBuilder builder;
			try
			{
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmReportOverview)}.{nameof(IAdmReportOverview.CreateBuilder)}");
				builder = adaptee.CreateBuilder();
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, $"{nameof(IAdmReportOverview)}.{nameof(IAdmReportOverview.CreateBuilder)}");
			}
			catch (Exception ex)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, $"{nameof(IAdmReportOverview)}.{nameof(IAdmReportOverview.CreateBuilder)}", ex);
				throw Context.AdsiConvert.NormalizeException(ex);
			}

			// The raw builder is created inside the traced block; only the wrapping is done here.
			return builderFactory.Invoke(builder);
		}


		#region Private members

		private ReportOverviewItemInfo[] ConvertFromRawOverviewItems(
			IAdmReportOverviewItem[] rawItems)
		{
			if (rawItems == null)
			{
				// A null section becomes an empty array, never null.
				return Array.Empty<ReportOverviewItemInfo>();
			}

			var items = new List<ReportOverviewItemInfo>(rawItems.Length);
			for (var rawIndex = 0; rawIndex < rawItems.Length; rawIndex++)
			{
				var rawItem = rawItems[rawIndex];
				// Null entries are skipped, but the raw position is passed on, so indexes can have
				// gaps: [A, null, B] gives items with indexes 0 and 2.
				if (rawItem == null)
				{
					continue;
				}

				var item = ConvertFromRawOverviewItem(rawItem, rawIndex);
				items.Add(item);
			}

			return items.ToArray();
		}


		private ReportOverviewItemInfo ConvertFromRawOverviewItem(
			IAdmReportOverviewItem rawItem, int index)
		{
			var report = Context.ObjectCreator.Create<IReport>(rawItem.Report, Context);
			var reportInfo = report.GetReportInfo(FetchReportInfoOptions.None);
			var customTitle = rawItem.CustomTitle;

			ReportChartInfo chartInfo = null;
			// A chart item gets chart info only if the report's chart exists and is enabled, and
			// otherwise keeps null. Any other item type gets an undefined chart instead, so null
			// marks a chart item whose chart is unavailable.
			if (rawItem.Type == ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART)
			{
				var reportChart = report.GetConfiguration().Chart;
				if (reportChart != null && reportChart.Enabled)
				{
					chartInfo = reportChart.GetChartInfo();
				}
			}
			else
			{
				chartInfo = new ReportChartInfo(
					ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_UNDEFINED, 0, false);
			}

			ReportArgumentsDto reportArgs;
			var rawArgs = rawItem.ReportArguments;
			// With no stored arguments, the report configuration's defaults are used.
			if (rawArgs == null)
			{
				reportArgs = report.GetConfiguration().GetDefaultArguments(true);
			}
			else
			{
				try
				{
					reportArgs = reportConvert.FromRawArguments(rawArgs, false);
				}
				catch (Exception)
				{
					reportArgs = null;
				}
			}

			var rawRelatedReports = rawItem.RelatedReports;
			var relatedReports = new List<ReportInfoDto>();
			if (rawRelatedReports != null)
			{
				// Each related report is converted on its own; with none stored, the array is
				// empty.
				foreach (var rawRelatedReport in rawRelatedReports)
				{
					var relatedReportInfo = reportConvert.CreateReportInfo(
						rawRelatedReport, null);
					relatedReports.Add(relatedReportInfo);
				}
			}

			// index is the raw array position from the caller, not the position in the returned
			// list.
			return new ReportOverviewItemInfo(index, reportInfo, customTitle,
				chartInfo, reportArgs, relatedReports.ToArray());
		}

		#endregion
	}
}
