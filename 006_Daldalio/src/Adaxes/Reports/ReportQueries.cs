using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	/// Searches for reports, report overviews and report categories in their backend containers.
	/// Reports, overviews and categories are found by their adm-ObjectID.
	/// </summary>
	internal static class ReportQueries
	{
		/// <summary>
		/// Finds the report with the specified ID (any GUID string form) in the reports container.
		/// A report that is not found gives null, or with <paramref name="throwIfNotFound"/> a COM
		/// error ERROR_DS_OBJ_NOT_FOUND that callers check for.
		/// </summary>
		public static AdmSearchResult FindReportById(string reportId, bool throwIfNotFound = false)
		{
			if (string.IsNullOrEmpty(reportId))
			{
				throw new ArgumentException(ReportStrings.ErrorCantFindReportByEmptyId, "reportId");
			}

			AdmSearchResult result = FindById(BackendInfo.GetContainerPath("Reports"), "adm-Report", new Guid(reportId));
			if (result == null && throwIfNotFound)
			{
				throw new DirectoryComException(
					string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorReportWithIdNotFoundTemplate, reportId),
					ComHresult.FromWin32(Win32Error.ERROR_DS_OBJ_NOT_FOUND));
			}

			return result;
		}

		/// <summary>
		/// Finds the report category with the specified ID in the report categories container.
		/// </summary>
		public static AdmSearchResult FindCategoryById(Guid categoryId, bool throwIfNotFound)
		{
			AdmSearchResult result = FindById(BackendInfo.GetContainerPath("ReportCategories"), "adm-ReportCategory", categoryId);
			if (result == null && throwIfNotFound)
			{
				throw new DirectoryComException(
					string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCategoryWithIdNotFoundTemplate, categoryId),
					ComHresult.FromWin32(Win32Error.ERROR_DS_OBJ_NOT_FOUND));
			}

			return result;
		}

		/// <summary>
		/// All reports of the reports container; with <paramref name="subtree"/> false only those
		/// placed directly in it.
		/// </summary>
		public static AdmSearchResult[] FindReports(bool subtree, string[] propertiesToLoad)
		{
			return FindAll(BackendInfo.GetContainerPath("Reports"), "adm-Report", subtree, propertiesToLoad);
		}

		/// <summary>
		/// All report overviews of the overviews container; with <paramref name="subtree"/> false
		/// only those placed directly in it.
		/// </summary>
		public static AdmSearchResult[] FindOverviews(bool subtree, string[] propertiesToLoad)
		{
			return FindAll(BackendInfo.GetContainerPath("ReportOverviews"), "adm-ReportOverview", subtree, propertiesToLoad);
		}

		/// <summary>
		/// All report categories of the report categories container.
		/// </summary>
		public static AdmSearchResult[] FindCategories(string[] propertiesToLoad)
		{
			return FindAll(BackendInfo.GetContainerPath("ReportCategories"), "adm-ReportCategory", true, propertiesToLoad);
		}

		/// <summary>
		/// DNs of the proxy reports whose base report is <paramref name="report"/>; an empty array
		/// when there are none or the report has no ID.
		/// </summary>
		public static string[] GetDependentReportDNs(IAdmObject report)
		{
			ExceptionHelper.ThrowIfNull(report, "report");

			IAdmObject reportWithId = AdmObjectBinder.BindToObject(report.ObjectInfo.Path, null, false, "adm-ObjectID");
			byte[] reportId = AdsiHelper.GetAttributeValue<byte[]>(reportWithId, "adm-ObjectID", null);
			if (reportId == null)
			{
				return Array.Empty<string>();
			}

			string filter = string.Format(CultureInfo.InvariantCulture,
				"(&({0}={1})({2}={3})({4}={5}))",
				"objectCategory", "adm-Report",
				"adm-ReportGeneratorType", (int)ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY,
				"adm-BaseReportID", Transform.ToRfc2254HexString(reportId));
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("Reports"))
				.DoNotLoadProperties()
				.Criteria(Criteria.CreateAdvanced(filter, "*"))
				.Build();

			var result = new List<string>();
			using (ISearchResultIterator iterator = searcher.ExecuteSearch())
			{
				foreach (AdmSearchResult found in iterator.FetchAll())
				{
					result.Add(found.AdsPath.DN);
				}
			}

			return result.ToArray();
		}

		private static AdmSearchResult FindById(AdsPath containerPath, string objectType, Guid id)
		{
			return DirectorySearcherBuilder.Default(containerPath).SizeLimit(1).DoNotLoadProperties()
				.Criteria(Criteria.Create("adm-ObjectID", new[] { id }, objectType))
				.Build().GetFirstSearchResult();
		}

		private static AdmSearchResult[] FindAll(AdsPath containerPath, string objectType, bool subtree, string[] propertiesToLoad)
		{
			DirectorySearcherBuilder builder = DirectorySearcherBuilder.Default(containerPath)
				.Scope(subtree ? ADS_SCOPEENUM.ADS_SCOPE_SUBTREE : ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.Criteria(new Criteria().AddType(objectType));
			if (propertiesToLoad == null || propertiesToLoad.Length == 0)
			{
				builder.DoNotLoadProperties();
			}
			else
			{
				builder.PropertiesToLoad(propertiesToLoad);
			}

			using (ISearchResultIterator iterator = builder.Build().ExecuteSearch())
			{
				return iterator.FetchAll();
			}
		}
	}
}
