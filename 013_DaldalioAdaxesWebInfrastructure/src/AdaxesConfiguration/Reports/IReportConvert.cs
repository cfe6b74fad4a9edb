/*
 * Converts reports and their parts between raw service objects and web DTOs. Report info can be
 * built from a search result or from a raw report with an optional chart type. Scopes and
 * arguments convert from raw form, and arguments also convert back using a report configuration.
 * Column objects map to names, either singly or as an array.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	public interface IReportConvert
	{
		ReportInfoDto CreateReportInfo(AdmSearchResult searchResult);

		ReportInfoDto CreateReportInfo(IAdmReport rawReport, ADM_REPORTCHARTTYPE_ENUM? chartType);

		ReportScopeDto FromRawScope(IAdmReportScope rawScope, bool valueRefsAllowed);

		ReportArgumentsDto FromRawArguments(IAdmReportArguments rawArguments, bool valueRefsAllowed);

		IAdmReportArguments ToRawArguments(ReportArgumentsDto arguments, IReportConfiguration configuration);

        string ToColumnName(object column);

        string[] ToColumnNames(object[] columns);
    }
}
