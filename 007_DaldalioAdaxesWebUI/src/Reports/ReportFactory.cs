/*
 * Turns a report key into a report instance and builds hyperlinks to the report viewer page. A
 * full key joins type id, subtype id and report key with ':'. FindReport resolves keys against the
 * read-only web interface configuration, and Create instantiates the configured type through its
 * public parameterless constructor. CreateReportLink builds the key, creates the report only to
 * read its Name, and targets ViewReport.aspx with the key as the "key" query value.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public static class ReportFactory
	{
		private const char reportKeySeparator = ':';

		#region public methods

		/// <summary>
		/// Each failure ends in ConfigurationErrorsException: no matching element, no public
		/// parameterless constructor, or an instance that is not an IReport. The "as" cast yields
		/// null instead of throwing, which the last check relies on.
		/// </summary>
		public static IReport Create(string reportKey)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(reportKey, "reportKey");

			ReportElement reportElement = FindReport(reportKey);
			if (reportElement == null)
			{
				string message = ExceptionHelper.FormatMessage(
					ReportsEmbeddedStrings.ConfigNotContainReportKeyTemplate,
					reportKey);
				throw new ConfigurationErrorsException(message);
			}

			Type type = reportElement.Type;
			ConstructorInfo ctor = type.GetConstructor(System.Type.EmptyTypes);
			if (ctor == null)
			{
				string message = ExceptionHelper.FormatMessage(
					ReportsEmbeddedStrings.FailedCreateReportConstructorTemplate,
					type.FullName);
				throw new ConfigurationErrorsException(message);
			}

			IReport report = ctor.Invoke(null) as IReport;
			if (report == null)
			{
				string message = ExceptionHelper.FormatMessage(
					ReportsEmbeddedStrings.FailedCreateReportInterfaceTemplate,
					type.FullName, typeof(IReport).FullName);
				throw new ConfigurationErrorsException(message);
			}

			return report;
		}

		public static HyperLink CreateReportLink(ReportTypeElement reportTypeElement,
			ReportSubtypeElement reportSubtypeElement, ReportElement reportElement)
		{
			string reportKey = BuildReportKey(
				reportTypeElement, reportSubtypeElement, reportElement);
			// Because the report is actually constructed, a link is only produced for a key that
			// resolves and instantiates. Any exception from Create propagates out of this method.
			IReport report = Create(reportKey);

			return new HyperLink
			{
				Text = report.Name,
				NavigateUrl = UrlBuilder.BuildUrl("~/ViewReport.aspx", "key", reportKey)
			};
		}

		#endregion public methods

		#region private methods

		private static ReportElement FindReport(string key)
		{
			// A key with exactly three parts, e.g. "a:b:c", is looked up by type, subtype and
			// report key. Any other count, such as a bare "c", scans every report for an ordinal,
			// case-sensitive match on the whole key and returns the first one found. A three-part
			// key that misses returns null without falling back to the scan.
			string[] tokens = key.Split(new[] { reportKeySeparator });
			if (tokens.Length != 3)
			{
				// Just in case search by report key only
				var reports = WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Reports;
				foreach (ReportTypeElement reportType in reports)
				{
					foreach (ReportSubtypeElement reportSubtype in reportType.Subtypes)
					{
						foreach (ReportElement report in reportSubtype.Reports)
						{
							if (StringComparer.Ordinal.Equals(report.Key, key))
							{
								return report;
							}
						}
					}
				}
			}
			else
			{
				ReportTypeElement reportType =
					WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Reports.Get(tokens[0]);
				if (reportType != null)
				{
					ReportSubtypeElement reportSubtype = reportType.Subtypes.Get(tokens[1]);
					if (reportSubtype != null)
					{
						return reportSubtype.Reports.Get(tokens[2]);
					}
				}
			}

			return null;
		}

		private static string BuildReportKey(ReportTypeElement reportType,
			ReportSubtypeElement reportSubtype, ReportElement report)
		{
			// The separator must match the one FindReport splits on, or links built here would not
			// resolve.
			return reportType.Id + reportKeySeparator +
				reportSubtype.Id + reportKeySeparator +
				report.Key;
		}

		#endregion private methods
	}
}
