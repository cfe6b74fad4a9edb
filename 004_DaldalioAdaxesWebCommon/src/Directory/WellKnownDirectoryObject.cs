using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Enumeration of very well known directory objects, required by web interface implementation.
    /// </summary>
    public enum WellKnownDirectoryObject
    {
        /// <summary>
        /// Gets an object representing the root of domain helper.
        /// </summary>
        BackendRootDse,

        /// <summary>
        /// Gets an object representing the property patterns container.
        /// </summary>
        PropertyPatternsContainer,

        /// <summary>
        /// Each member selects a fixed object that the web interface resolves by role instead of by
        /// path.
        /// </summary>
        BusinessUnitsContainer,

        /// <summary>
        /// Gets an object representing the web user interface configuration container.
        /// </summary>
        WebUIConfigurationContainer,

        /// <summary>
        /// Gets an object representing ADM_ManagedDomainListObject
        /// </summary>
        ManagedDomains,

        /// <summary>
        /// The cloud services object for Microsoft 365 tenants, matching the Office365 wrappers.
        /// </summary>
        CloudServicesO365,

        ConfigurationSetSettings,

        ServiceSettings,

        Reports,

        ReportOverviews,

        ReportRoot,

        WebUISetting,

        /// <summary>
        /// Members are named by role. Their declared order sets their numeric values, so appending
        /// keeps existing values stable.
        /// </summary>
        ReplicatedPartition,

        ApprovalRequests,

        ConfigurationRoot,

        CustomCommands,

        ServiceLog
    }
}
