using System;
using System.Web.Http;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers
{
	/// <summary>
	/// Reads a report's configuration and resolves value references in its arguments. Both actions
	/// check report generation rights first.
	/// </summary>
	public class ReportExtendedController : ReportsBaseController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportExtendedController"/> class.
		/// </summary>
		/// <param name="admObjectProvider">The adm object provider.</param>
		/// <param name="configurationRestrictor">The configuration restrictor.</param>
		public ReportExtendedController(IDirectoryObjectProvider admObjectProvider, IAppConfigurationRestrictor configurationRestrictor)
					: base(admObjectProvider, configurationRestrictor)
		{
		}

		#region ActionMethods

		/// <summary>
		/// Gets the report configuration.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="resolveValueRefs">if set to <c>true</c> [resolve value refs].</param>
		/// <returns></returns>
		[HttpGet]
		[ActionName("Configuration")]
		public ReportConfigurationInfo GetReportConfiguration(Guid id, bool resolveValueRefs)
		{
			// The permission check runs before the report is loaded. Nothing is loaded for a
			// caller who fails it.
			EnsureReportGenerationAllowed(id);

			var report = GetReport(id);

			var configInfo = GetConfigurationInfo(report, resolveValueRefs, null);
			return configInfo;
		}

		/// <summary>
		/// Resolves the value references.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="reportArgs">The report args.</param>
		/// <returns></returns>
		[HttpPost]
		[ActionName("ResolveValueRefsInArgs")]
		public ReportArgumentsDto ResolveValueReferences(Guid id, ReportArgumentsDto reportArgs)
		{
			EnsureReportGenerationAllowed(id);
			// The argument check follows the permission check. A caller without rights fails on
			// permission first, even with an empty body.
			EnsureThatNotNull(reportArgs, "reportArgs");
			var report = GetReport(id);
			var resolved = report.ResolveValueReferences(reportArgs);
			return resolved;
		}

		#endregion
	}
}
