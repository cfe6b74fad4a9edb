using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Represents reports that are pinned to a directory object type view.
	/// </summary>
	public class PinnedReport
	{
		/// <summary>
		/// The fields are readonly, so a pinned report cannot be renamed or repointed after
		/// construction.
		/// </summary>
		private readonly string displayName;
		private readonly ReportInfoDto report;

		/// <summary>
		/// Initializes a new instance of the PinnedReport class.
		/// </summary>
		/// <param name="displayName">The name to be used when displaying this report.</param>
		/// <param name="report">Information about the report.</param>
		public PinnedReport(string displayName, ReportInfoDto report)
		{
			// Neither argument is checked, so DisplayName and Report may be null.
			this.displayName = displayName;
			this.report = report;
		}

		/// <summary>
		/// Gets the name to be used when displaying this report.
		/// </summary>
		public string DisplayName => displayName;

		/// <summary>
		/// Gets information about the report.
		/// </summary>
		public ReportInfoDto Report => report;
	}
}
