using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// A report object of the service: its configuration, its info for lists, generation and
	/// pinning for the current user.
	/// </summary>
	public interface IReport : IDirectoryObject
	{
		string ReportId { get; }
		string ReportName { get; }
		bool Disabled { get; }

		IReportConfiguration GetConfiguration();
		ReportInfoDto GetReportInfo(FetchReportInfoOptions fetchInfoOptions);

		/// <summary>
		/// Starts generation with the given arguments; the result tells when the items are ready.
		/// </summary>
		IGenerateReportResult Generate(ReportArgumentsDto arguments);
		ReportArgumentsDto ResolveValueReferences(ReportArgumentsDto reportArgs);

		bool IsPinned();
		void Pin(string displayName, ReportArgumentsDto? arguments);
		void Unpin();
	}
}
