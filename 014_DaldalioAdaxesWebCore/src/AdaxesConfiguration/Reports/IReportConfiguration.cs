using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Configuration of a report: its chart, columns and default arguments.
	/// </summary>
	public interface IReportConfiguration
	{
		IReportChart Chart { get; }

		ReportConfigurationDto ToDto(bool resolveValueRefs);
		ReportArgumentsDto GetDefaultArguments(bool resolveValueRefs);
		ReportColumns GetColumns();
	}
}
