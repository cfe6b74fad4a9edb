/*
 * Bundles the host settings, directory object provider and resource provider that report request
 * handlers share. It also gives lazy access to the report root container and a report lookup by
 * identifier. The container is fetched on first use and kept for the lifetime of the instance.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using IReport=Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.IReport;
using IReportQueries=Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.IReportQueries;
using DirectoryObjectNotFoundException=Daldalio.Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.App.Reports.Api;

[ServiceRegistration()]
public class ReportRequestHandlerContext
{
	#region Constructor

	public ReportRequestHandlerContext(IHostAppOperationsSettings hostAppSettings,
		IDirectoryObjectProvider objectProvider,
		IResourceProvider resourceProvider)
	{
		this.hostAppSettings = hostAppSettings;
		this.objectProvider = objectProvider;
		this.resourceProvider = resourceProvider;
	}

	#endregion

	public IHostAppOperationsSettings HostAppOperationsSettings => hostAppSettings;
	public IDirectoryObjectProvider ObjectProvider => objectProvider;

	public IResourceProvider ResourceProvider => resourceProvider;

	/// <summary>
	/// May return null, if not allowed by DACL.
	/// </summary>
	public IDirectoryObject ReportRootContainer => reportRootContainer ??= objectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRootContainer);

	/// <summary>
	/// May return null, if <see cref="ReportRootContainer"/> container returns null.
	/// </summary>
	private IReportQueries ReportQueries => ReportRootContainer.As<IReportQueries>();

	/// <summary>
	/// Looks the report up through the root container's report queries. A report missing from the
	/// directory surfaces as ItemNotFoundException carrying the directory error's message, so
	/// callers deal with one not-found error type.
	/// </summary>
	public IReport GetReport(Guid reportId)
	{
		try
		{
			var report = ReportQueries.GetReport(reportId);
			return report;
		}
		catch (DirectoryObjectNotFoundException ex)
		{
			throw new ItemNotFoundException(ex.Message);
		}
	}
	
	#region Data members

	private readonly IHostAppOperationsSettings hostAppSettings;
	private readonly IDirectoryObjectProvider objectProvider;
	private readonly IResourceProvider resourceProvider;

	/// <summary>
	/// Cache behind ReportRootContainer; because the getter uses ??=, a null result is not stored
	/// and the next access asks the provider again.
	/// </summary>
	private IDirectoryObject reportRootContainer;

	#endregion
}
