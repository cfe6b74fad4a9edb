/*
 * Gives report request handlers shared access to host settings, the directory object provider and
 * localized resources, and looks up reports under the report root container. The container is
 * fetched on first use and cached on the instance. Report lookups turn a directory not-found error
 * into an ItemNotFoundException.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;

[ServiceRegistration]
public class ReportRequestHandlerContext
{
    private readonly IHostAppOperationsSettings hostAppSettings;
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly IResourceProvider resourceProvider;
    private IDirectoryObject? reportRootContainer;

    public ReportRequestHandlerContext(IHostAppOperationsSettings hostAppSettings,
        IDirectoryObjectProvider objectProvider, IResourceProvider resourceProvider)
    {
        this.hostAppSettings = hostAppSettings;
        this.objectProvider = objectProvider;
        this.resourceProvider = resourceProvider;
    }

    public IHostAppOperationsSettings HostAppOperationsSettings => hostAppSettings;
    public IDirectoryObjectProvider ObjectProvider => objectProvider;
    public IResourceProvider ResourceProvider => resourceProvider;

    /// <summary>
    /// Resolved lazily with ??=, so the well-known object is requested once per instance and reused
    /// for every later lookup.
    /// </summary>
    public IDirectoryObject ReportRootContainer => reportRootContainer ??=
        objectProvider.GetWellKnownObject(Models.WellKnownDirectoryObject.ReportRoot);

    private IReportQueries ReportQueries => ReportRootContainer.As<IReportQueries>();

    public IReport GetReport(Guid reportId)
    {
        try
        {
            return ReportQueries.GetReport(reportId);
        }
        catch (Adsi.Exceptions.DirectoryObjectNotFoundException x)
        {
            // Only the message is carried over, so callers see the item-not-found type instead of
            // the directory exception.
            throw new ItemNotFoundException(x.Message);
        }
    }
}
